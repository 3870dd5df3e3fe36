namespace Interop2
{
    /// <summary>
    /// Sequential layout: field order must match the native struct, so do not reorder the fields.
    /// </summary>
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
    internal struct HardwareInfo
    {
        internal int Length;
        /// <summary>
        /// Data is marshaled inline as exactly eight bytes.
        /// </summary>
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 8)]
        internal byte[] Data;
        internal int Flags;
        internal int Checksum;
    }
}
