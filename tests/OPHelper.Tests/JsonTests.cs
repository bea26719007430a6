/*
 * Checks the JSON and XML conversion helpers of Operation through round trips: a value goes to
 * text and back, and the test compares what returns. It pins details a caller depends on, such as
 * the error offsets IsJson reports, JSON integers returning as long, the "#" form for a table
 * without rows, parameter directions and sizes surviving serialization, and the date format in
 * generated XML. DataTable fixtures come from Table, which gives an int Id and a string Name
 * column.
 */
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Xml;
using Newtonsoft.Json.Linq;
using Xunit;

namespace OPHelper.Tests
{
    public class JsonTests
    {
        private static DataTable Table()
        {
            var dt = new DataTable("T");
            dt.Columns.Add("Id", typeof(int));
            dt.Columns.Add("Name", typeof(string));
            return dt;
        }

        [Fact]
        public void IsJson()
        {
            int err;
            // Brackets and an escaped quote inside a string value are ignored, and whitespace
            // around the whole text is allowed.
            Assert.True(Operation.IsJson(" {\"a\":[1,\"}]\\\"\"]} "));
            Assert.True(Operation.IsJson(Operation.DictionaryToJson(new Dictionary<string, object> { { "a", 1 } })));
            // A bare number is rejected at offset 0, so only an object or array counts as JSON.
            Assert.False(Operation.IsJson("5", out err));
            Assert.Equal(0, err);
            Assert.False(Operation.IsJson("[1,{]", out err));
            // The offset points at the bad character: in "[1,{]" the ']' closing an open object
            // sits at index 4.
            Assert.Equal(4, err);
            Assert.False(Operation.IsJson("{} x", out err));
            // Text after a complete value fails at its first character: in "{} x" the 'x' is at
            // index 3.
            Assert.Equal(3, err);
            Assert.False(Operation.IsJson("{\"a", out err));
            // An unterminated string reports the end of the input, here length 3; a valid input
            // gives -1.
            Assert.Equal(3, err);
            Assert.True(Operation.IsJson("[]", out err));
            Assert.Equal(-1, err);
        }

        [Fact]
        public void DataTableTravelsAsJson()
        {
            DataTable dt = Table();
            dt.Rows.Add(1, "a");
            // The second argument names the rebuilt table, replacing the source name T.
            DataTable back = Operation.JsonToDataTable(Operation.DataTableToJson(dt), "X");
            Assert.Equal("X", back.TableName);
            Assert.Equal("a", back.Rows[0]["Name"]);

            DataTable empty = Table();
            string json = Operation.DataTableToJson(empty);
            // A table without rows serializes to text starting with "#" and is left unchanged; the
            // text still carries the schema, as the two rebuilt columns show.
            Assert.StartsWith("#", json);
            Assert.Equal(0, empty.Rows.Count);
            back = Operation.JsonToDataTable(json);
            Assert.Equal(0, back.Rows.Count);
            Assert.Equal(2, back.Columns.Count);
        }

        [Fact]
        public void DictionariesAndParameters()
        {
            var dic = Operation.ArrayToDictionary(new[] { "a", "b" }, new object[] { 1, "x" });
            Dictionary<string, object> back = Operation.JsonToDictionary(Operation.DictionaryToJson(dic));
            // JSON integers come back as long, so the int 1 returns as 1L.
            Assert.Equal(1L, back["a"]);
            Assert.Equal("x", back["b"]);
            // A nested object value does not block reading a sibling key.
            Assert.Equal(2L, Operation.JsonToDictionary("{\"c\":2,\"a\":{\"b\":1}}")["c"]);
            // Key and value arrays of different lengths give an empty dictionary rather than an
            // error.
            Assert.Empty(Operation.ArrayToDictionary(new[] { "a" }, new object[0]));

            var ps = new DbParameter[]
            {
                new SqlParameter("@in", 5),
                new SqlParameter("@out", SqlDbType.Int) { Direction = ParameterDirection.Output, Size = 4 },
                new SqlParameter("@both", "v") { Direction = ParameterDirection.InputOutput },
                new SqlParameter("@ret", SqlDbType.Int) { Direction = ParameterDirection.ReturnValue },
            };
            DbParameter[] got = Operation.JsonToDbParameter(Operation.DbParameterToJson(ps));
            Assert.Equal(new[] { "@in", "@out", "@both", "@ret" }, new[] { got[0].ParameterName, got[1].ParameterName, got[2].ParameterName, got[3].ParameterName });
            // The int 5 returns as 5L, while direction and the output size of 4 survive the round
            // trip; an empty string gives null.
            Assert.Equal(5L, got[0].Value);
            Assert.Equal(ParameterDirection.Input, got[0].Direction);
            Assert.Equal(ParameterDirection.Output, got[1].Direction);
            Assert.Equal(4, got[1].Size);
            Assert.Equal(ParameterDirection.InputOutput, got[2].Direction);
            Assert.Equal(ParameterDirection.ReturnValue, got[3].Direction);
            Assert.Null(Operation.JsonToDbParameter(""));
        }

