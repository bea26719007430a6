/*
 * Manages Windows services through sc.exe (query, create, description, delete, start, stop),
 * judging each answer from the text sc prints: "1060" for no such service, "RUNNING", "STOPPED"
 * and "SUCCESS". Start and stop wait a few seconds for the state they asked for.
 */
using System.Diagnostics;
using System.Threading;

namespace OPHelper
{
    internal class WinServiceHelper
    {
        public static bool ServiceIsExist(string serviceName)
        {
            return !Query(serviceName).Contains("1060");
        }

        /// <summary>
        /// Creates the service to start automatically and gives it its description; true when sc
        /// created it.
        /// </summary>
        public static bool ServiceInstall(string serviceName, string displayName, string binaryFilePath, string description)
        {
            string output = Sc("create \"" + serviceName + "\" binPath= \"" + binaryFilePath + "\" DisplayName= \"" + displayName + "\" start= auto");
            if (!output.Contains("SUCCESS"))
            {
                return false;
            }
            Sc("description \"" + serviceName + "\" \"" + description + "\"");
            return true;
        }

        public static bool UninstallService(string serviceName)
        {
            return Sc("delete \"" + serviceName + "\"").Contains("SUCCESS");
        }

        public static bool ServiceIsRuning(string serviceName)
        {
            return Query(serviceName).Contains("RUNNING");
        }

        public static bool ServiceStart(string serviceName)
        {
            Sc("start \"" + serviceName + "\"");
            return WaitForState(serviceName, "RUNNING");
        }

        public static bool ServiceStop(string serviceName)
        {
            Sc("stop \"" + serviceName + "\"");
            return WaitForState(serviceName, "STOPPED");
        }

        public static bool ServiceRestart(string serviceName)
        {
            return ServiceStop(serviceName) && ServiceStart(serviceName);
        }

        private static bool WaitForState(string serviceName, string state)
        {
            for (int i = 0; i < 20; i++)
            {
                if (Query(serviceName).Contains(state))
                {
                    return true;
                }
                Thread.Sleep(250);
            }
            return false;
        }

        private static string Query(string serviceName)
        {
            return Sc("query \"" + serviceName + "\"");
        }

        private static string Sc(string arguments)
        {
            var info = new ProcessStartInfo("sc.exe", arguments)
            {
                UseShellExecute = false,
                CreateNoWindow = true,
                RedirectStandardOutput = true
            };
            using (Process process = Process.Start(info))
            {
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return output;
            }
        }
    }
}
