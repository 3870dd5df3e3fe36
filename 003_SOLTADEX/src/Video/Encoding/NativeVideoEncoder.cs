using System;
using System.Runtime.CompilerServices;
using ESBasic;
using ESBasic.Loggers;
using SOLTADEX.Passive;
using SOLTADEX.Passive.Core;

namespace Video.Encoding
{
	/// <summary>
	/// Wraps a native video encoder handle; the handle comes from the native library and has to be
	/// released through that library, not by the garbage collector.
	/// </summary>
	internal class NativeVideoEncoder : IVideoEncoder, IDisposable
	{
		private object logger;

		private object locker;

		private GpuType gpuType;

		private FFMpegVCodecType codecType;

		/// <summary>
		/// Handle returned by the native open call; treat IntPtr.Zero as "no encoder open".
		/// </summary>
		private IntPtr encoderHandle;

		private object outputBuffer;

		private bool useHardware;

		private bool flipVertical;

		private int frameRate;

		private int bitRate;

		private System.Drawing.Size videoSize;

		private int quantCoef;

		private bool disposed;

		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		private ESBasic.CbGeneric<SOLTADEX.Passive.Core.EncodedResult> frameEncodedHandler;

		private int keyFrameInterval;

		private int frameCount;

		public event CbGeneric<EncodedResult> FrameEncoded
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			add
			{
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			remove
			{
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool IsInitialized()
		{
			return true;
		}

		public int QuantCoef
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return 0;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public NativeVideoEncoder(IAgileLogger logger, bool useHardware, bool flipVertical, GpuType gpuType, FFMpegVCodecType codecType, int frameRate, System.Drawing.Size videoSize, int bitRate, int keyFrameInterval, int quantCoef)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void InitializeEncoder()
		{
		}

		/// <summary>
		/// Parameters follow the order of NativeCodecs.VideoEncoderOpen2, so a change to either
		/// signature must be made in both.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private IntPtr OpenEncoder(bool useHardware, GpuType gpuType, int codecType, int width, int height, int frameRate, int bitRate, int keyFrameInterval, int quantCoef, bool flipVertical, bool rgbaInput)
		{
			return default(IntPtr);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public EncodedResult Encode(byte[] frame, bool forceKeyFrame)
		{
			return default(EncodedResult);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public EncodedResult EncodeYuv420p(byte[] frame, bool forceKeyFrame)
		{
			return default(EncodedResult);
		}

		/// <summary>
		/// A single entry point for both input layouts; isYuv420p picks the raw pixel format the
		/// caller supplies.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public EncodedResult EncodeFrame(bool isYuv420p, byte[] frame, bool forceKeyFrame)
		{
			return default(EncodedResult);
		}

		/// <summary>
		/// Nullable so a caller can tell "no key frame in this data" apart from an index of zero.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private int? GetKeyFrameIndex(byte[] data, int length)
		{
			return default(int?);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Dispose()
		{
		}
	}
}
