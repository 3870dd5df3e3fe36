/*
 * Declares the cdecl entry points in the native media library that SpeexEncoder and SpeexDecoder
 * call: create an encoder or decoder handle, encode or decode one frame, and dispose the handle.
 */
namespace Speex.Native;

using System;
using System.Runtime.InteropServices;

internal class SpeexNative
{
	[DllImport("libTelrorixMedia.so", EntryPoint = "SpeexEncoderInitialize2", CallingConvention = CallingConvention.Cdecl)]
	internal static extern IntPtr SpeexEncoderInitialize2(int p0, int p1, int p2, int p3, bool p4, bool p5);

    [DllImport("libTelrorixMedia.so", EntryPoint = "SpeexEncoderDispose", CallingConvention = CallingConvention.Cdecl)]
    internal static extern void SpeexEncoderDispose(IntPtr p0);

    /// <summary>
    /// Returns the number of encoded bytes written into the second array, which SpeexEncoder sizes
    /// to one PCM frame.
    /// </summary>
    [DllImport("libTelrorixMedia.so", EntryPoint = "SpeexEncode2", CallingConvention = CallingConvention.Cdecl)]
    internal static extern int SpeexEncode2(IntPtr p0, byte[] p1, byte[] p2);

    [DllImport("libTelrorixMedia.so", EntryPoint = "SpeexDecoderInitialize2", CallingConvention = CallingConvention.Cdecl)]
    internal static extern IntPtr SpeexDecoderInitialize2(int p0, int p1);

    [DllImport("libTelrorixMedia.so", EntryPoint = "SpeexDecoderDispose", CallingConvention = CallingConvention.Cdecl)]
    internal static extern void SpeexDecoderDispose(IntPtr p0);

    /// <summary>
    /// SpeexDecoder passes the encoded length as the int and a frame-sized array to receive PCM.
    /// </summary>
    [DllImport("libTelrorixMedia.so", EntryPoint = "SpeexDecode2", CallingConvention = CallingConvention.Cdecl)]
    internal static extern void SpeexDecode2(IntPtr p0, byte[] p1, int p2, byte[] p3);
}
