/*
 * Exercises the file-level helpers of Operation against real files in fresh temporary folders: INI
 * reading and writing, enciphered setup info, zip and unzip with and without a password, app
 * settings, daily log files and their cleanup, and text-encoding detection. Each test builds its
 * own input on disk, calls the helper, then checks the result by reading the disk back. Because
 * every test makes a new folder, tests share no files, except that logging writes into the Logs
 * folder under the application base directory.
 */
using System;
using System.IO;
using System.Text;
using ICSharpCode.SharpZipLib.Zip;
using Xunit;

namespace OPHelper.Tests
{
    public class FileTests
    {
        /// <summary>
        /// Returns a newly created, empty folder named with a fresh GUID, so tests run side by side
        /// cannot see each other's files.
        /// </summary>
        private static string NewFolder()
        {
            string dir = Path.Combine(Path.GetTempPath(), "ophelper-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        [Fact]
        public void IniFiles()
        {
            string file = Path.Combine(NewFolder(), "a.ini");
            Operation.IniWriteValue("One", "k1", "v1", file);
            Operation.IniWriteValue("Two", "k2", "v2", file);
            // Writing "one"/"K1" and then reading "ONE"/"k1" as "new" shows that section and key
            // names match without regard to case, and that writing an existing key replaces its
            // value instead of adding a second one.
            Operation.IniWriteValue("one", "K1", "new", file);
            Assert.Equal("new", Operation.IniReadValue("ONE", "k1", file));
            Assert.Equal("v2", Operation.IniReadValue("Two", "k2", file));
            // A key that exists only in another section, or a section that does not exist, reads
            // back as an empty string rather than null.
            Assert.Equal("", Operation.IniReadValue("One", "k2", file));
            Assert.Equal("", Operation.IniReadValue("Three", "k1", file));
        }

        [Fact]
        public void SetupInfoIsEnciphered()
        {
            string file = Path.Combine(NewFolder(), "setup.ini");
            Operation.SetSetupInfo(file, "dbhost", "sa", "secret", "shop");
            string server, user, password, db;
            Assert.True(Operation.GetSetupInfo(file, out server, out user, out password, out db));
            Assert.Equal(new[] { "dbhost", "sa", "secret", "shop" }, new[] { server, user, password, db });
            // The round trip alone would pass with plain text, so the raw file is also checked for
            // the absence of the host and password.
            string text = File.ReadAllText(file);
            Assert.DoesNotContain("dbhost", text);
            Assert.DoesNotContain("secret", text);
        }

        [Fact]
        public void Zip()
        {
            string dir = NewFolder();
            string file = Path.Combine(dir, "a.txt");
            File.WriteAllText(file, "zip me");
            // The archive is expected beside the source with the extension replaced, so a.txt
            // becomes a.zip.
            Assert.True(Operation.ZipFile(file));
            string outDir = Path.Combine(dir, "out");
            Assert.True(Operation.UnZipFile(Path.Combine(dir, "a.zip"), outDir));
            Assert.Equal("zip me", File.ReadAllText(Path.Combine(outDir, "a.txt")));
            // A missing source file yields false rather than an exception.
            Assert.False(Operation.ZipFile(Path.Combine(dir, "none.txt")));

            string withFolder = Path.Combine(dir, "folder.zip");
            using (var zip = new ZipOutputStream(File.Create(withFolder)))
            {
                // A hand-built archive with an explicit directory entry; the assertion below finds
                // b.txt directly in outDir, not in outDir/sub, and outDir already exists from the
                // first extraction.
                zip.PutNextEntry(new ZipEntry("sub/"));
                zip.PutNextEntry(new ZipEntry("sub/b.txt"));
                zip.Write(new byte[] { 98 }, 0, 1);
            }
            Assert.True(Operation.UnZipFile(withFolder, outDir));
            Assert.Equal("b", File.ReadAllText(Path.Combine(outDir, "b.txt")));
        }

        [Fact]
        public void ZipWithPassword()
        {
            string dir = NewFolder();
            string src = Path.Combine(dir, "src");
            Directory.CreateDirectory(src);
            File.WriteAllText(Path.Combine(src, "x.txt"), "one");
            File.WriteAllText(Path.Combine(src, "y.txt"), "two");
            Assert.True(Operation.ZipPath(src, "pw"));
            // Deleting the source folder makes the later read prove that extraction restored it.
            Directory.Delete(src, true);
            // A wrong password surfaces as a ZipException thrown through UnZipFile, not as a false
            // return.
            Assert.Throws<ZipException>(() => Operation.UnZipFile(src + ".zip", Path.Combine(dir, "bad"), "wrong"));
            // With an empty target folder, the test expects y.txt to end up under dir/src, next to
            // the archive.
            Assert.True(Operation.UnZipFile(src + ".zip", "", "pw"));
            Assert.Equal("two", File.ReadAllText(Path.Combine(dir, "src", "y.txt")));
        }

        [Fact]
        public void AppSetting()
        {
            // Relies on the test's application configuration defining Greeting as hello; an
            // unknown key gives null.
            Assert.Equal("hello", Operation.GetAppSetting("Greeting"));
            Assert.Null(Operation.GetAppSetting("Missing"));
        }

        [Fact]
        public void Logging()
        {
            Operation.WriteLog("info line");
            Operation.WriteLog(new InvalidOperationException("boom"));
            Operation.WriteDebugLog("debug line");
            // The log path is the base directory's Logs folder plus the local date in yyyyMMdd
            // form, so a test that spans midnight could look in the wrong file.
            string log = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Logs", DateTime.Now.ToString("yyyyMMdd") + ".log");
            // FileShare.ReadWrite lets this read open succeed while another handle still has the
            // file open for writing.
            using (var reader = new StreamReader(new FileStream(log, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
            {
                string text = reader.ReadToEnd();
                // Levels are padded to five characters, so "INFO" is followed by two spaces while
                // "ERROR" and "DEBUG" are followed by one.
                Assert.Contains("INFO  - info line", text);
                Assert.Contains("ERROR - boom", text);
                // An exception entry holds its message and also its type name.
                Assert.Contains("InvalidOperationException", text);
                Assert.Contains("DEBUG - debug line", text);
            }
        }

        [Fact]
        public void DeleteOldLogs()
        {
            string dir = NewFolder();
            string old = Path.Combine(dir, "20000101.log");
            string recent = Path.Combine(dir, DateTime.Now.AddDays(-2).ToString("yyyyMMdd") + ".log");
            string other = Path.Combine(dir, "20000101.txt");
            foreach (string f in new[] { old, recent, other })
                File.WriteAllText(f, "");
            // keepDays 0 gives way to the app setting KeepLogDays (3).
            Operation.DelLog4NetLog(dir, 0);
            // The year-2000 log is far older than the three kept days and is removed, while a log
            // dated two days back is kept.
            Assert.False(File.Exists(old));
            Assert.True(File.Exists(recent));
            // Only .log files are considered; a .txt file with an old date in its name survives.
            Assert.True(File.Exists(other));
        }

        [Fact]
        public void FileEncoding()
        {
            string file = Path.Combine(NewFolder(), "e.txt");
            // Each case pairs raw bytes with the encoding the detector must report; the last case
            // has no byte-order mark, only UTF-8 text, and is still expected as UTF-8.
            var cases = new[]
            {
                Tuple.Create(new byte[] { 0xEF, 0xBB, 0xBF, 0x41 }, Encoding.UTF8),
                Tuple.Create(new byte[] { 0xFF, 0xFE, 0x41, 0 }, Encoding.Unicode),
                Tuple.Create(new byte[] { 0xFF, 0xFE, 0, 0, 0x41, 0, 0, 0 }, Encoding.UTF32),
                Tuple.Create(Encoding.UTF8.GetBytes("中文"), Encoding.UTF8),
            };
            foreach (var c in cases)
            {
                File.WriteAllBytes(file, c.Item1);
                Assert.Equal(c.Item2, Operation.GetEncoding(file));
            }
            File.WriteAllBytes(file, new byte[] { 0xFE, 0xFF, 0, 0x41 });
            using (var stream = new FileStream(file, FileMode.Open))
            {
                // One byte is read before detection, and the stream overload is still expected to
                // report big-endian Unicode.
                stream.ReadByte();
                Assert.Equal(Encoding.BigEndianUnicode, Operation.GetEncoding(stream));
            }
        }
    }
}
