/*
 * Lists this machine's network adapters that have a physical address, through
 * System.Net.NetworkInformation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;

namespace OPHelper
{
    internal class NetworkAdapter
    {
        /// <summary>
        /// Every adapter with a physical address that is not all zeros; with onlyUp, only those
        /// that are up.
        /// </summary>
        public static NetworkAdapterInformation[] GetNetworkAdapterInformation(bool onlyUp)
        {
            var list = new List<NetworkAdapterInformation>();
            foreach (NetworkInterface adapter in NetworkInterface.GetAllNetworkInterfaces())
            {
                byte[] mac = adapter.GetPhysicalAddress().GetAddressBytes();
                if (mac.All(b => b == 0) || (onlyUp && adapter.OperationalStatus != OperationalStatus.Up))
                {
                    continue;
                }
                list.Add(new NetworkAdapterInformation
                {
                    Name = adapter.Description,
                    MacAddress = BitConverter.ToString(mac).ToLower()
                });
            }
            return list.ToArray();
        }
    }
}
