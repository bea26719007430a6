/*
 * Writes the MD5 digest of a string's UTF-8 bytes as hexadecimal text. The class shares its name
 * with the framework's hash, so that one is named in full.
 */
using System.Text;

namespace OPHelper
{
    internal class MD5
    {
        /// <summary>
        /// Upper-case digits unless lowercase is set; each byte as two digits when twoDigit is
        /// set, else without its leading zero.
        /// </summary>
        public static string Md5Enc(string value, bool lowercase, bool twoDigit)
        {
            byte[] hash;
            using (var md5 = System.Security.Cryptography.MD5.Create())
            {
                hash = md5.ComputeHash(Encoding.UTF8.GetBytes(value));
            }
            string format = (lowercase ? "x" : "X") + (twoDigit ? "2" : "");
            var result = new StringBuilder();
            foreach (byte b in hash)
            {
                result.Append(b.ToString(format));
            }
            return result.ToString();
        }
    }
}
