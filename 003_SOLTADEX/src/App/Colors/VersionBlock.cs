/*
 * Holds four unsigned 32-bit parts back to back with no padding, 16 bytes in all.
 */
using System.Runtime.InteropServices;

namespace App.Colors;

[StructLayout(LayoutKind.Sequential, Pack = 1)]
internal struct VersionBlock
{
    public uint Part1;
    public uint Part2;
    public uint Part3;
    public uint Part4;
}
