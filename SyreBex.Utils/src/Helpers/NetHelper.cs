/*
 * Collects local network facts (adapter IPv4 and MAC addresses, the host's address lists, port
 * usage) and offers string checks for IPv4, IPv6 and ports, a subnet comparison, query-string
 * parsing and URL joining. The two adapter lookups pick physical PCI cards by reading each
 * interface's PnpInstanceID from the Windows registry. Host address lists come from a DNS lookup
 * of the machine name and are cached in a static field on first success, so later calls reuse that
 * array. RemoteConnection starts the Remote Desktop client and logs start failures through
 * LogHelper.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Diagnostics;
using System.Management;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Text.RegularExpressions;

namespace SyreBex.Utils.Helpers
{
    public sealed class NetHelper
    {
        /// <summary>
        /// Assigned only by GetIpAddressArray, and only while it is still null. After that, every
        /// address-list method reads the same array.
        /// </summary>
        private static IPAddress[] localIpArray;
        /// <summary>
        /// 获取透过本地电脑网卡所取得的IPV4位址资讯
        /// </summary>
        /// <returns>IPAddress object</returns>
        public static string GetLocalIPv4()
        {
            // Stays empty when no PCI adapter has an IPv4 address.
            string ret = string.Empty;
            foreach (NetworkInterface netCard in NetworkInterface.GetAllNetworkInterfaces())
            {
                // The registry key for each adapter is found from its interface Id. Adapters
                // without this key are skipped.
                string tmpString = @"SYSTEM\CurrentControlSet\Control\Network\{4D36E972-E325-11CE-BFC1-08002BE10318}\" + netCard.Id + @"\Connection";
                RegistryKey tmpRegistryKey = Registry.LocalMachine.OpenSubKey(tmpString, false);
                if (tmpRegistryKey != null)
                {
                    string tmpPnpInstanceID = tmpRegistryKey.GetValue("PnpInstanceID", "").ToString();
                    // Only adapters whose PnpInstanceID starts with "PCI" count. The length must
                    // exceed 3, so a bare "PCI" is rejected.
                    if (tmpPnpInstanceID.Length > 3 && tmpPnpInstanceID.Substring(0, 3) == "PCI")
                    {
                        bool isFind = false;
                        IPInterfaceProperties tmpIpProperties = netCard.GetIPProperties();
                        foreach (UnicastIPAddressInformation tmpIpCollection in tmpIpProperties.UnicastAddresses)
                        {
                            if (tmpIpCollection.Address.AddressFamily == AddressFamily.InterNetwork)
                            {
                                ret = tmpIpCollection.Address.ToString();
                                isFind = true;
                                break;
                            }
                        }
                        // The first PCI adapter, in enumeration order, that has an IPv4 address
                        // ends the search.
                        if (isFind) break;
                    }
                }
            }
            return ret;
        }
        public static string GetLocalNetCardMacAddress()
        {
            IPHostEntry IpEntry = Dns.GetHostEntry(Dns.GetHostName());
            // This is the first IPv4 address DNS returns for the host name, or null if there is
            // none. It drives the fallback for non-PCI adapters.
            IPAddress localIpAddress = Array.Find(IpEntry.AddressList, l => l.AddressFamily == AddressFamily.InterNetwork);
            string MacAddressString = string.Empty;
            foreach (NetworkInterface netCard in NetworkInterface.GetAllNetworkInterfaces())
            {
                string tmpString = @"SYSTEM\CurrentControlSet\Control\Network\{4D36E972-E325-11CE-BFC1-08002BE10318}\" + netCard.Id + @"\Connection";
                RegistryKey tmpRegistryKey = Registry.LocalMachine.OpenSubKey(tmpString, false);
                if (tmpRegistryKey != null)
                {
                    string tmpPnpInstanceID = tmpRegistryKey.GetValue("PnpInstanceID", "").ToString();
                    int tmpMediaSubType = Convert.ToInt32(tmpRegistryKey.GetValue("MediaSubType", 0));

                    if (tmpPnpInstanceID.Length > 3 && tmpPnpInstanceID.Substring(0, 3) == "PCI")
                    {
                        // Clearing here means a PCI adapter's MAC replaces any MAC picked up
                        // earlier through the fallback branch.
                        MacAddressString = string.Empty;
                        foreach (byte b in netCard.GetPhysicalAddress().GetAddressBytes())
                        {
                            if (string.IsNullOrEmpty(MacAddressString))
                            {
                                // "{0:X}" does not pad, so byte 0x0A becomes "A" and 00-1A-2B
                                // becomes "0-1A-2B".
                                MacAddressString = string.Format("{0:X}", b);
                            }
                            else
                            {
                                MacAddressString += "-" + string.Format("{0:X}", b);
                            }
                        }
                        // The first PCI adapter ends the whole search, even if it reports no
                        // physical address bytes.
                        break;
                    }
                    else if (localIpAddress != null)
                    {
                        // This fallback for non-PCI adapters takes the MAC of whichever adapter
                        // holds the DNS-resolved IPv4 address.
                        IPInterfaceProperties tmpIpProperties = netCard.GetIPProperties();
                        foreach (UnicastIPAddressInformation tmpIpCollection in tmpIpProperties.UnicastAddresses)
                        {
                            if (localIpAddress.Equals(tmpIpCollection.Address))
                            {
                                foreach (byte b in netCard.GetPhysicalAddress().GetAddressBytes())
                                {
                                    if (string.IsNullOrEmpty(MacAddressString))
                                    {
                                        MacAddressString = string.Format("{0:X}", b);
                                    }
                                    else
                                    {
                                        MacAddressString += "-" + string.Format("{0:X}", b);
                                    }
                                }
                                // This leaves only the address loop. Later adapters are still
                                // examined, and a later PCI adapter would replace the result.
                                break;
                            }
                        }
                    }

                }
            }
            return MacAddressString;
        }
        public static List<string> GetLocalNetCardMacAddressList()
        {
            List<string> list = new List<string>();
            // Asks WMI for every adapter configuration instead of reading the registry.
            ManagementClass mc = new ManagementClass("Win32_NetworkAdapterConfiguration");
            ManagementObjectCollection moc = mc.GetInstances();
            foreach (ManagementObject mo in moc)
            {
                // Only adapters with IP enabled are listed.
                if ((bool)mo["IPEnabled"] == true)
                {
                    // WMI reports colon-separated MACs, and these are rewritten with dashes.
                    string mac = (mo["MacAddress"].ToString()).Replace(":", "-");
                    list.Add(mac);
                }
            }
            return list;
        }
        /// <summary>
        /// 检测是否符合IP地址格式的字符串
        /// </summary>
        /// <param name="text">要检测的字符串</param>
        /// <returns>符合IP地址，返回TRUE</returns>
        public static bool IsIpAddress(string text)
        {
            IPAddress ip = null;
            // TryParse accepts IPv6 text as well as IPv4, so this does not check the family.
            return IPAddress.TryParse(text, out ip);
        }

        /// <summary>
        /// 检验端口的有效性
        /// </summary>
        /// <param name="port">端口号</param>
        /// <returns>如果是有效的端口返回TRUE</returns>
        public static bool IsPort(int port)
        {
            // Accepts 21 through 65534. For example, 20 gives false and 21 gives true.
            return port > 20 && port < 65535;
        }

        private static IPAddress[] GetIpAddressArray()
        {
            // If DNS yields no host entry, the cache stays null and the lookup is retried on the
            // next call.
            if (localIpArray == null)
            {
                IPHostEntry host = Dns.GetHostEntry(Dns.GetHostName());
                if (host != null)
                    localIpArray = host.AddressList;
            }
            return localIpArray;
        }

        /// <summary>
        /// 取当前机器的IP地址
        /// </summary>
        /// <returns>返回IP地址列表</returns>
        public static List<string> GetIpAddressList()
        {
            List<string> list = new List<string>();
            IPAddress[] ipArray = GetIpAddressArray();
            // With no cached addresses, the result is an empty list.
            if (ipArray != null && ipArray.Length > 0)
            {
                foreach (var ip in ipArray)
                {
                    list.Add(ip.ToString());
                }
            }
            return list;
        }

        /// <summary>
        /// 取当前机器的IPv4地址
        /// </summary>
        /// <returns>返回IPv4地址集合</returns>
        public static List<string> GetIpv4AddressList()
        {
            List<string> list = new List<string>();
            IPAddress[] ipArray = GetIpAddressArray();
            if (ipArray != null && ipArray.Length > 0)
            {
                foreach (var ip in ipArray)
                {
                    // Keeps only IPv4 entries from the cached host addresses.
                    if (ip.AddressFamily == AddressFamily.InterNetwork)
                    {
                        list.Add(ip.ToString());
                    }
                }
            }
            return list;
        }
        /// <summary>
        /// 取当前机器的IPv6地址
        /// </summary>
        /// <returns>返回IPv6地址集合</returns>
        public static List<string> GetIpv6AddressList()
        {
            List<string> list = new List<string>();
            IPAddress[] ipArray = GetIpAddressArray();
            if (ipArray != null && ipArray.Length > 0)
            {
                foreach (var ip in ipArray)
                {
                    // Keeps only IPv6 entries from the cached host addresses.
                    if (ip.AddressFamily == AddressFamily.InterNetworkV6)
                    {
                        list.Add(ip.ToString());
                    }
                }
            }
            return list;
        }


        /// <summary>
        /// 远程连接(windows远程桌面)
        /// </summary>
        /// <param name="ipAddress"></param>
        public static void RemoteConnection(string ipAddress)
        {
            string conn = "mstsc.exe";
            // /v names the target host and /f opens the session full screen.
            string args = "/v:" + ipAddress + " /f";
            try
            {
                Process p = new Process();
                p.StartInfo.FileName = conn;
                p.StartInfo.Arguments = args;
                p.Start();
            }
            catch (Exception ex)
            {
                // Start failures are logged and not rethrown, so the caller gets no sign of them.
                LogHelper.WriteErrorLog(ex);
            }
        }



        #region IP

        public static bool InSameSubNet(string maskAddress, string address1, string address2)
        {
            // Parse throws FormatException on malformed text in any of the three arguments.
            byte[] mask = IPAddress.Parse(maskAddress).GetAddressBytes();
            byte[] bytes1 = IPAddress.Parse(address1).GetAddressBytes();
            byte[] bytes2 = IPAddress.Parse(address2).GetAddressBytes();
            // Mixing IPv4 and IPv6 inputs, or using a mask of the other family, returns false.
            if (bytes1.Length != bytes2.Length || mask.Length != bytes1.Length)
                return false;
            for (int i = 0; i < mask.Length; i++)
            {
                if ((bytes1[i] & mask[i]) != (bytes2[i] & mask[i]))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// 是否是IP
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public static bool IsIPv4(string input)
        {
            // A null input throws here. "1.2.3" splits into three parts and is rejected.
            string[] str = input.Split('.');
            if (str.Length != 4)
                return false;
            // The regex allows only digits, so "+1" or " 1" are refused even though uint.TryParse
            // would take them. Leading zeros such as "010" pass.
            Regex reg = new Regex(@"^\d+$");//可以大于int类型的
            for (int i = 0; i < str.Length; i++)
            {
                if (!reg.IsMatch(str[i]))
                    return false;
                uint part;
                if (!uint.TryParse(str[i], out part) || part > 255)
                    return false;
            }
            return true;
        }

        public static bool IsIPV6(string input)
        {
            //判断input不可以超过7个冒号
            if (input.Split(':').Length > 8)
                return false;
            // Occurrences are counted without overlap, so ":::" counts as one "::" and is then
            // rejected by the regex.
            int isMatchC = GetStringCount(input, "::");
            if (isMatchC > 1)
                return false;//不允许出现两个::
            if (isMatchC == 0)
            {
                // Without "::", exactly eight groups are needed; hex digits match in either case.
                Regex reg2 = new Regex(@"^([\da-f]{1,4}:){7}[\da-f]{1,4}$", RegexOptions.IgnoreCase);
                return reg2.IsMatch(input);
            }
            else
            {
                // With "::", groups may appear on either side, and either side may be empty.
                Regex reg1 = new Regex(@"^(([\da-f]{1,4}:){0,6}[\da-f]{1,4})?::(([\da-f]{1,4}:){0,6}[\da-f]{1,4})?$", RegexOptions.IgnoreCase);
                // "::1", "fe80::1" and "::" all match. A ":" left over next to "::" does not.
                return reg1.IsMatch(input);
            }
        }

        private static int GetStringCount(string input, string compare)
        {
            // Counts by searching again in the rest of the string after each match, so "a::b::c"
            // gives 2.
            int index = input.IndexOf(compare);
            if (index != -1)
            {
                return 1 + GetStringCount(input.Substring(index + compare.Length), compare);
            }
            else
            {
                return 0;
            }
        }
        public static bool IsPortInUse(int port)
        {
            bool inUse = false;

            // Established TCP connections are checked first, then TCP and UDP listeners. A match
            // on the local port in any of them gives true. The result reflects only the moment of
            // the call.
            IPGlobalProperties ipGlobalProperties = IPGlobalProperties.GetIPGlobalProperties();
            TcpConnectionInformation[] tcpConnInfoArray = ipGlobalProperties.GetActiveTcpConnections();
            foreach (TcpConnectionInformation tcpi in tcpConnInfoArray)
            {
                if (tcpi.LocalEndPoint.Port == port)
                {
                    inUse = true;
                    break;
                }
            }
            if (!inUse)
            {
                List<IPEndPoint> endPoints = new List<IPEndPoint>();
                IPEndPoint[] ipEndPoints = ipGlobalProperties.GetActiveTcpListeners();
                if (ipEndPoints != null && ipEndPoints.Length > 0)
                {
                    endPoints.AddRange(ipEndPoints);
                }
                ipEndPoints = ipGlobalProperties.GetActiveUdpListeners();
                if (ipEndPoints != null && ipEndPoints.Length > 0)
                {
                    endPoints.AddRange(ipEndPoints);
                }
                foreach (IPEndPoint endPoint in endPoints)
                {
                    if (endPoint.Port == port)
                    {
                        inUse = true;
                        break;
                    }
                }
            }
            return inUse;
        }

        #endregion



        #region URL

        public static NameValueCollection GetQueryString(string queryString)
        {
            // Every '?' is removed, not only a leading one.
            queryString = queryString.Replace("?", "");
            // Keys compare without regard to case.
            var result = new NameValueCollection(StringComparer.OrdinalIgnoreCase);
            if (!string.IsNullOrEmpty(queryString))
            {
                int count = queryString.Length;
                // Each outer pass reads one segment up to '&'. The loop's own increment then steps
                // past that '&'.
                for (int i = 0; i < count; i++)
                {
                    int startIndex = i;
                    int index = -1;
                    while (i < count)
                    {
                        char item = queryString[i];
                        if (item == '=')
                        {
                            // Only the first '=' splits a segment, so "a=b=c" gives key "a" and
                            // value "b=c".
                            if (index < 0)
                            {
                                index = i;
                            }
                        }
                        else if (item == '&')
                        {
                            break;
                        }
                        i++;
                    }
                    string key = null;
                    string value = null;
                    if (index >= 0)
                    {
                        key = queryString.Substring(startIndex, index - startIndex);
                        value = queryString.Substring(index + 1, (i - index) - 1);
                    }
                    else
                    {
                        key = queryString.Substring(startIndex, i - startIndex);
                    }
                    // A segment without '=' gets a null value. A repeated key overwrites the
                    // earlier value instead of adding to it.
                    result[key] = value;
                    // A trailing '&' after a key with no '=' gives an empty string, so "a&" yields
                    // a="" while "a&b" yields a=null.
                    if ((i == (count - 1)) && (queryString[i] == '&') && (index < 0))
                    {
                        result[key] = string.Empty;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// 拼接URL使其完整。
        /// </summary>
        /// <param name="urlPre"></param>
        /// <param name="urlNext"></param>
        /// <returns></returns>
        public static string CombineUrl(string urlPre, string urlNext)
        {
            if (urlPre.EndsWith("/") && urlNext.StartsWith("/"))
            {
                urlPre = urlPre.Remove(urlPre.Length - 1, 1);
            }
            else if (!urlPre.EndsWith("/") && !urlNext.StartsWith("/"))
            {
                urlPre += "/";
            }
            return string.Format("{0}{1}", urlPre, urlNext);
        }

        #endregion
    }
}
