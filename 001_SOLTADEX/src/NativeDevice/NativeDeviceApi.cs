/*
 * Declares the native entry points of the sdog.so library, called with the cdecl convention. Each
 * function returns an int status; the shown caller casts it to ResultCode and treats zero as
 * success. Open produces the handle that the other device calls take, and Close releases it.
 */
using System;
using System.Runtime.InteropServices;

namespace NativeDevice
{
    internal class NativeDeviceApi
    {

        /// <summary>
        /// The native side writes handle; the caller in DeviceAuthenticator starts it at zero and
        /// closes it in a finally block.
        /// </summary>
        [DllImport("sdog.so", CallingConvention = CallingConvention.Cdecl, EntryPoint = "LIV_open")]       internal static extern int Open(int type, int index, ref nint handle);

        
        
        [DllImport("sdog.so", CallingConvention = CallingConvention.Cdecl, EntryPoint = "LIV_close")]       internal static extern int Close(nint handle);

        
        
        /// <summary>
        /// The password array is marshaled as a pointer with no length argument, so only the
        /// array's own bytes delimit it.
        /// </summary>
        [DllImport("sdog.so", CallingConvention = CallingConvention.Cdecl, EntryPoint = "LIV_passwd")]       internal static extern int SendPassword(nint handle, int type, byte[] password);

        
        
        /// <summary>
        /// The buffer goes as a pointer without its length; the shown caller allocates 512 bytes
        /// for block 0.
        /// </summary>
        [DllImport("sdog.so", CallingConvention = CallingConvention.Cdecl, EntryPoint = "LIV_read")]       internal static extern int Read(nint handle, int block, byte[] buffer);

        
        
        [DllImport("sdog.so", CallingConvention = CallingConvention.Cdecl, EntryPoint = "LIV_write")]       internal static extern int Write(nint handle, int block, byte[] buffer);

        
        
        [DllImport("sdog.so", CallingConvention = CallingConvention.Cdecl, EntryPoint = "LIV_encrypt")]       internal static extern int Encrypt(nint handle, byte[] input, byte[] output);

        
        
        [DllImport("sdog.so", CallingConvention = CallingConvention.Cdecl, EntryPoint = "LIV_decrypt")]       internal static extern int Decrypt(nint handle, byte[] input, byte[] output);

        
        
        [DllImport("sdog.so", CallingConvention = CallingConvention.Cdecl, EntryPoint = "LIV_set_passwd")]       internal static extern int SetPassword(nint handle, int type, byte[] password, int retries);

        
        
        [DllImport("sdog.so", CallingConvention = CallingConvention.Cdecl, EntryPoint = "LIV_change_passwd")]       internal static extern int ChangePassword(nint handle, int type, byte[] oldPassword, byte[] newPassword);

        
        
        /// <summary>
        /// The struct is filled in place, so its managed layout has to match the native one for the
        /// fields to come back correct.
        /// </summary>
        [DllImport("sdog.so", CallingConvention = CallingConvention.Cdecl, EntryPoint = "LIV_get_hardware_info")]       internal static extern int GetHardwareInfo(nint handle, ref KKhIHn5Wob0egkMeId3.HardwareInfo info);

        
        
        /// <summary>
        /// Takes no handle, so it can run before Open, as CheckDevice does.
        /// </summary>
        [DllImport("sdog.so", CallingConvention = CallingConvention.Cdecl, EntryPoint = "LIV_get_software_info")]       internal static extern int GetSoftwareInfo(ref HAoTRw5riowp2VCCUQJ.SoftwareInfo info);

        
        
        /// <summary>
        /// Unlike most calls here, the data length is passed explicitly; the caller allocates the
        /// digest array.
        /// </summary>
        [DllImport("sdog.so", CallingConvention = CallingConvention.Cdecl, EntryPoint = "LIV_hmac")]       internal static extern int Hmac(nint handle, byte[] data, int length, byte[] digest);

        
        
        /// <summary>
        /// Same shape as Hmac but with no device handle, taking the key from the caller instead.
        /// </summary>
        [DllImport("sdog.so", CallingConvention = CallingConvention.Cdecl, EntryPoint = "LIV_hmac_software")]       internal static extern int HmacSoftware(byte[] data, int length, byte[] key, byte[] digest);

        
        
        [DllImport("sdog.so", CallingConvention = CallingConvention.Cdecl, EntryPoint = "LIV_update")]       internal static extern int Update(nint handle, byte[] package);

        
        
        [DllImport("sdog.so", CallingConvention = CallingConvention.Cdecl, EntryPoint = "LIV_set_key")]       internal static extern int SetKey(nint handle, int type, byte[] package);

    }
}