        [Fact]
        public void ToJsonAndBack()
        {
            // A string is passed through unchanged rather than quoted.
            Assert.Equal("text", Operation.ToJson("text"));
            DataTable dt = Table();
            dt.Rows.Add(2, "b");
            // Table cell integers also come back as long after the generic round trip.
            Assert.Equal(2L, Operation.JsonToT<DataTable>(Operation.ToJson(dt)).Rows[0]["Id"]);
            var dic = new Dictionary<string, object> { { "k", "v" } };
            Assert.Equal("v", Operation.JsonToT<Dictionary<string, object>>(Operation.ToJson(dic))["k"]);
            var ps = new DbParameter[] { new SqlParameter("@p", 1) };
            Assert.Equal("@p", Operation.JsonToT<DbParameter[]>(Operation.ToJson(ps))[0].ParameterName);
            Assert.Equal(new[] { 1, 2 }, Operation.JsonToT<int[]>(Operation.ToJson(new[] { 1, 2 })));
        }

        [Fact]
        public void ValueFromJson()
        {
            Assert.Equal("1", Operation.GetValueFromJson("{\"a\":1}", "a"));
            // The key is searched for inside nested objects, so "d" is found three levels down.
            Assert.Equal("deep", Operation.GetValueFromJson("{\"a\":1,\"b\":{\"c\":{\"d\":\"deep\"}}}", "d"));
            // In an array the first object holding the key wins, giving "y" rather than "z".
            Assert.Equal("y", Operation.GetValueFromJson("[{\"x\":\"y\"},{\"x\":\"z\"}]", "x"));
            Assert.Equal("v", Operation.GetValueFromJson(Operation.ToJson(new Dictionary<string, object> { { "k", "v" } }), "k"));
            Assert.Equal("", Operation.GetValueFromJson("{\"a\":1}", "b"));
            // A missing key and text that is not JSON both give an empty string.
            Assert.Equal("", Operation.GetValueFromJson("not json", "a"));
        }

        [Fact]
        public void ArrayJsonToList()
        {
            List<object> list = Operation.ArrayJsonToList("[1,{\"a\":2}]");
            Assert.Equal(2, list.Count);
            // Elements stay as JSON tokens, so an object element arrives as a JObject.
            Assert.Equal(2, (int)((JObject)list[1])["a"]);
        }

        [Fact]
        public void XmlAndDataSet()
        {
            DataSet ds = Operation.ConvertXMLStrToDataSet("<root><row><Id>1</Id><Name>a</Name></row><row><Id>2</Id><Name>b</Name></row></root>");
            // Repeated elements become rows of a table named after the element, here two "row"
            // rows.
            Assert.Equal("b", ds.Tables["row"].Rows[1]["Name"]);
            var doc = new XmlDocument();
            doc.LoadXml("<r><string>x</string><string>y</string></r>");
            Assert.Equal(2, Operation.ConvertXMLDocToDataSet(doc).Tables[0].Rows.Count);

            DataTable dt = Table();
            dt.Columns.Add("When", typeof(System.DateTime));
            dt.Rows.Add(3, "c", new System.DateTime(2024, 5, 6, 14, 0, 0));
            string xml = Operation.ConvertDataTableToXmlStr(dt);
            Assert.Contains("<Name>c</Name>", xml);
            var set = new DataSet("S");
            set.Tables.Add(dt);
            XmlDocument back = Operation.ConvertDataSetToXMLDoc(set);
            Assert.Equal("c", back.SelectSingleNode("/S/T/Name").InnerText);
            // DateTime cells are written as yyyy/MM/dd HH:mm:ss with no time zone, and the
            // document root and table nodes take the DataSet and table names S and T.
            Assert.Equal("2024/05/06 14:00:00", back.SelectSingleNode("/S/T/When").InnerText);
        }
    }
}
