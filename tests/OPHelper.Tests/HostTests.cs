/*
 * Checks process, network, operating-system and service helpers on a Unix-like host, using a
 * renamed copy of /bin/sleep as a harmless long-running program. Killing by name and the service
 * calls both key on that unique copy's name, so they cannot touch unrelated processes. The service
 * test walks one service through a strict sequence of install, stop, start, restart and uninstall,
 * with each step's result checked before the next.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using Xunit;

namespace OPHelper.Tests
{
    public class HostTests
    {
        /// <summary>
        /// A copy of sleep under a name of its own, so that ending processes by name ends only ours.
        /// </summary>
        private static string SleepCopy()
        {
            // The name is "ops" plus the first eight hex digits of a new GUID, giving an
            // eleven-character name unlikely to clash with a running process.
            string name = "ops" + Guid.NewGuid().ToString("N").Substring(0, 8);
            string path = Path.Combine(Path.GetTempPath(), name);
            File.Copy("/bin/sleep", path);
            // The copy is marked executable and chmod is waited on, so the copy can be started
            // right after this returns.
            Process.Start("chmod", "+x " + path).WaitForExit();
            return path;
        }

        [Fact]
        public void KillExeProcess()
        {
            string program = SleepCopy();
            string name = Path.GetFileName(program);
            Process process = Process.Start(program, "60");
            Assert.True(Operation.KillExeProcess(name));
            // Waiting up to five seconds confirms the kill took effect; the second call returns
            // false because no process of that name remains.
            Assert.True(process.WaitForExit(5000));
            Assert.False(Operation.KillExeProcess(name));
        }

        [Fact]
        public void NetworkFacts()
        {
            var adapters = NetworkInterface.GetAllNetworkInterfaces();
            string mac = Operation.GetLocalMac();
            // The first entry of the comma-separated MAC list must match an adapter address
            // written as lower-case, dash-separated hex pairs.
            Assert.Contains(mac.Split(',')[0], adapters.Select(a => BitConverter.ToString(a.GetPhysicalAddress().GetAddressBytes()).ToLower()));
            Assert.DoesNotContain("00-00-00-00-00-00", mac);

            var ipv4 = adapters.SelectMany(a => a.GetIPProperties().UnicastAddresses)
                .Where(a => a.Address.AddressFamily == AddressFamily.InterNetwork).Select(a => a.Address.ToString()).ToList();
            var ips = Operation.GetLocalIPList();
            Assert.NotEmpty(ips);
            // Every reported address must be an IPv4 unicast address of a local adapter, and
            // loopback is left out; GetLocalIP is expected to equal the first entry of the list.
            Assert.All(ips, ip => Assert.Contains(ip, ipv4));
            Assert.DoesNotContain("127.0.0.1", ips);
            Assert.Equal(ips[0], Operation.GetLocalIP());

            Assert.True(Operation.Ping("127.0.0.1"));
        }

        [Fact]
        public void OsFacts()
        {
            Assert.Equal(Environment.Is64BitOperatingSystem ? 64 : 32, Operation.GetOsBit());
            // The version string must contain the major version followed by a dot, for example
            // major 6 inside "6.1...".
            Assert.Contains(Operation.GetOsVerMajor() + ".", Operation.GetOsVersion());
        }

        [Fact]
        public void WindowsServices()
        {
            string bin = AppDomain.CurrentDomain.BaseDirectory;
            // Putting the test output folder first on PATH lets a command placed there be found
            // before any system command of the same name.
            Environment.SetEnvironmentVariable("PATH", bin + Path.PathSeparator + Environment.GetEnvironmentVariable("PATH"));
            // Points SC_SERVICES_DIR at a folder that does not yet exist, so the run starts from
            // no known services.
            Environment.SetEnvironmentVariable("SC_SERVICES_DIR", Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N")));
            string program = SleepCopy();
            string name = Path.GetFileName(program);
            try
            {
                Assert.False(Operation.ServiceIsExist(name));
                Assert.False(Operation.ServiceIsRuning(name));
                Assert.True(Operation.ServiceInstall(name, "Sleeper", program + " 300", "sleeps"));
                Assert.True(Operation.ServiceIsExist(name));
                // Install also starts the service, so it runs straight after installation without
                // a separate start call.
                Assert.True(Operation.ServiceIsRuning(name));
                Assert.True(Operation.ServiceStop(name));
                Assert.False(Operation.ServiceIsRuning(name));
                Assert.True(Operation.ServiceStart(name));
                Assert.True(Operation.ServiceRestart(name));
                Assert.True(Operation.ServiceIsRuning(name));
                // Installing a name that already exists returns false.
                Assert.False(Operation.ServiceInstall(name, "Again", program, ""));
                Assert.True(Operation.ServiceStop(name));
                Assert.True(Operation.ServiceUninstall(name));
                Assert.False(Operation.ServiceIsExist(name));
            }
            finally
            {
                // Runs even when an assertion fails, ending any sleep copy the service left
                // running.
                Operation.KillExeProcess(name);
            }
        }
    }
}
