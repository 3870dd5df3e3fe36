using System;
using System.Net.NetworkInformation;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using ESBasic.Security;
using Processes;


namespace Identity
{
    /// <summary>
    /// 用于路由器MAC和特征码的签名
    /// </summary>
    internal class MachineIdentity
    {
        /// <summary>
        /// Compares a given code with this machine's code. Any exception gives false, with its
        /// message in error.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool VerifyMachineCode(string mac, out string error)
        {
            error = null;
            try
            {
                string routerMac = GetMachineCode();
                return routerMac == mac;
            }
            catch (Exception ex)
            {
                error = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// 获取本机特征码
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string GetMachineCode()
        {
            List<string> keys = GetMacAddresses();
            string routerMac = GetDefaultGateway();
            // The code is null only when there are no adapter addresses and no gateway.
            if (keys.Count != 0 || !string.IsNullOrEmpty(routerMac))
            {
                string value = routerMac;
                if (routerMac == null)
                    value = "";
                string key = value;
                // The key is gateway + "-" + the lowest sorted MAC. With no adapters it is the
                // gateway alone.
                if (keys.Count > 0)
                    key = value + "-" + keys[0];
                return SecurityHelper.MD5String(key);
            }
            return null;
        }

        /// <summary>
        /// 获取所有网卡的物理地址
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static List<string> GetMacAddresses()
        {
            List<string> mac_list = new List<string>();
            NetworkInterface[] adaptersStack = NetworkInterface.GetAllNetworkInterfaces();//获取所有实体和虚拟网卡信息
            if (adaptersStack == null || adaptersStack.Length < 1)
            {
                return mac_list;
            }
            foreach (NetworkInterface adapter in adaptersStack)
            {
                // An adapter with no physical address yields "". Deduplication keeps that value at
                // most once.
                string macAddress = "";
                PhysicalAddress address = adapter.GetPhysicalAddress();
                byte[] addressByte = address.GetAddressBytes();
                for (int i = 0; i < addressByte.Length; i++)
                {
                    // Each byte is written as two uppercase hex digits joined by "-", for example
                    // 00-1A-2B-3C-4D-5E.
                    macAddress = macAddress + addressByte[i].ToString("X2");
                    if (i != addressByte.Length - 1)
                    {
                        macAddress += "-";
                    }
                }
                if (!mac_list.Contains(macAddress))
                {
                    mac_list.Add(macAddress);
                }
            }
            // Sorting makes keys[0] independent of the order in which adapters are listed, so the
            // machine code stays stable.
            mac_list.Sort();
            return mac_list;
        }

        /// <summary>
        /// 获得默认网关地址
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string GetDefaultGateway()
        {
            string result = string.Empty;
            // On other platforms the gateway is always an empty string.
            if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
            {
                ProcessRunner runner = new ProcessRunner();
                runner.SetFileName("/bin/bash");
                runner.SetArguments("-c \"route | grep default\"");
                runner.SetWorkingDirectory("");
                result = runner.Run();
                string[] result_str = result.Split(new char[] { '\n' });
                result = string.Empty;
                string[] ret_array = result_str;
                //匹配默认网关

                int i = 0;
                while (i < ret_array.Length)
                {
                    string str = ret_array[i];
                    if (str.Contains( "Default Gateway"))
                    {
                        // Only the text after the first ':' of the first matching line is kept,
                        // and it is trimmed.
                        string[] ret_item = str.Split(new char[] { ':' });
                        result += ret_item[1].Trim();
                        break;
                    }
                    i++;
                }
            }
            return result;
        }

        /// <summary>
        /// Writes a marker instead of a code when neither source is available. Any exception is
        /// swallowed, so the file may not be written at all.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SaveMachineCode(string file)
        {
            try
            {
                List<string> keys = GetMacAddresses();
                string routerMac = GetDefaultGateway();
                if (keys.Count == 0 && string.IsNullOrEmpty(routerMac))
                {
                    ESBasic.Helpers.FileHelper.GenerateFile(file,"@MAC_AUTH_FAIL@");
                    return;
                }
                string value = GetMachineCode();
                // The markers record which sources were present and are appended after the hash.
                if (keys.Count > 0)
                {
                    value += "@Is_Router@";
                }
                if (!string.IsNullOrEmpty(routerMac))
                {
                    value = value+ "ER3>Ds:";
                }
                ESBasic.Helpers.FileHelper.GenerateFile(file, value);
            }
            catch (Exception)
            {
            }
        }
    }
}
