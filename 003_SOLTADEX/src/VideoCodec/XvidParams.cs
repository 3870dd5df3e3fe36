using System;
using System.Runtime.InteropServices;

// The parameter blocks that XvidNative hands to the MPEG-4 codec library; each follows the
// layout of the codec's own structure (xvid.h, API 1.x), field for field.

namespace VideoCodec
{
	/// <summary>xvid_gbl_init: global initialisation (opt 0 of xvid_global).</summary>
	[StructLayout(LayoutKind.Sequential)]
	internal struct XvidGlobalParam
	{
		public int version;
		public uint cpu_flags;
		public int debug;
	}
}

namespace VideoCodec
{
	/// <summary>xvid_gbl_info: what the codec library reports about itself (opt 1 of xvid_global).</summary>
	[StructLayout(LayoutKind.Sequential)]
	internal struct XvidGlobalStats
	{
		public int version;
		public int actual_version;
		public IntPtr build;
		public uint cpu_flags;
		public int num_threads;
	}
}

namespace VideoCodec
{
	/// <summary>xvid_dec_create: opens a decoder, whose handle the library writes back.</summary>
	[StructLayout(LayoutKind.Sequential)]
	internal struct XvidDecoreInfo
	{
		public int version;
		public int width;
		public int height;
		public IntPtr handle;
		public int fourcc;
		public int num_threads;
	}
}

namespace VideoCodec
{
	/// <summary>xvid_dec_frame: one encoded frame in, the picture out.</summary>
	[StructLayout(LayoutKind.Sequential)]
	internal struct XvidDecoreFrameParam
	{
		public int version;
		public int general;
		public IntPtr bitstream;
		public int length;
		public int csp;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
		public IntPtr[] plane;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
		public int[] stride;
		public int brightness;
	}
}

namespace VideoCodec
{
	/// <summary>xvid_enc_create: opens an encoder, whose handle the library writes back.</summary>
	[StructLayout(LayoutKind.Sequential)]
	internal struct XvidEncoreParam
	{
		public int version;
		public int profile;
		public int width;
		public int height;
		public int num_zones;
		public IntPtr zones;
		public int num_plugins;
		public IntPtr plugins;
		public int num_threads;
		public int max_bframes;
		public int global;
		public int fincr;
		public int fbase;
		public int max_key_interval;
		public int frame_drop_ratio;
		public int bquant_ratio;
		public int bquant_offset;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
		public int[] min_quant;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
		public int[] max_quant;
		public IntPtr handle;
	}
}

namespace VideoCodec
{
	/// <summary>xvid_enc_frame: one picture in, the encoded frame out.</summary>
	[StructLayout(LayoutKind.Sequential)]
	internal struct XvidEncoreFrameParam
	{
		public int version;
		public int vol_flags;
		public IntPtr quant_intra_matrix;
		public IntPtr quant_inter_matrix;
		public int par;
		public int par_width;
		public int par_height;
		public int fincr;
		public int vop_flags;
		public int motion;
		public int csp;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
		public IntPtr[] plane;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
		public int[] stride;
		public int type;
		public int quant;
		public int bframe_threshold;
		public IntPtr bitstream;
		public int length;
		public int out_flags;
	}
}

namespace Counters
{
	/// <summary>xvid_enc_stats: what the encoder reports about the frame it made.</summary>
	[StructLayout(LayoutKind.Sequential)]
	internal struct CounterSet
	{
		public int version;
		public int type;
		public int quant;
		public int vol_flags;
		public int vop_flags;
		public int length;
		public int hlength;
		public int kblks;
		public int mblks;
		public int ublks;
		public int sse_y;
		public int sse_u;
		public int sse_v;
	}
}
