/*
 * Tells a file's text encoding from its byte-order mark (UTF-8, UTF-16 LE and BE, UTF-32 LE);
 * without one, UTF-8 when the bytes are valid UTF-8, else the system's default encoding.
 */
using System.IO;
using System.Text;

namespace OPHelper
{
    internal class EncodingType
    {
        public static Encoding GetEncoding(string file)
        {
            using (var fileStream = new FileStream(file, FileMode.Open, FileAccess.Read))
            {
                return GetEncoding(fileStream);
            }
        }

        /// <summary>
        /// Reads the stream from its start.
        /// </summary>
        public static Encoding GetEncoding(FileStream fileStream)
        {
            var buffer = new MemoryStream();
            fileStream.Seek(0, SeekOrigin.Begin);
            fileStream.CopyTo(buffer);
            byte[] b = buffer.ToArray();
            if (b.Length >= 4 && b[0] == 0xFF && b[1] == 0xFE && b[2] == 0 && b[3] == 0)
                return Encoding.UTF32;
            if (b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF)
                return Encoding.UTF8;
            if (b.Length >= 2 && b[0] == 0xFF && b[1] == 0xFE)
                return Encoding.Unicode;
            if (b.Length >= 2 && b[0] == 0xFE && b[1] == 0xFF)
                return Encoding.BigEndianUnicode;
            try
            {
                new UTF8Encoding(false, true).GetString(b);
                return Encoding.UTF8;
            }
            catch (DecoderFallbackException)
            {
                return Encoding.Default;
            }
        }
    }
}
