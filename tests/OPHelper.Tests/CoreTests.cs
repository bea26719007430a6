/*
 * Unit tests that fix the behaviour of OPHelper's Operation helpers by calling them with set
 * inputs and asserting exact outputs. The areas covered are case-insensitive property access,
 * loading a class and calling a method from a DLL by reflection, string utilities, mapping
 * DataTable rows onto objects, ciphers and MD5, hex and bit helpers, CRC-16, pinyin initials and
 * timing. Person, Row, RowBase and TypedRow are the sample types that the reflection and mapping
 * tests work on. The tests keep no shared fields, so no test depends on another.
 */
using System;
using System.Data;
using System.Diagnostics;
using System.Reflection;
using Xunit;

namespace OPHelper.Tests
{
    /// <summary>
    /// The declared order of the properties (Name, then Age) is the order that GetPropertyNames and
    /// GetPropertyValues are expected to keep. A newly created Person has a null Name, so Greet on
    /// it yields " greets Bo".
    /// </summary>
    public class Person
    {
        public string Name { get; set; }
        public int Age { get; set; }

        public string Greet(string who)
        {
            return Name + " greets " + who;
        }
    }

    /// <summary>
    /// All-string target: ReadDataToList is expected to turn the int and DateTime columns into
    /// text, e.g. 7 into "7".
    /// </summary>
    public class Row
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string When { get; set; }
    }

    /// <summary>
    /// The table has no Note column, so the initializer value "kept" must survive the mapping,
    /// which also shows that inherited properties are left alone when no column matches.
    /// </summary>
    public class RowBase
    {
        public string Note { get; set; } = "kept";
    }

    /// <summary>
    /// Typed target: the same columns must arrive as int and DateTime values, not as text.
    /// </summary>
    public class TypedRow : RowBase
    {
        public int Id { get; set; }
        public DateTime When { get; set; }
    }

    public class CoreTests
    {
        [Fact]
        public void PropertiesByName()
        {
            var p = new Person { Name = "Ann", Age = 3 };
            // Lookups ignore case, so "name", "AGE" and "age" find Name and Age, and
            // SetPropertyValue converts the string "42" to the int property.
            Assert.IsAssignableFrom<PropertyInfo>(Operation.GetProperty(p, "name"));
            Assert.True(Operation.CheckProperty(p, "AGE"));
            Assert.False(Operation.CheckProperty(p, "Height"));
            Assert.Equal("Ann", Operation.GetPropertyValue(p, "Name"));
            Operation.SetPropertyValue(p, "age", "42");
            Assert.Equal(42, p.Age);
            Assert.Equal(new[] { "Name", "Age" }, Operation.GetPropertyNames(p));
            Assert.Equal(new object[] { "Ann", 42 }, Operation.GetPropertyValues(p));
            // A name with no property yields null in its slot instead of throwing, so the result
            // keeps one entry per requested name.
            Assert.Equal(new object[] { 42, null }, Operation.GetPropertyValues(p, new[] { "Age", "None" }));
        }

        [Fact]
        public void LoadClassFromDll()
        {
            string dll = typeof(Person).Assembly.Location;
            // The test assembly itself serves as the DLL, and the class is found by namespace plus
            // class name.
            Assert.IsType<Person>(Operation.DynamicLoadDLL(dll, "OPHelper.Tests", "Person"));
            Assert.Equal(" greets Bo", Operation.DynamicDLLMothod(dll, "OPHelper.Tests", "Person", "Greet", new object[] { "Bo" }));
            // ToString is inherited from object, so the method lookup must reach inherited public
            // methods; object's ToString gives the type's full name.
            Assert.Equal("OPHelper.Tests.Person", Operation.DynamicDLLMothod(dll, "OPHelper.Tests", "Person", "ToString"));
            // Assert.Throws demands exactly Exception, so an unknown class or method must raise a
            // plain Exception, not a subclass.
            Assert.Throws<Exception>(() => Operation.DynamicLoadDLL(dll, "OPHelper.Tests", "Nobody"));
            Assert.Throws<Exception>(() => Operation.DynamicDLLMothod(dll, "OPHelper.Tests", "Person", "Nothing"));
        }

        [Fact]
        public void Strings()
        {
            Assert.Equal("'a'", Operation.AddQuot("a"));
            // With true the value is wrapped in % signs and given an N prefix: "a" becomes N'%a%'.
            Assert.Equal("N'%a%'", Operation.AddQuot("a", true));
            // Only digit characters count: 1, 2 and 2 in "a1b22" give 3, and GetNumStr keeps them
            // in order as "122".
            Assert.Equal(3, Operation.NumCount("a1b22"));
            Assert.Equal("122", Operation.GetNumStr("a1b22"));
            Assert.Equal("cba", Operation.ReverseString("abc"));
            // Splitting ignores case by default, so both X and x separate; with false only the
            // lower-case x does. Empty input gives an empty list.
            Assert.Equal(new[] { "a", "b", "c" }, Operation.SplitToList("aXbxc", "x"));
            Assert.Equal(new[] { "aXb", "c" }, Operation.SplitToList("aXbxc", "x", false));
            Assert.Empty(Operation.SplitToList("", "x"));
            Assert.Equal("hi hi", Operation.Replace("Hello hello", "HELLO", "hi"));
            Assert.Equal("Hello hello", Operation.Replace("Hello hello", "HELLO", "hi", false));
            // Case-insensitive replacement also rewrites text that already differs only in case:
            // "id Id" becomes "ID ID".
            Assert.Equal("ID ID", Operation.Replace("id Id", "id", "ID"));
            Assert.True(Operation.Contains("ABC", "b"));
            Assert.True(Operation.Contains((object)123, "2"));
            Assert.True(Operation.Contains((object)"xyz", new[] { "a", "Y" }));
            Assert.False(Operation.Contains((object)"xyz", new[] { "a", "b" }));
            Assert.Equal("\\u4E2D\\u0041", Operation.StringToUnicode("中A"));
            Assert.Equal("中A", Operation.UnicodeToString("\\u4E2D\\u0041"));
        }

        [Fact]
        public void ReadDataToList()
        {
            var dt = new DataTable();
            dt.Columns.Add("Id", typeof(int));
            dt.Columns.Add("Name");
            dt.Columns.Add("When", typeof(DateTime));
            dt.Rows.Add(7, "x", new DateTime(2024, 5, 6, 13, 4, 5));
            Row row = Assert.Single(Operation.ReadDataToList<Row>(dt));
            Assert.Equal("7", row.Id);
            Assert.Equal("x", row.Name);
            // The DateTime is expected as zero-padded year/month/day hour:minute:second text, so 6
            // May 2024 13:04:05 gives "2024/05/06 13:04:05".
            Assert.Equal("2024/05/06 13:04:05", row.When);
            TypedRow typed = Assert.Single(Operation.ReadDataToList<TypedRow>(dt));
            Assert.Equal(7, typed.Id);
            Assert.Equal(new DateTime(2024, 5, 6, 13, 4, 5), typed.When);
            Assert.Equal("kept", typed.Note);
        }

        [Fact]
        public void CiphersAndDigest()
        {
            // Encrypt takes a numeric key, and decrypting with the same key 1001 must give back
            // the original text.
            string hidden = Operation.Encrypt("server01", 1001);
            Assert.NotEqual("server01", hidden);
            Assert.Equal("server01", Operation.Decrypt(hidden, 1001));
            string des = Operation.DesEncrypt("用户 user");
            // DES output is upper-case hex, and the round trip must hold for Chinese characters
            // and spaces.
            Assert.Matches("^[0-9A-F]+$", des);
            Assert.Equal("用户 user", Operation.DesDecrypt(des));
            Assert.Equal("900150983CD24FB0D6963F7D28E17F72", Operation.Md5Str("abc"));
            // With the extra flags the digest is lower case and each byte is written without its
            // leading zero: byte 01 becomes "1", so the result has 31 digits instead of 32.
            Assert.Equal("90150983cd24fb0d6963f7d28e17f72", Operation.Md5Str("abc", true, false));
        }

        [Fact]
        public void HexAndBits()
        {
            Assert.Equal("01AB", Operation.ByteToHexStr(new byte[] { 1, 0xAB }));
            // The second argument limits how many bytes are converted, so 1 keeps only 01.
            Assert.Equal("01", Operation.ByteToHexStr(new byte[] { 1, 0xAB }, 1));
            // Spaces between the hex pairs are skipped.
            Assert.Equal(new byte[] { 1, 0xAB }, Operation.HexStrToByte("01 AB"));
            // Characters are taken as UTF-8: A is 41 and 中 is E4 B8 AD.
            Assert.Equal("41E4B8AD", Operation.StrToHexStr("A中"));
            // Bits are numbered from 1 at the least significant end. 5 is 101, so bit 3 is 1 and
            // bit 2 is 0; setting bit 2 gives 111 = 7, and clearing bit 1 gives 100 = 4.
            Assert.Equal(1, Operation.GetBit(5, 3));
            Assert.False(Operation.CheckBit(5, 2));
            Assert.Equal(7, Operation.SetBit(5, 2, true));
            Assert.Equal(4, Operation.SetBit(5, 1, false));
            Assert.Equal(new byte[] { 1, 2, 3 }, Operation.MergerByte(new byte[] { 1 }, new byte[] { 2, 3 }));
        }

        [Fact]
        public void Crc16()
        {
            // Both functions must append the same two CRC bytes as hex after the six-byte frame.
            Assert.Equal("0103000A0001A408", Operation.AddCrc16("0103000A0001"));
            Assert.Equal("0103000A0001A408", Operation.AddCrc16All("0103000A0001"));
        }

        [Fact]
        public void RegistCodeOnlyOnItsMakersMachine()
        {
            // On the machine that runs the tests, an empty code is expected.
            Assert.Equal("", Operation.CreateRegistCode("Some Company"));
        }

        [Fact]
        public void PinYinInitials()
        {
            // Chinese characters become the capital initial of their pinyin, while Latin letters
            // and digits pass through unchanged.
            Assert.Equal("ZGRabc1", Operation.ToPinYin("中国人abc1"));
            // Level-2 codes past the table's rows (鑫) or past a row's end (厣) keep the character.
            Assert.Equal("鑫厣", Operation.ToPinYin("鑫厣"));
        }

        [Fact]
        public void Time()
        {
            // GetTimeSpan is expected to return Unix time in seconds, with two seconds allowed
            // either way for the gap between the calls.
            Assert.InRange(Operation.GetTimeSpan() - DateTimeOffset.UtcNow.ToUnixTimeSeconds(), -2, 2);
            var watch = Stopwatch.StartNew();
            // Delay(1) must block for at least one second, as measured by the stopwatch.
            Operation.Delay(1);
            Assert.True(watch.Elapsed.TotalSeconds >= 1);
        }
    }
}
