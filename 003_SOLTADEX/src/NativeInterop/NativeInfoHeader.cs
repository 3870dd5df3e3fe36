/*
 * Interop struct in which Name is marshaled as a pointer to a null-terminated ANSI string.
 */
namespace NativeInterop
{
    using System;
    using System.Runtime.InteropServices;

    internal struct NativeInfoHeader
    {
        public int Version;
        [MarshalAs(UnmanagedType.LPStr)]
        public string Name;
        public int Flags;
        public int Size;
        public int Offset;
    }
}
