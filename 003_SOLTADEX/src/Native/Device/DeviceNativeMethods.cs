/*
 * Declares the platform-invoke bindings that let managed code drive a device through the exports
 * of sdog2.dll, all using the stdcall convention. Every method except mw_get_error_desc returns a
 * uint status code. A caller enumerates devices with mw_enum, passes one returned
 * MW_DEVICE_INFO_CTX to mw_open to obtain a handle, and passes that IntPtr to each call that takes
 * one until giving it to mw_close. Data crosses the boundary as byte arrays, ANSI strings and
 * structs from SOLTADEX.Communication.Basic passed by reference, and output buffers are allocated
 * by the caller.
 */
using System;
using System.Runtime.InteropServices;
using SOLTADEX.Communication.Basic;

namespace Native.Device
{
    /// <summary>
    /// Holds static extern declarations only, and being internal keeps these raw bindings inside
    /// this assembly.
    /// </summary>
    internal class DeviceNativeMethods
    {
        /// <summary>
        /// deviceInfoList is marked both In and Out, so entries written natively are copied back
        /// into the managed array. capacity travels separately because the marshalled pointer
        /// carries no length, and count is by reference, so its value after the call comes from the
        /// native side.
        /// </summary>
        [DllImport("sdog2.dll", EntryPoint = "mw_enum", CallingConvention = CallingConvention.StdCall)]
        public static extern uint mw_enum(
            [In] [Out] [MarshalAs(UnmanagedType.LPArray)] MW_DEVICE_INFO_CTX[] deviceInfoList, uint capacity, ref uint count);

        /// <summary>
        /// handle is passed by reference, so the value the native call stores appears in the
        /// caller's IntPtr, and that IntPtr is the handle every later call expects.
        /// </summary>
        [DllImport("sdog2.dll", EntryPoint = "mw_open", CallingConvention = CallingConvention.StdCall)]
        public static extern uint mw_open(ref MW_DEVICE_INFO_CTX deviceInfo, uint shareMode, ref IntPtr handle);

        /// <summary>
        /// The IntPtr is passed by value, so this call cannot clear the caller's copy, and the
        /// caller has to stop using it afterwards.
        /// </summary>
        [DllImport("sdog2.dll", EntryPoint = "mw_close", CallingConvention = CallingConvention.StdCall)]
        public static extern uint mw_close(IntPtr handle);

        /// <summary>
        /// The PIN goes as a raw byte array with no length argument, so only the pointer reaches
        /// the native side.
        /// </summary>
        [DllImport("sdog2.dll", EntryPoint = "mw_verify_pin", CallingConvention = CallingConvention.StdCall)]
        public static extern uint mw_verify_pin(IntPtr handle, byte pinType, [In] [MarshalAs(UnmanagedType.LPArray)] byte[] pin);

        /// <summary>
        /// As with mw_verify_pin, neither PIN array carries a length, while retryCount is passed by
        /// value as a ushort.
        /// </summary>
        [DllImport("sdog2.dll", EntryPoint = "mw_change_pin", CallingConvention = CallingConvention.StdCall)]
        public static extern uint mw_change_pin(IntPtr handle, byte pinType, ushort retryCount,
            [In] [MarshalAs(UnmanagedType.LPArray)] byte[] oldPin, [In] [MarshalAs(UnmanagedType.LPArray)] byte[] newPin);

        /// <summary>
        /// Unlike the PIN calls, the seed's size is stated explicitly through seedLength.
        /// </summary>
        [DllImport("sdog2.dll", EntryPoint = "mw_set_pid", CallingConvention = CallingConvention.StdCall)]
        public static extern uint mw_set_pid(IntPtr handle, [In] [MarshalAs(UnmanagedType.LPArray)] byte[] seed, uint seedLength);

        /// <summary>
        /// Generic control entry point that pairs inBuffer with inLength and outBuffer with
        /// outCapacity. outLength is by reference, so its value after the call is set natively.
        /// </summary>
        [DllImport("sdog2.dll", EntryPoint = "mw_control", CallingConvention = CallingConvention.StdCall)]
        public static extern uint mw_control(IntPtr handle, byte controlCode, [In] [MarshalAs(UnmanagedType.LPArray)] byte[] inBuffer,
            uint inLength, [Out] [MarshalAs(UnmanagedType.LPArray)] byte[] outBuffer, uint outCapacity, ref uint outLength);

        /// <summary>
        /// Byte-buffer form of this export, in which length goes in with its current value and
        /// comes back with whatever the native side stores.
        /// </summary>
        [DllImport("sdog2.dll", EntryPoint = "mw_get_device_info", CallingConvention = CallingConvention.StdCall)]
        public static extern uint mw_get_device_info(IntPtr handle, byte infoItem, [Out] [MarshalAs(UnmanagedType.LPArray)] byte[] buffer,
            ref uint length);

