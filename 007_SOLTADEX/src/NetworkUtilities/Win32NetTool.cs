/*
 * Local network helpers: listing this host's addresses by resolving its own host name, optionally
 * filtered by address family, then taking the first IPv4 one; reading an exact byte count from a
 * stream; finding the smallest IPv4 MTU among non-tunnel adapters; and testing an address string
 * for a private or loopback prefix. GetFirstLocalIPv4 builds on the family filter, and each
 * address method resolves the host name again on every call.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.IO;
using System.Text.RegularExpressions;
using System.Net.NetworkInformation;
using System.Linq;

namespace NetworkUtilities
{
    internal static class Win32NetTool
    {
        /// <summary>
        /// 返回IP地址列表
        /// </summary>
        /// <returns></returns>
        public static List<string> GetLocalAddresses()
        {
            // The result is whatever the resolver reports for the machine's own name, in its
            // order, and can mix IPv4 and IPv6 entries.
            IPAddress[] addrs = Dns.GetHostAddresses(Dns.GetHostName());
            List<string> ipList = new List<string>();
            foreach (IPAddress ip in addrs)
            {
                ipList.Add(ip.ToString());
            }
            return ipList;
        }
        /// <summary>
        /// 返回IP地址列表
        /// </summary>
        /// <returns></returns>
        public static List<string> GetLocalAddressesByFamily(AddressFamily family)
        {
            IPAddress[] addrs = Dns.GetHostAddresses(Dns.GetHostName());
            List<string> ipList = new List<string>();
            foreach (IPAddress ip in addrs)
            {
                if (ip.AddressFamily == family)//IP版本一致
                {
                    ipList.Add(ip.ToString());
                }
            }
            return ipList;
        }
        /// <summary>
        /// 取得本机的IP地址（如果有多个地址，则返回第一个IPv4地址）。如果没有IPv4地址返回null。
        /// </summary>
        /// <returns></returns>
        public static string? GetFirstLocalIPv4()
        {
            // InterNetwork selects IPv4 addresses.
            AddressFamily family = AddressFamily.InterNetwork;
            List<string> addrs = GetLocalAddressesByFamily(family);
            if (addrs.Count == 0)
            {
                return null;
            }
            // Which address counts as first depends only on the order the resolver returned.
            return addrs[0];
        }

        /// <summary>
        /// 读取指定长度字节
        /// </summary>
        /// <returns></returns>
        public static byte[] ReadExactly(Stream stream, int length)
        {
            // Either the whole array is filled or ReadFully's IOException propagates, so a partly
            // filled array is never returned.
            byte[] data = new byte[length];
            Win32NetTool.ReadFully(stream, data, 0, length);
            return data;
        }
        /// <summary>
        /// 读取指定长度字节
        /// </summary>
        /// <returns></returns>
        public static void ReadFully(Stream stream, byte[] buffer, int offsetInBuffer, int desireLength)
        {
            int readLen = 0;
            int totalLen = 0;
            int offset = offsetInBuffer;
            while (totalLen < desireLength)
            {
                // Each read asks only for the bytes still missing, so nothing is written past
                // offsetInBuffer + desireLength; for example, with desireLength 10 and a first
                // read of 4, the next call asks for 6 bytes at offset + 4.
                readLen = stream.Read(buffer, offset, desireLength - totalLen);
                // Stream.Read returns 0 only at end of stream, so without this check the loop
                // would never finish.
                if (readLen == 0)
                {
                    throw new IOException("No more data");
                }
                offset += readLen;//为下次读取
                totalLen += readLen;
            }
        }

        /// <summary>
        /// 获取网卡最小的MTU
        /// </summary>
        /// <returns></returns>
        public static ushort GetMinimumMtu()
        {
            try
            {
                // Starts at the largest ushort value, so if no adapter yields IPv4 settings the
                // method returns 65535.
                int result = 65535;
                var adapters = NetworkInterface.GetAllNetworkInterfaces();
                foreach (var adapter in adapters)
                {
                    if (adapter.NetworkInterfaceType == NetworkInterfaceType.Tunnel)//如果是VPN，则继续
                    {
                        continue;
                    }
                    IPInterfaceProperties properties = null;
                    // An adapter whose IP properties throw, or that has no IPv4 settings, is
                    // skipped and leaves the minimum unchanged.
                    try
                    {
                        properties = adapter.GetIPProperties();
                        var ipv4 = properties.GetIPv4Properties();
                        if (ipv4 != null)
                        {
                            result = Math.Min(result, ipv4.Mtu);
                        }
                    }
                    catch { }
                }
                return (ushort)result;
            }
            catch (Exception ex)
            {
                // This value is returned only when enumerating the adapters itself throws.
                return 576;
            }
        }
        /// <summary>
        /// 是否是正确的内网IP地址
        /// </summary>
        /// <returns></returns>
        public static bool MatchesPattern(string strIp)
        {
            string regex = @"^(((10|127)\.)|(192\.168)|(172\.((1[6-9])|(2[0-9])|(3[01]))))";
            // The pattern is tested against the start of the string, with every alternative
            // anchored there.
            return Regex.IsMatch(strIp, regex);
        }
    }

}
