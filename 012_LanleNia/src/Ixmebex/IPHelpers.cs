/*
 * Builds readable reports of the machine's network interfaces and picks addresses and ports for
 * network use, using System.Net.NetworkInformation and sockets. GetAdapterProperties walks every
 * interface, appends its general fields, and passes its IP properties and the same StringBuilder
 * to GetIPAddresses for the per-address lines. FindNetworkAdapters reports through its ref
 * parameters the up, IPv4-capable loopback adapter and the first IPv4 address of the fastest such
 * non-loopback adapter. GetAvailableIPAddresses lists the host's resolved addresses, and
 * GetFreePort asks the operating system for an unused TCP port.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Globalization;
using System.Text;
using System.Net.NetworkInformation;

namespace Ixmebex
{
    public class IPHelpers
    {

        /// <summary>
        /// Appends DNS server, anycast, multicast and unicast lines for one interface, in that
        /// order, to the caller's builder. A null collection is skipped and an empty one adds
        /// nothing. The dotted-label layout and CRLF endings match GetAdapterProperties, so both
        /// write into one report.
        /// </summary>
        public static void GetIPAddresses(IPInterfaceProperties adapterProperties, ref StringBuilder sb)
        {
            IPAddressCollection dnsServers = adapterProperties.DnsAddresses;
            if (dnsServers != null)
            {
                foreach (IPAddress dns in dnsServers)
                {
                    sb.AppendFormat("  DNS Servers ............................. : {0}\r\n", dns.ToString());
                }
            }

            IPAddressInformationCollection anycast = adapterProperties.AnycastAddresses;
            if (anycast != null)
            {
                foreach (IPAddressInformation any in anycast)
                {
                    // Each flag prints as a word or as an empty string, so an address with neither
                    // flag ends in two trailing spaces.
                    sb.AppendFormat("  Anycast Address .......................... : {0} {1} {2}\r\n",
                        any.Address,
                        any.IsTransient ? "Transient" : "",
                        any.IsDnsEligible ? "DNS Eligible" : "");
                }
            }

            MulticastIPAddressInformationCollection multicast = adapterProperties.MulticastAddresses;
            if (multicast != null)
            {
                // The loop variable uses the base IPAddressInformation type, which is all the
                // address and the two flags need.
                foreach (IPAddressInformation mc in multicast)
                {
                    sb.AppendFormat("  Multicast Address ....................... : {0} {1} {2}\r\n",
                        mc.Address,
                        mc.IsTransient ? "Transient" : "",
                        mc.IsDnsEligible ? "DNS Eligible" : "");
                }
            }

            UnicastIPAddressInformationCollection uniCast = adapterProperties.UnicastAddresses;
            if (uniCast != null)
            {
                // Long date-and-time pattern for the three lifetime lines. It is formatted with
                // the current culture, so day and month names follow the user's locale.
                string szFormat = "dddd, MMMM dd, yyyy  hh:mm:ss tt";
                foreach (UnicastIPAddressInformation uni in uniCast)
                {
                    sb.AppendFormat("  Unicast Address ......................... : {0}\r\n", uni.Address);
                    sb.AppendFormat("     Prefix Origin ........................ : {0}\r\n", uni.PrefixOrigin);
                    sb.AppendFormat("     Suffix Origin ........................ : {0}\r\n", uni.SuffixOrigin);
                    sb.AppendFormat("     Duplicate Address Detection .......... : {0}\r\n", uni.DuplicateAddressDetectionState);

                    // Lifetimes are seconds remaining, so each becomes an absolute expiry by
                    // adding it to the current UTC time and converting to local time. For example,
                    // 3600 seconds read at 10:00 UTC shows 11:00 UTC in local time. Each lifetime
                    // reads the clock again, so the three bases can differ slightly.
                    DateTime utcStart = DateTime.UtcNow + TimeSpan.FromSeconds(uni.AddressValidLifetime);
                    utcStart = utcStart.ToLocalTime();
                    sb.AppendFormat("     Valid Life Time ...................... : {0}\r\n", utcStart.ToString(szFormat, CultureInfo.CurrentCulture));

                    utcStart = DateTime.UtcNow + TimeSpan.FromSeconds(uni.AddressPreferredLifetime);
                    utcStart = utcStart.ToLocalTime();
                    sb.AppendFormat("     Preferred life time .................. : {0}\r\n", utcStart.ToString(szFormat, CultureInfo.CurrentCulture));

                    utcStart = DateTime.UtcNow + TimeSpan.FromSeconds(uni.DhcpLeaseLifetime);
                    utcStart = utcStart.ToLocalTime();
                    sb.AppendFormat("     DHCP Leased Life Time ................ : {0}\r\n", utcStart.ToString(szFormat, CultureInfo.CurrentCulture));
                }
            }
        }

        /// <summary>
        /// Returns a multi-line report that starts with the interface count, then gives one block
        /// per interface headed by a dashed rule. Loopback blocks stop after the address lines.
        /// Other blocks add the DNS suffix, the MTU when IPv4 is supported, and DNS, receive-only
        /// and multicast flags.
        /// </summary>
        public static String GetAdapterProperties()
        {
            StringBuilder sb = new StringBuilder();
            NetworkInterface[] adapters = NetworkInterface.GetAllNetworkInterfaces();
            // When GetAllNetworkInterfaces finds nothing, the count is 0 and the report holds only
            // this header and the closing rule.
            sb.AppendFormat("\r\n\nNetwork Interfaces found .................. : {0}\r\n\r\n", adapters.Length);

            foreach (NetworkInterface adapter in adapters)
            {
                IPInterfaceProperties properties = adapter.GetIPProperties();

                sb.AppendFormat("---------------------------------------------\r\n");
                sb.AppendFormat(adapter.Description + "\r\n");

                sb.AppendFormat("  Name .................................... : {0}\r\n", adapter.Name);
                sb.AppendFormat("  Interface type .......................... : {0}\r\n", adapter.NetworkInterfaceType);

                // PhysicalAddress.ToString gives uppercase hex digits with no separators, e.g.
                // 001122AABBCC.
                sb.AppendFormat("  Physical (MAC) Address .................. : {0}\r\n",
                        adapter.GetPhysicalAddress().ToString());

                sb.AppendFormat("  Operational status ...................... : {0}\r\n",
                    adapter.OperationalStatus);

                // Speed is in bits per second, and integer division truncates it. So 100,000,000
                // prints 100, and anything under 1,000,000 prints 0.
                sb.AppendFormat("  Speed (MBits/s).......................... : {0}\r\n", (adapter.Speed/1000000));

                // Builds "IPv4", "IPv6", "IPv4 IPv6" or an empty string. The separating space is
                // added only when IPv4 was already written.
                string szVersions = "";

                if (adapter.Supports(NetworkInterfaceComponent.IPv4))
                {
                    szVersions = "IPv4";
                }
                if (adapter.Supports(NetworkInterfaceComponent.IPv6))
                {
                    if (szVersions.Length > 0)
                    {
                        szVersions += " ";
                    }
                    szVersions += "IPv6";
                }
                sb.AppendFormat("  IP versions supported ................... : {0}\r\n", szVersions);

                // Address lines are written before the loopback check, so loopback interfaces
                // still list their addresses.
                GetIPAddresses(properties, ref sb);

                // Loopback blocks end here with a blank line and skip the DNS, MTU and flag lines.
                if (adapter.NetworkInterfaceType == NetworkInterfaceType.Loopback)
                {
                    sb.AppendFormat("\r\n");
                    continue;
                }


                    sb.AppendFormat("  DNS suffix .............................. : {0}\r\n",
                    properties.DnsSuffix);

                // GetIPv4Properties is called only for interfaces that report IPv4 support,
                // because the IPv4 property set is requested only where it applies.
                if (adapter.Supports(NetworkInterfaceComponent.IPv4))
                {
                    IPv4InterfaceProperties ipv4 = properties.GetIPv4Properties();

                    sb.AppendFormat("  MTU...................................... : {0}\r\n", ipv4.Mtu);
                }

                sb.AppendFormat("  DNS enabled ............................. : {0}\r\n",
                    properties.IsDnsEnabled.ToString());
                sb.AppendFormat("  Dynamically configured DNS .............. : {0}\r\n",
                    properties.IsDynamicDnsEnabled.ToString());
                sb.AppendFormat("  Receive Only ............................ : {0}\r\n",
                    adapter.IsReceiveOnly.ToString());
                sb.AppendFormat("  Multicast ............................... : {0}\r\n",
                    adapter.SupportsMulticast.ToString());
                sb.AppendFormat("\r\n");

            }

            // Closes the last block. When there are no interfaces, this is the only rule in the
            // report.
            sb.AppendFormat("---------------------------------------------\r\n");

            return (sb.ToString());
        }

        /// <summary>
        /// Makes two passes over all interfaces that are up and support IPv4. The first pass stores
        /// in loopBackAdapter the last such interface of loopback type, and it stays null if there
        /// is none. The second pass finds the fastest non-loopback one and copies its first IPv4
        /// unicast address into bestIPAddress. When no non-loopback adapter qualifies,
        /// bestIPAddress keeps the IPv4 loopback default.
        /// </summary>
        public static void FindNetworkAdapters(System.Net.NetworkInformation.NetworkInterface bestAdapter, ref System.Net.NetworkInformation.NetworkInterface loopBackAdapter, ref System.Net.IPAddress bestIPAddress)
        {
            System.Net.NetworkInformation.NetworkInterface[] adapters
                = System.Net.NetworkInformation.NetworkInterface.GetAllNetworkInterfaces();

            long n64_BestBitRate = 0;

            bestIPAddress = System.Net.IPAddress.Loopback;

            bestAdapter = null;

            loopBackAdapter = null;

            foreach (System.Net.NetworkInformation.NetworkInterface adapter in adapters)
            {
                System.Net.NetworkInformation.IPInterfaceProperties properties = adapter.GetIPProperties();

                if (adapter.OperationalStatus == System.Net.NetworkInformation.OperationalStatus.Up)
                {
                    if (adapter.Supports(System.Net.NetworkInformation.NetworkInterfaceComponent.IPv4))
                    {
                        if (adapter.NetworkInterfaceType == System.Net.NetworkInformation.NetworkInterfaceType.Loopback)
                        {
                            loopBackAdapter = adapter;
                        }
                    }
                }
            }

            bestAdapter = loopBackAdapter;

            foreach (System.Net.NetworkInformation.NetworkInterface adapter in adapters)
            {
                System.Net.NetworkInformation.IPInterfaceProperties properties = adapter.GetIPProperties();

                if (adapter.OperationalStatus == System.Net.NetworkInformation.OperationalStatus.Up)
                {
                    if (adapter.Supports(System.Net.NetworkInformation.NetworkInterfaceComponent.IPv4))
                    {
                        if (adapter.NetworkInterfaceType != System.Net.NetworkInformation.NetworkInterfaceType.Loopback)
                        {
                            // The comparison is strict, so on a tie the earlier adapter wins, and
                            // an adapter reporting 0 or less never qualifies because the best rate
                            // starts at 0. For example, speeds of 100,000,000 and then
                            // 1,000,000,000 pick the second. If the winning adapter has no IPv4
                            // unicast address, bestIPAddress keeps the value from an earlier
                            // winner or the loopback default.
                            if (adapter.Speed > n64_BestBitRate)
                            {
                                n64_BestBitRate = adapter.Speed;
                                bestAdapter = adapter;

                                // The first IPv4 unicast address in the collection is kept.
                                foreach (System.Net.NetworkInformation.UnicastIPAddressInformation unicast in properties.UnicastAddresses)
                                {
                                    if (unicast.Address.AddressFamily == AddressFamily.InterNetwork)
                                    {
                                        bestIPAddress = unicast.Address;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Resolves the local host name through DNS and returns the resulting IPv4 and IPv6
        /// addresses in resolver order. The IPv4 loopback address comes first when
        /// bIncludeLocalHost is set. A resolution failure propagates as an exception from
        /// Dns.GetHostEntry.
        /// </summary>
        public static List<System.Net.IPAddress> GetAvailableIPAddresses(bool bIncludeLocalHost)
        {
            System.Net.IPHostEntry oOurHost = System.Net.Dns.GetHostEntry(System.Net.Dns.GetHostName());
            List<System.Net.IPAddress> l_oIPAddresses = new List<System.Net.IPAddress>();
            
            if (bIncludeLocalHost)
            {
                l_oIPAddresses.Add(System.Net.IPAddress.Loopback);
            }
            
            foreach (System.Net.IPAddress o_NextAddress in oOurHost.AddressList)
            {
                // Drops any IPv4 loopback from the resolved list, so it never appears twice and
                // never appears when excluded. IPv6 loopback (::1) is not equal to
                // IPAddress.Loopback, so it passes through.
                if (!o_NextAddress.Equals(System.Net.IPAddress.Loopback))
                {
                    l_oIPAddresses.Add(o_NextAddress);
                }
            }

            return l_oIPAddresses;
        }

        /// <summary>
        /// Binding to port 0 makes the operating system assign an unused port, which is read back
        /// from LocalEndPoint before the socket closes. The socket is IPv4 only, so an IPv6 address
        /// makes Bind throw. That failure, like any other, is swallowed and the method returns 0.
        /// </summary>
        public static int GetFreePort(System.Net.IPAddress ipAddress)
        {
            int n32_PortNumber = 0;
            try
            {
                System.Net.Sockets.Socket socket = new System.Net.Sockets.Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                System.Net.IPEndPoint oEndPointAny = new System.Net.IPEndPoint(ipAddress, 0);
                socket.Bind(oEndPointAny);
                n32_PortNumber = ((System.Net.IPEndPoint)(socket.LocalEndPoint)).Port;
                socket.Close();
            }
            catch (Exception)
            {
            }
            return(n32_PortNumber);
        }

    }
}