        /// <summary>
        /// Second overload bound to the same export. C# picks it by argument type, and here the
        /// result is marshalled straight into an MW_DEVICE_ALL_ITEM_INFO, so that struct's layout
        /// has to match what is written for the requested infoItem.
        /// </summary>
        [DllImport("sdog2.dll", EntryPoint = "mw_get_device_info", CallingConvention = CallingConvention.StdCall)]
        public static extern uint mw_get_device_info(IntPtr handle, byte infoItem, ref MW_DEVICE_ALL_ITEM_INFO info, ref uint length);

        /// <summary>
        /// The status struct is filled in place through the reference.
        /// </summary>
        [DllImport("sdog2.dll", EntryPoint = "mw_get_device_status", CallingConvention = CallingConvention.StdCall)]
        public static extern uint mw_get_device_status(IntPtr handle, ref MW_DEVICE_STATUS status);

        /// <summary>
        /// Unlike mw_enum, fileList is marked Out only, so the array's starting contents are not
        /// part of what is sent.
        /// </summary>
        [DllImport("sdog2.dll", EntryPoint = "mw_enum_file", CallingConvention = CallingConvention.StdCall)]
        public static extern uint mw_enum_file(IntPtr handle, [Out] [MarshalAs(UnmanagedType.LPArray)] MW_FILE_PROPERTY[] fileList,
            uint capacity, ref uint count);

        [DllImport("sdog2.dll", EntryPoint = "mw_create_file", CallingConvention = CallingConvention.StdCall)]
        public static extern uint mw_create_file(IntPtr handle, ref MW_FILE_PROPERTY fileProperty);

        /// <summary>
        /// fileName is marshalled as an ANSI C string. The buffer's own size is never passed, only
        /// length, so buffer has to hold at least length bytes.
        /// </summary>
        [DllImport("sdog2.dll", EntryPoint = "mw_read_file", CallingConvention = CallingConvention.StdCall)]
        public static extern uint mw_read_file(IntPtr handle, [In] [MarshalAs(UnmanagedType.LPStr)] string fileName, uint offset,
            uint length, [Out] [MarshalAs(UnmanagedType.LPArray)] byte[] buffer);

        /// <summary>
        /// Mirror of mw_read_file with buffer marked In, so the bytes are only sent, not copied
        /// back.
        /// </summary>
        [DllImport("sdog2.dll", EntryPoint = "mw_write_file", CallingConvention = CallingConvention.StdCall)]
        public static extern uint mw_write_file(IntPtr handle, [In] [MarshalAs(UnmanagedType.LPStr)] string fileName, uint offset,
            uint length, [In] [MarshalAs(UnmanagedType.LPArray)] byte[] buffer);

        [DllImport("sdog2.dll", EntryPoint = "mw_delete_file", CallingConvention = CallingConvention.StdCall)]
        public static extern uint mw_delete_file(IntPtr handle, [In] [MarshalAs(UnmanagedType.LPStr)] string fileName);

        /// <summary>
        /// The property struct is passed by reference so the native side can fill it for the named
        /// file.
        /// </summary>
        [DllImport("sdog2.dll", EntryPoint = "mw_get_file_property", CallingConvention = CallingConvention.StdCall)]
        public static extern uint mw_get_file_property(IntPtr handle, [In] [MarshalAs(UnmanagedType.LPStr)] string fileName,
            ref MW_FILE_PROPERTY fileProperty);

        /// <summary>
        /// The key is referenced by an ANSI string rather than passed as bytes. iv and input go in,
        /// output comes back, and outputLength is by reference.
        /// </summary>
        [DllImport("sdog2.dll", EntryPoint = "mw_sym_encrypt", CallingConvention = CallingConvention.StdCall)]
        public static extern uint mw_sym_encrypt(IntPtr handle, [In] [MarshalAs(UnmanagedType.LPStr)] string keyFileName, byte mode,
            [In] [MarshalAs(UnmanagedType.LPArray)] byte[] iv, [In] [MarshalAs(UnmanagedType.LPArray)] byte[] input,
            uint inputLength, [Out] [MarshalAs(UnmanagedType.LPArray)] byte[] output, ref uint outputLength);

        /// <summary>
        /// Same signature shape as mw_sym_encrypt.
        /// </summary>
        [DllImport("sdog2.dll", EntryPoint = "mw_sym_decrypt", CallingConvention = CallingConvention.StdCall)]
        public static extern uint mw_sym_decrypt(IntPtr handle, [In] [MarshalAs(UnmanagedType.LPStr)] string keyFileName, byte mode,
            [In] [MarshalAs(UnmanagedType.LPArray)] byte[] iv, [In] [MarshalAs(UnmanagedType.LPArray)] byte[] input,
            uint inputLength, [Out] [MarshalAs(UnmanagedType.LPArray)] byte[] output, ref uint outputLength);

