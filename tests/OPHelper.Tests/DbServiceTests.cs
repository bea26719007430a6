using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Xunit;

namespace OPHelper.Tests
{
    /// <summary>
    /// The stand-in DbServer on a free loopback port, over a new database set up by db.sql.
    /// </summary>
    public class DbServerFixture : IDisposable
    {
        /// <summary>
        /// Endpoint URLs of the two services, both on the fixture's port.
        /// </summary>
        public readonly string Wcf;
        public readonly string Asmx;
        private readonly Process server;

        public DbServerFixture()
        {
            // Binding port 0 makes the OS choose a free port, which is read and released so that
            // the server can bind it.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            string bin = AppDomain.CurrentDomain.BaseDirectory;
            // A new database file with a random name for each fixture, so that separate runs don't
            // see each other's rows.
            string db = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".db");
            // Arguments are the server executable, the port, the database path and the seeding
            // script, with each path quoted in case it contains spaces.
            server = Process.Start(new ProcessStartInfo("mono", string.Format("\"{0}\" {1} \"{2}\" \"{3}\"", Path.Combine(bin, "DbServer.exe"), port, db, Path.Combine(bin, "db.sql")))
            {
                UseShellExecute = false,
                RedirectStandardOutput = true
            });
            // Waits for the server's first output line before any test runs, so no request goes to
            // a port that nothing listens on yet.
            server.StandardOutput.ReadLine();
            Wcf = "http://127.0.0.1:" + port + "/DbService.svc";
            Asmx = "http://127.0.0.1:" + port + "/DbService.asmx";
        }

