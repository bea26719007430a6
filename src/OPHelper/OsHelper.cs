/*
 * Facts about the operating system: its version text, its bitness and its major version number.
 */
using System;

namespace OPHelper
{
    internal class OsHelper
    {
        public static string GetOsVersion()
        {
            return Environment.OSVersion.VersionString;
        }

        /// <summary>
        /// 64 on a 64-bit operating system, else 32.
        /// </summary>
        public static int GetOsBit()
        {
            return Environment.Is64BitOperatingSystem ? 64 : 32;
        }

        public static int GetOsVerMajor()
        {
            return Environment.OSVersion.Version.Major;
        }
    }
}
