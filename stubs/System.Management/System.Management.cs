/*
 * Stand-in for Windows Management Instrumentation (System.Management), which Mono doesn't
 * implement. It holds only what OPHelper calls, on the same types as .NET's assembly so that the
 * compiled calls bind, and it answers one class, Win32_NetworkAdapterConfiguration, from this
 * machine's adapters: Description, IPEnabled (the adapter is up) and IPAddress (its IPv4 and IPv6
 * addresses). Like WMI it lists no loopback adapter. Mono loads this System.Management.dll when it
 * lies beside the program.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Net.NetworkInformation;

namespace System.Management
{
    public class ManagementBaseObject : Component
    {
        internal readonly Dictionary<string, object> Properties = new Dictionary<string, object>();

        public object this[string propertyName]
        {
            // An unknown property name throws KeyNotFoundException here, whereas .NET's class
            // throws a ManagementException.
            get { return Properties[propertyName]; }
        }

        public new void Dispose()
        {
            base.Dispose();
        }
    }

    public class ManagementObject : ManagementBaseObject
    {
    }

    public class ManagementClass : ManagementObject
    {
        private readonly string path;

        public ManagementClass(string path)
        {
            this.path = path;
        }

        public ManagementObjectCollection GetInstances()
        {
            if (path != "Win32_NetworkAdapterConfiguration")
            {
                throw new NotSupportedException("The stand-in answers only Win32_NetworkAdapterConfiguration, not " + path);
            }
            var instances = new List<ManagementBaseObject>();
            foreach (NetworkInterface adapter in NetworkInterface.GetAllNetworkInterfaces())
            {
                if (adapter.NetworkInterfaceType == NetworkInterfaceType.Loopback)
                {
                    continue;
                }
                var instance = new ManagementObject();
                instance.Properties["Description"] = adapter.Description;
                instance.Properties["IPEnabled"] = adapter.OperationalStatus == OperationalStatus.Up;
                // Every adapter gets an address array here, even one that is down, whereas WMI
                // gives a null IPAddress for an adapter that isn't IP-enabled.
                instance.Properties["IPAddress"] = adapter.GetIPProperties().UnicastAddresses
                    .Select(a => a.Address.ToString()).ToArray();
                instances.Add(instance);
            }
            return new ManagementObjectCollection(instances);
        }
    }

    public class ManagementObjectCollection : IEnumerable, IDisposable
    {
        private readonly List<ManagementBaseObject> items;

        internal ManagementObjectCollection(List<ManagementBaseObject> items)
        {
            this.items = items;
        }

        public ManagementObjectEnumerator GetEnumerator()
        {
            return new ManagementObjectEnumerator(items);
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public void Dispose()
        {
        }

        public class ManagementObjectEnumerator : IEnumerator, IDisposable
        {
            private readonly List<ManagementBaseObject> items;
            private int index = -1;

            internal ManagementObjectEnumerator(List<ManagementBaseObject> items)
            {
                this.items = items;
            }

            public ManagementBaseObject Current
            {
                get { return items[index]; }
            }

            object IEnumerator.Current
            {
                get { return Current; }
            }

            public bool MoveNext()
            {
                return ++index < items.Count;
            }

            public void Reset()
            {
                index = -1;
            }

            public void Dispose()
            {
            }
        }
    }
}
