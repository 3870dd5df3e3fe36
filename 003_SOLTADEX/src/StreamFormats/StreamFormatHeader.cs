/*
 * Declares a plain data structure whose field order is the layout used when it is marshaled to
 * native code.
 */
using System;
using System.Runtime.InteropServices;
using Interop.Adapters;

namespace StreamFormats
{   
    internal struct StreamFormatHeader
    {
        public int Flags;
        /// <summary>
        /// IntPtr fields take the process pointer size, so the native size of this structure
        /// differs between 32-bit and 64-bit processes.
        /// </summary>
        public IntPtr Handle;
        public int Width;
        public int Height;
        public int Depth;
        public int Stride;
        public int SizeImage;
        public int Compression;
        /// <summary>
        /// Each array is marshaled inline as exactly three 32-bit integers, so it must hold three
        /// elements before marshaling.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3, ArraySubType = UnmanagedType.I4)]
        public int[] ReservedBytes;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3, ArraySubType = UnmanagedType.I4)]
        public int[] ReservedPair;
        public AdapterInfo Primaries;
        public AdapterInfo Secondaries;
        public AdapterInfo WhitePoint;
        public int GammaRed;
        public int GammaGreen;
        public int GammaBlue;
        public IntPtr Context;
        public int FrameTime;
        public int Scale;
        public int Rate;
        public int WriteFlags;

        public IntPtr Data;
        public int FreeHandle;

        public int ReleaseHandle;
        public int Cleanup;
        public int Quality;
        public int Start;
        public int Length;
        public int Offset;
        public int Count;
        public int DeviceSerialId;
        public al.bw Extra;
    }
    
}