        /// <summary>
        /// padding is a raw byte passed through unchanged, and output is sized by the caller with
        /// outputLength by reference.
        /// </summary>
        [DllImport("sdog2.dll", EntryPoint = "mw_rsa_encrypt", CallingConvention = CallingConvention.StdCall)]
        public static extern uint mw_rsa_encrypt(IntPtr handle, [In] [MarshalAs(UnmanagedType.LPStr)] string keyFileName, byte padding,
            [In] [MarshalAs(UnmanagedType.LPArray)] byte[] input, uint inputLength,
            [Out] [MarshalAs(UnmanagedType.LPArray)] byte[] output, ref uint outputLength);

        [DllImport("sdog2.dll", EntryPoint = "mw_rsa_decrypt", CallingConvention = CallingConvention.StdCall)]
        public static extern uint mw_rsa_decrypt(IntPtr handle, [In] [MarshalAs(UnmanagedType.LPStr)] string keyFileName, byte padding,
            [In] [MarshalAs(UnmanagedType.LPArray)] byte[] input, uint inputLength,
            [Out] [MarshalAs(UnmanagedType.LPArray)] byte[] output, ref uint outputLength);

        /// <summary>
        /// Produces the signature into a caller-allocated array, with signatureLength by reference.
        /// </summary>
        [DllImport("sdog2.dll", EntryPoint = "mw_signature", CallingConvention = CallingConvention.StdCall)]
        public static extern uint mw_signature(IntPtr handle, [In] [MarshalAs(UnmanagedType.LPStr)] string keyFileName, byte hashAlgorithm,
            [In] [MarshalAs(UnmanagedType.LPArray)] byte[] message, uint messageLength,
            [Out] [MarshalAs(UnmanagedType.LPArray)] byte[] signature, ref uint signatureLength);

        /// <summary>
        /// Every buffer here is In only, so the outcome is reported solely through the returned
        /// status.
        /// </summary>
        [DllImport("sdog2.dll", EntryPoint = "mw_verify_sign", CallingConvention = CallingConvention.StdCall)]
        public static extern uint mw_verify_sign(IntPtr handle, [In] [MarshalAs(UnmanagedType.LPStr)] string keyFileName, byte hashAlgorithm,
            [In] [MarshalAs(UnmanagedType.LPArray)] byte[] message, uint messageLength, [In] [MarshalAs(UnmanagedType.LPArray)] byte[] signature, uint signatureLength);

        [DllImport("sdog2.dll", EntryPoint = "mw_hmac_calc", CallingConvention = CallingConvention.StdCall)]
        public static extern uint mw_hmac_calc(IntPtr handle, [In] [MarshalAs(UnmanagedType.LPStr)] string keyFileName,
            [In] [MarshalAs(UnmanagedType.LPArray)] byte[] input, uint inputLength,
            [Out] [MarshalAs(UnmanagedType.LPArray)] byte[] output, ref uint outputLength);

        /// <summary>
        /// files is marked In and Out, so MW_UPDADE_FILE_CTX entries changed natively are copied
        /// back. fileCount is passed separately, serialNumber has no length, and packageLength is
        /// by reference.
        /// </summary>
        [DllImport("sdog2.dll", EntryPoint = "mw_make_update_pkg", CallingConvention = CallingConvention.StdCall)]
        public static extern uint mw_make_update_pkg(IntPtr handle, uint devicePid,
            [In] [MarshalAs(UnmanagedType.LPArray)] byte[] serialNumber, [In] [Out] [MarshalAs(UnmanagedType.LPArray)] MW_UPDADE_FILE_CTX[] files, uint fileCount,
            [Out] [MarshalAs(UnmanagedType.LPArray)] byte[] package, ref uint packageLength);

        /// <summary>
        /// The package bytes go in with their explicit length.
        /// </summary>
        [DllImport("sdog2.dll", EntryPoint = "mw_update", CallingConvention = CallingConvention.StdCall)]
        public static extern uint mw_update(IntPtr handle, [In] [MarshalAs(UnmanagedType.LPArray)] byte[] package, uint packageLength);

        [DllImport("sdog2.dll", EntryPoint = "mw_restore_factory", CallingConvention = CallingConvention.StdCall)]
        public static extern uint mw_restore_factory(IntPtr handle);

        /// <summary>
        /// Returns a managed string converted by the marshaller instead of a status. errorCode is a
        /// value returned by one of the other methods.
        /// </summary>
        [DllImport("sdog2.dll", EntryPoint = "mw_get_error_desc", CallingConvention = CallingConvention.StdCall)]
        public static extern string mw_get_error_desc(uint errorCode, uint language);
    }
}
