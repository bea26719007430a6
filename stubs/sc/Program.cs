/*
 * Stand-in for Windows' sc.exe and the service control manager behind it, for the commands that
 * OPHelper's WinServiceHelper sends: create, description, query, start, stop and delete. Each
 * service is a small record (binPath, display name, description, process id) in one folder, named
 * by the SC_SERVICES_DIR environment variable, else "sc-services" under the temporary folder.
 * start launches the binPath (program and arguments) detached and records its process id; stop
 * ends that process; query tells RUNNING while it lives. Answers are printed as sc prints them.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;

namespace ScStandIn
{
    internal static class Program
    {
        private static int Main(string[] args)
        {
            string dir = Environment.GetEnvironmentVariable("SC_SERVICES_DIR");
            dir = string.IsNullOrEmpty(dir) ? Path.Combine(Path.GetTempPath(), "sc-services") : dir;
            Directory.CreateDirectory(dir);
            if (args.Length < 2)
            {
                Console.WriteLine("DESCRIPTION:\n        SC is a command line program used for communicating with the\n        Service Control Manager and services.");
                return 1;
            }
            string command = args[0].ToLower();
            string name = args[1];
            string file = Path.Combine(dir, name.ToLower() + ".service");
            if (command == "create")
            {
                if (File.Exists(file))
                {
                    return Fail("CreateService", 1073, "The specified service already exists.");
                }
                File.WriteAllLines(file, new[] { Option(args, "binPath="), Option(args, "DisplayName=") ?? name, "", "0" });
                Console.WriteLine("[SC] CreateService SUCCESS");
                return 0;
            }
            if (!File.Exists(file))
            {
                return Fail(command == "query" ? "EnumQueryServicesStatus:OpenService" : "OpenService", 1060,
                    "The specified service does not exist as an installed service.");
            }
            string[] record = File.ReadAllLines(file);
            int pid = int.Parse(record[3]);
            switch (command)
            {
                case "description":
                    record[2] = args.Length > 2 ? args[2] : "";
                    File.WriteAllLines(file, record);
                    Console.WriteLine("[SC] ChangeServiceConfig2 SUCCESS");
                    return 0;
                case "query":
                    PrintState(name, Alive(pid));
                    return 0;
                case "start":
                    if (Alive(pid))
                    {
                        return Fail("StartService", 1056, "An instance of the service is already running.");
                    }
                    record[3] = Launch(record[0]).ToString();
                    File.WriteAllLines(file, record);
                    PrintState(name, true);
                    return 0;
                case "stop":
                    if (!Alive(pid))
                    {
                        return Fail("ControlService", 1062, "The service has not been started.");
                    }
                    Process.GetProcessById(pid).Kill();
                    for (int i = 0; i < 50 && Alive(pid); i++)
                    {
                        Thread.Sleep(100);
                    }
                    PrintState(name, Alive(pid));
                    return 0;
                case "delete":
                    File.Delete(file);
                    Console.WriteLine("[SC] DeleteService SUCCESS");
                    return 0;
                default:
                    Console.WriteLine("[SC] The stand-in does not know the command " + command);
                    return 1;
            }
        }

        /// <summary>
        /// The word after an option such as "binPath=", which sc takes as a separate argument.
        /// </summary>
        private static string Option(string[] args, string option)
        {
            int i = Array.FindIndex(args, a => a.Equals(option, StringComparison.OrdinalIgnoreCase));
            return i >= 0 && i + 1 < args.Length ? args[i + 1] : null;
        }

        /// <summary>
        /// Starts the program of a command line, quoted or up to its first space, with the rest
        /// as its arguments.
        /// </summary>
        private static int Launch(string binPath)
        {
            binPath = binPath.Trim();
            int end = binPath.StartsWith("\"") ? binPath.IndexOf('"', 1) : binPath.IndexOf(' ');
            if (end < 0)
            {
                end = binPath.Length;
            }
            string program = binPath.Substring(0, end).Trim('"');
            string arguments = end < binPath.Length ? binPath.Substring(end + 1).Trim() : "";
            // Pipes of its own, so that it doesn't hold the output of sc, which the caller reads to its end.
            var info = new ProcessStartInfo(program, arguments)
            {
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            };
            return Process.Start(info).Id;
        }

        /// <summary>
        /// Whether the process lives; a process that has ended but not been reaped yet (state Z
        /// in /proc) doesn't.
        /// </summary>
        private static bool Alive(int pid)
        {
            string stat = "/proc/" + pid + "/stat";
            if (pid <= 0 || !File.Exists(stat))
            {
                return false;
            }
            string text = File.ReadAllText(stat);
            return !text.Substring(text.LastIndexOf(')') + 1).Trim().StartsWith("Z");
        }

        private static void PrintState(string name, bool running)
        {
            Console.WriteLine();
            Console.WriteLine("SERVICE_NAME: " + name);
            Console.WriteLine("        TYPE               : 10  WIN32_OWN_PROCESS");
            Console.WriteLine("        STATE              : " + (running ? "4  RUNNING" : "1  STOPPED"));
        }

        private static int Fail(string call, int code, string message)
        {
            Console.WriteLine("[SC] " + call + " FAILED " + code + ":");
            Console.WriteLine();
            Console.WriteLine(message);
            return code;
        }
    }
}
