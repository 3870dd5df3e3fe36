/*
 * Declares the platform-invoke bindings for sdog.dll, which use the cdecl convention and return
 * int status codes. LIV_open fills a handle from a vendor id and an index, most other calls take
 * that handle, and LIV_close ends its use, while LIV_get_software_info and LIV_hmac_software take
 * none. Arrays carry no MarshalAs, which platform invoke treats as C-style arrays, and most calls
 * pass no length, so each array has to be sized for what the native side reads or writes.
 */
using System;
using System.Runtime.InteropServices;

namespace Native.Liv
{
    internal class LivNativeMethods
    {
        /// <summary>
        /// handle is by reference, so the opened handle is written into the caller's IntPtr.
        /// </summary>
        [DllImport("sdog.dll", EntryPoint = "LIV_open", CallingConvention = CallingConvention.Cdecl)]
        internal static extern int LIV_open(int vendorId, int index, ref IntPtr handle);

        [DllImport("sdog.dll", EntryPoint = "LIV_close", CallingConvention = CallingConvention.Cdecl)]
        internal static extern int LIV_close(IntPtr handle);

        [DllImport("sdog.dll", EntryPoint = "LIV_passwd", CallingConvention = CallingConvention.Cdecl)]
        internal static extern int LIV_passwd(IntPtr handle, int type, byte[] password);

        /// <summary>
        /// Only the block number and the array pointer are passed, so the buffer's size must suit
        /// one block as the native side defines it.
        /// </summary>
        [DllImport("sdog.dll", EntryPoint = "LIV_read", CallingConvention = CallingConvention.Cdecl)]
        internal static extern int LIV_read(IntPtr handle, int block, byte[] buffer);

        [DllImport("sdog.dll", EntryPoint = "LIV_write", CallingConvention = CallingConvention.Cdecl)]
        internal static extern int LIV_write(IntPtr handle, int block, byte[] buffer);

        [DllImport("sdog.dll", EntryPoint = "LIV_encrypt", CallingConvention = CallingConvention.Cdecl)]
        internal static extern int LIV_encrypt(IntPtr handle, byte[] plainText, byte[] cipherText);

        [DllImport("sdog.dll", EntryPoint = "LIV_decrypt", CallingConvention = CallingConvention.Cdecl)]
        internal static extern int LIV_decrypt(IntPtr handle, byte[] cipherText, byte[] plainText);

        /// <summary>
        /// Unlike LIV_change_passwd, this takes no old password but does take a retries count.
        /// </summary>
        [DllImport("sdog.dll", EntryPoint = "LIV_set_passwd", CallingConvention = CallingConvention.Cdecl)]
        internal static extern int LIV_set_passwd(IntPtr handle, int type, byte[] newPassword, int retries);

        [DllImport("sdog.dll", EntryPoint = "LIV_change_passwd", CallingConvention = CallingConvention.Cdecl)]
        internal static extern int LIV_change_passwd(IntPtr handle, int type, byte[] oldPassword, byte[] newPassword);

        /// <summary>
        /// The struct type is nested in DeviceInfoTypes and is filled in place through the
        /// reference.
        /// </summary>
        [DllImport("sdog.dll", EntryPoint = "LIV_get_hardware_info", CallingConvention = CallingConvention.Cdecl)]
        internal static extern int LIV_get_hardware_info(IntPtr handle, ref DeviceInfoTypes.HardwareInfo info);

        [DllImport("sdog.dll", EntryPoint = "LIV_get_software_info", CallingConvention = CallingConvention.Cdecl)]
        internal static extern int LIV_get_software_info(ref SoftwareInfoTypes.SoftwareInfo info);

        /// <summary>
        /// The text length is passed explicitly, but digest has no length, so it must be large
        /// enough for the native output.
        /// </summary>
        [DllImport("sdog.dll", EntryPoint = "LIV_hmac", CallingConvention = CallingConvention.Cdecl)]
        internal static extern int LIV_hmac(IntPtr handle, byte[] text, int length, byte[] digest);

        /// <summary>
        /// Works without a handle, so the key bytes are supplied by the caller instead of coming
        /// from the device.
        /// </summary>
        [DllImport("sdog.dll", EntryPoint = "LIV_hmac_software", CallingConvention = CallingConvention.Cdecl)]
        internal static extern int LIV_hmac_software(byte[] text, int length, byte[] key, byte[] digest);

        [DllImport("sdog.dll", EntryPoint = "LIV_update", CallingConvention = CallingConvention.Cdecl)]
        internal static extern int LIV_update(IntPtr handle, byte[] buffer);

        [DllImport("sdog.dll", EntryPoint = "LIV_set_key", CallingConvention = CallingConvention.Cdecl)]
        internal static extern int LIV_set_key(IntPtr handle, int type, byte[] key);
    }
}
