using System;
using System.Runtime.InteropServices;

namespace Native.Speex
{
    internal class SpeexNative
    {
        /// <summary>
        /// Every entry point uses the Cdecl convention, so the native side must export these names
        /// exactly as given. A mismatch fails only at the first call, with
        /// EntryPointNotFoundException, not at load.
        /// </summary>
        [DllImport("TelrorixCodecs.dll", EntryPoint = "SpeexEncoderInitialize2", CallingConvention = CallingConvention.Cdecl)]
        internal static extern IntPtr SpeexEncoderInitialize2(int sampleRate, int quality, int complexity, int frameSize, bool useVbr, bool useDenoise);

        [DllImport("TelrorixCodecs.dll", EntryPoint = "SpeexEncoderDispose", CallingConvention = CallingConvention.Cdecl)]
        internal static extern void SpeexEncoderDispose(IntPtr encoder);

        [DllImport("TelrorixCodecs.dll", EntryPoint = "SpeexEncode2", CallingConvention = CallingConvention.Cdecl)]
        internal static extern int SpeexEncode2(IntPtr encoder, byte[] input, byte[] output);

        [DllImport("TelrorixCodecs.dll", EntryPoint = "SpeexDecoderInitialize2", CallingConvention = CallingConvention.Cdecl)]
        internal static extern IntPtr SpeexDecoderInitialize2(int sampleRate, int frameSize);

        [DllImport("TelrorixCodecs.dll", EntryPoint = "SpeexDecoderDispose", CallingConvention = CallingConvention.Cdecl)]
        internal static extern void SpeexDecoderDispose(IntPtr decoder);

        [DllImport("TelrorixCodecs.dll", EntryPoint = "SpeexDecode2", CallingConvention = CallingConvention.Cdecl)]
        internal static extern void SpeexDecode2(IntPtr decoder, byte[] input, int length, byte[] output);
    }
}