        public void Dispose()
        {
            // Kill, then WaitForExit, so the server is gone before the fixture's disposal returns.
            server.Kill();
            server.WaitForExit();
        }
    }

    public class DbServiceTests : IClassFixture<DbServerFixture>
    {
        private readonly DbServerFixture server;

        public DbServiceTests(DbServerFixture server)
        {
            this.server = server;
        }

        private static DbParameter[] Above(double min, bool withOutput)
        {
            var ps = new List<DbParameter> { new SqlParameter("@min", min) };
            if (withOutput)
                ps.Add(new SqlParameter("@total", SqlDbType.Int) { Direction = ParameterDirection.Output });
            return ps.ToArray();
        }

        [Fact]
        public void WcfReads()
        {
            // The id < 10 filter keeps out the row that WcfWrites adds with id 10, so the two
            // tests can run in either order.
            DataTable dt = Operation.GetDataTableFromWcf(server.Wcf, "items", "price > 1.6 AND id < 10", "id DESC", "id, name");
            Assert.Equal("items", dt.TableName);
            // Integer columns come back as long, so the expected id is 3L; a boxed int 3 would not
            // equal it.
            Assert.Equal(new object[] { 3L, "plum" }, dt.Rows[0].ItemArray);
            Assert.Equal(2, dt.Rows.Count);
            Assert.Equal("apple", Operation.GetValueFromWcf(server.Wcf, "items", "name", "id = 1"));
            var values = Operation.GetValuesFromWcf(server.Wcf, "items", "id,name", "id = 2");
            Assert.Equal(2L, values["id"]);
            Assert.Equal("pear", values["name"]);
            // A where clause that matches no row gives null, not an exception.
            Assert.Null(Operation.GetValueFromWcf(server.Wcf, "items", "name", "id = 99"));
        }

        [Fact]
        public void WcfWrites()
        {
            var row = new Dictionary<string, object> { { "id", 10 }, { "name", "fig" }, { "price", 0 } };
            Assert.True(Operation.InsertFromWcf(server.Wcf, "items", row));
            Assert.Equal("fig", Operation.GetValueFromWcf(server.Wcf, "items", "name", "id = 10"));
            // The apostrophe in "it's" checks that a quote inside a value makes it into the
            // database intact.
            Assert.True(Operation.UpdateFromWcf(server.Wcf, "items", new Dictionary<string, object> { { "name", "it's" } }, "id = 10"));
            Assert.Equal("it's", Operation.GetValueFromWcf(server.Wcf, "items", "name", "id = 10"));
            // Update and Delete report false when no row matches, e.g. id 11, which was never
            // inserted, or id 10 after its deletion.
            Assert.False(Operation.UpdateFromWcf(server.Wcf, "items", new Dictionary<string, object> { { "name", "x" } }, "id = 11"));
            Assert.True(Operation.DeleteFromWcf(server.Wcf, "items", "id = 10"));
            Assert.Equal(0, Operation.GetDataTableFromWcf(server.Wcf, "items", "id = 10").Rows.Count);
            Assert.False(Operation.DeleteFromWcf(server.Wcf, "items", "id = 10"));
        }

        [Fact]
        public void WcfProcedures()
        {
            DataTable dt = Operation.GetDataTableProcFromWcf(server.Wcf, "ItemsAbove", Above(1.6, false));
            Assert.Equal(new object[] { "pear", "plum" }, new[] { dt.Rows[0]["name"], dt.Rows[1]["name"] });
            object outs;
            // The out overload gives null when the procedure has no output parameters, and
            // otherwise a dictionary keyed by parameter name, which the cast below relies on.
            dt = Operation.GetDataTableProcFromWcf(server.Wcf, "ItemsAbove", Above(1.6, false), out outs);
            Assert.Equal(2, dt.Rows.Count);
            Assert.Null(outs);
            Operation.GetDataTableProcFromWcf(server.Wcf, "CountAbove", Above(1.6, true), out outs);
            Assert.Equal(2L, ((Dictionary<string, object>)outs)["@total"]);

            // ExecProcFromWcf returns the output dictionary when there are outputs, and an int
            // when the procedure has none.
            Assert.Equal(3L, ((Dictionary<string, object>)Operation.ExecProcFromWcf(server.Wcf, "CountAbove", Above(1, true)))["@total"]);
            Assert.Equal(1L, Operation.GetValueProcFromWcf(server.Wcf, "CountAbove", Above(3, true)));
            Assert.Equal(0L, Operation.GetValuesProcFromWcf(server.Wcf, "CountAbove", Above(5, true))["@total"]);
            Assert.IsType<int>(Operation.ExecProcFromWcf(server.Wcf, "ItemsAbove", Above(1, false)));
            // Without an output parameter there is nothing for GetValueProcFromWcf to return, so
            // it is expected to throw a plain Exception with exactly this message.
            Exception noOutput = Assert.Throws<Exception>(() => Operation.GetValueProcFromWcf(server.Wcf, "CountAbove", Above(1, false)));
            Assert.Equal("没有设置输出参数！", noOutput.Message);
        }

        [Fact]
        public void WcfServerErrors()
        {
            // Server-side failures reach the caller as a plain Exception that carries the
            // database's message, e.g. "no such table" or the missing procedure's name.
            Assert.Contains("no such table", Assert.Throws<Exception>(() => Operation.GetDataTableFromWcf(server.Wcf, "missing")).Message);
            Assert.Contains("missing", Assert.Throws<Exception>(() => Operation.ExecProcFromWcf(server.Wcf, "missing", null)).Message);
            // An insert of only id 1 must fail on the server and surface as an exception, not as
            // false.
            Assert.Throws<Exception>(() => Operation.InsertFromWcf(server.Wcf, "items", new Dictionary<string, object> { { "id", 1 } }));
        }

        [Fact]
        public void WebServiceReads()
        {
            DataTable dt = Operation.GetDataTableFromWebService(server.Asmx, "items", "id < 3", "id DESC", "id, name");
            Assert.Equal("items", dt.TableName);
            // Through the web service's string lists the values still come back typed: 2L as long
            // and the name as string.
            Assert.Equal(new object[] { 2L, "pear" }, dt.Rows[0].ItemArray);
            Assert.Equal("apple", Operation.GetValueFromWebService(server.Asmx, "items", "name", "id = 1"));
            Assert.Equal("plum", Operation.GetValuesFromWebService(server.Asmx, "items", "id,name", "id = 3")["name"]);
            Assert.Contains("no such table", Assert.Throws<Exception>(() => Operation.GetDataTableFromWebService(server.Asmx, "missing")).Message);
        }

        [Fact]
        public void WebServiceWrites()
        {
            // Two call forms are tested: parallel arrays of names and values, and a dictionary.
            Assert.True(Operation.InsertFromWebService(server.Asmx, "items", new[] { "id", "name", "price" }, new object[] { 20, "kiwi", 0 }));
            // The angle brackets in "<lime>" must survive the XML answer, in which the server
            // escapes each string with SecurityElement.Escape.
            Assert.True(Operation.InsertFromWebService(server.Asmx, "items", new Dictionary<string, object> { { "id", 21 }, { "name", "<lime>" }, { "price", 0 } }));
            Assert.Equal("<lime>", Operation.GetValueFromWebService(server.Asmx, "items", "name", "id = 21"));
            Assert.True(Operation.UpdateFromWebService(server.Asmx, "items", new[] { "name" }, new object[] { "lemon" }, "id = 21"));
            Assert.True(Operation.UpdateFromWebService(server.Asmx, "items", new Dictionary<string, object> { { "price", 0.5 } }, "id = 20"));
            // The price comes back as a double, so 0.5 compares equal.
            Assert.Equal(0.5, Operation.GetValuesFromWebService(server.Asmx, "items", "name,price", "id = 20")["price"]);
            Assert.Equal("lemon", Operation.GetValueFromWebService(server.Asmx, "items", "name", "id = 21"));
            // The range 20 to 29 removes both rows that this test added, in a single call.
            Assert.True(Operation.DeleteFromWebService(server.Asmx, "items", "id >= 20 AND id < 30"));
            Assert.Equal(0, Operation.GetDataTableFromWebService(server.Asmx, "items", "id >= 20 AND id < 30").Rows.Count);
            Assert.Throws<Exception>(() => Operation.InsertFromWebService(server.Asmx, "items", new[] { "id" }, new object[] { 1 }));
        }

        [Fact]
        public void WebServiceProcedures()
        {
            DataTable dt = Operation.GetDataTableProcFromWebService(server.Asmx, "ItemsAbove", Above(2.5, false));
            Assert.Equal("plum", dt.Rows[0]["name"]);
            // Here the output is picked by name and returned as text, "2" rather than 2L, because
            // the server's ExecProc answers Convert.ToString of the named output.
            Assert.Equal("2", Operation.ExecProcFromWebService(server.Asmx, "CountAbove", Above(1.6, true), "@total"));
            Assert.Equal("1", Operation.GetValueProcFromWebService(server.Asmx, "CountAbove", Above(3, true), "@total"));
            // The server's ExecProc catches the failure and answers "0" with the message, and the
            // client is expected to raise that message as an exception.
            Assert.Contains("missing", Assert.Throws<Exception>(() => Operation.ExecProcFromWebService(server.Asmx, "missing")).Message);
        }

        [Fact]
        public void WebServiceGetAndPost()
        {
            // The keys match what the server's Call reads for GetDataFromTable. _OrderBy must be
            // present even when empty, because the server looks up each key and a missing one
            // would throw, giving status 500.
            var pars = new Hashtable { { "_TableName", "items" }, { "_Where", "id = 1" }, { "_OrderBy", "" }, { "_ReturnFields", "name" } };
            var got = Operation.QueryGetWebService(server.Asmx, "GetDataFromTable", pars);
            Assert.Equal("ArrayOfString", got.DocumentElement.Name);
            // ChildNodes[1], the second string element of the answer, is expected to carry the row
            // data.
            Assert.Contains("apple", got.DocumentElement.ChildNodes[1].InnerText);
            var posted = Operation.QueryPostWebService(server.Asmx, "GetDataFromTable", pars);
            // GET with a query string and a form POST reach the same server path, so both must
            // give the same XML.
            Assert.Equal(got.OuterXml, posted.OuterXml);
            // The root of the SOAP result is expected to be the method's Result element, so the
            // client returns the answer without its envelope.
            Assert.Equal("GetDataFromTableResult", Operation.QuerySoapWebService(server.Asmx, "GetDataFromTable", pars).DocumentElement.Name);
        }

        [Fact]
        public void Http()
        {
            // The = in the where clause is encoded as %3D because the server parses both a GET
            // query and a POST body with HttpUtility.ParseQueryString, so this one string serves
            // all four calls.
            string query = "_TableName=items&_Where=id%3D2&_OrderBy=&_ReturnFields=name";
            Assert.Contains("pear", Operation.HttpGet(server.Asmx + "/GetDataFromTable", query));
            Assert.Contains("pear", Operation.HttpPost(server.Asmx + "/GetDataFromTable", query));
            Assert.Contains("pear", Operation.HttpPost(server.Asmx + "/GetDataFromTable", query, new CookieContainer()));
            Assert.Contains("pear", Operation.HttpPostAsync(server.Asmx + "/GetDataFromTable", query));
        }

        [Fact]
        public void ValiSoapHeader()
        {
            // User and password are passed DES-encrypted. Only the expected pair passes, while a
            // wrong password or an empty user name fails.
            Assert.True(Operation.ValiSoapHeader(Operation.DesEncrypt("soapuser"), Operation.DesEncrypt("soappass")));
            Assert.False(Operation.ValiSoapHeader(Operation.DesEncrypt("soapuser"), Operation.DesEncrypt("wrong")));
            Assert.False(Operation.ValiSoapHeader("", Operation.DesEncrypt("soappass")));
        }
    }
}
