/*
 * Reads the application's settings (appSettings of its .config file).
 */
using System.Configuration;

namespace OPHelper
{
    internal class ConfigHelper
    {
        /// <summary>
        /// The setting's value, or null when the key is absent.
        /// </summary>
        public static string GetAppConfig(string key)
        {
            return ConfigurationManager.AppSettings[key];
        }
    }
}
