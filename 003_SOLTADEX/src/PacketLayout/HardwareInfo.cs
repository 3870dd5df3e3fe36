/*
 * A struct laid out in field order for native interop, with an inline 8-byte Signature between its
 * integer fields.
 */
using System.Runtime.InteropServices;

namespace PacketLayout
{
	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
	internal struct HardwareInfo
	{
		internal int Version;

		/// <summary>
		/// SizeConst fixes the marshalled array at 8 bytes, so the managed array must match that
		/// length.
		/// </summary>
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
		internal byte[] Signature;

		internal int Length;

		internal int Flags;
	}
}
