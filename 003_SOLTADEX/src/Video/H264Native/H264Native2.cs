using System;
using System.Runtime.InteropServices;

namespace Video.H264Native
{
    /// <summary>
    /// P/Invoke declarations for the native H.264 encoder and decoder, all using StdCall.
    /// </summary>
    class H264Native2
    {
        /// <summary>
        /// Returns a native encoder handle that must later be released with H264EncoderDelete.
        /// </summary>
        [DllImport("AudioEngineCore.dll", EntryPoint = "H264Encoder_Create", CallingConvention = CallingConvention.StdCall)]
        public static extern IntPtr H264EncoderCreate(int p0, int p1, int p2, int p3, int p4, int p5);
        [DllImport("AudioEngineCore.dll", EntryPoint = "H264Encoder_Delete", CallingConvention = CallingConvention.StdCall)]
        public static extern void H264EncoderDelete(IntPtr p0);
        [DllImport("AudioEngineCore.dll", EntryPoint = "H264Encoder_RGB2YUV420", CallingConvention = CallingConvention.StdCall)]
        public static extern void H264EncoderRgb2Yuv420(byte[] p0, int p1, int p2, IntPtr p3);
        /// <summary>
        /// The two ref ints are written back by the native call.
        /// </summary>
        [DllImport("AudioEngineCore.dll", EntryPoint = "H264Encoder_Encode", CallingConvention = CallingConvention.StdCall)]
        public static extern void H264EncoderEncode(IntPtr p0, IntPtr p1, IntPtr p2, ref int p3, ref int p4);
        /// <summary>
        /// Returns a native decoder handle that must later be released with H264DecDelete.
        /// </summary>
        [DllImport("AudioEngineCore.dll", EntryPoint = "H264Dec_Create", CallingConvention = CallingConvention.StdCall)]
        public static extern IntPtr H264DecCreate(int p0, int p1);
        [DllImport("AudioEngineCore.dll", EntryPoint = "H264Dec_Delete", CallingConvention = CallingConvention.StdCall)]
        public static extern void H264DecDelete(IntPtr p0);
        /// <summary>
        /// The final ref int is written back by the native call.
        /// </summary>
        [DllImport("AudioEngineCore.dll", EntryPoint = "H264Dec_Decode", CallingConvention = CallingConvention.StdCall)]
        public static extern void H264DecDecode(IntPtr p0, IntPtr p1, int p2, IntPtr p3, ref int p4);
    }
}
