using System;
using System.Runtime.CompilerServices;
using ESBasic;
using ESBasic.Loggers;
using SOLTADEX.Passive;
using SOLTADEX.Passive.Core;
using Video.Native;

namespace Video.Encoding
{
	/// <summary>
	/// Wraps a native video encoder handle; the handle comes from the native library and has to be
	/// released through that library, not by the garbage collector.
	/// </summary>
	internal class NativeVideoEncoder : IVideoEncoder, SOLTADEX.Passive.OSPlatform.IVideoEncoder, IDisposable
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
				this.frameEncodedHandler += value;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			remove
			{
				this.frameEncodedHandler -= value;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool IsInitialized()
		{
			return this.encoderHandle != IntPtr.Zero;
		}

		public int QuantCoef
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.quantCoef;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				// The native encoder takes the quantizer only when it opens, so a new value reopens it.
				lock (this.locker)
				{
					if (value == this.quantCoef || this.disposed)
					{
						return;
					}
					this.quantCoef = value;
					NativeCodecs.VideoEncoderClose(this.encoderHandle);
					this.InitializeEncoder();
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public NativeVideoEncoder(IAgileLogger logger, bool useHardware, bool flipVertical, GpuType gpuType, FFMpegVCodecType codecType, int frameRate, System.Drawing.Size videoSize, int bitRate, int keyFrameInterval, int quantCoef)
		{
			this.logger = logger;
			this.locker = new object();
			this.useHardware = useHardware;
			this.flipVertical = flipVertical;
			this.gpuType = gpuType;
			this.codecType = codecType;
			this.frameRate = frameRate;
			this.videoSize = videoSize;
			this.bitRate = bitRate;
			this.keyFrameInterval = keyFrameInterval;
			this.quantCoef = quantCoef;
			this.InitializeEncoder();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void InitializeEncoder()
		{
			// An encoded frame never outgrows the raw RGBA32 frame plus a small header.
			this.outputBuffer = new byte[this.videoSize.Width * this.videoSize.Height * 4 + 1024];
			this.encoderHandle = this.OpenEncoder(this.useHardware, this.gpuType, (int)this.codecType, this.videoSize.Width, this.videoSize.Height, this.frameRate, this.bitRate, this.keyFrameInterval, this.quantCoef, this.flipVertical, true);
		}

		/// <summary>
		/// Parameters follow the order of NativeCodecs.VideoEncoderOpen2, so a change to either
		/// signature must be made in both.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private IntPtr OpenEncoder(bool useHardware, GpuType gpuType, int codecType, int width, int height, int frameRate, int bitRate, int keyFrameInterval, int quantCoef, bool flipVertical, bool rgbaInput)
		{
			return NativeCodecs.VideoEncoderOpen2(useHardware, gpuType, codecType, width, height, frameRate, bitRate, keyFrameInterval, quantCoef, flipVertical, rgbaInput);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public EncodedResult Encode(byte[] frame, bool forceKeyFrame)
		{
			return this.EncodeFrame(false, frame, forceKeyFrame);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public EncodedResult EncodeYuv420p(byte[] frame, bool forceKeyFrame)
		{
			return this.EncodeFrame(true, frame, forceKeyFrame);
		}

		/// <summary>
		/// A single entry point for both input layouts; isYuv420p picks the raw pixel format the
		/// caller supplies.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public EncodedResult EncodeFrame(bool isYuv420p, byte[] frame, bool forceKeyFrame)
		{
			lock (this.locker)
			{
				if (this.disposed || this.encoderHandle == IntPtr.Zero)
				{
					return null;
				}
				byte[] output = (byte[])this.outputBuffer;
				int length = output.Length;
				bool encoded = isYuv420p
					? NativeCodecs.VideoEncodeYUV420P(this.encoderHandle, frame, frame.Length, forceKeyFrame, output, ref length)
					: NativeCodecs.VideoEncodeRGBA32(this.encoderHandle, frame, frame.Length, forceKeyFrame, output, ref length);
				if (!encoded || length <= 0)
				{
					return null;
				}
				byte[] data = new byte[length];
				Buffer.BlockCopy(output, 0, data, 0, length);
				EncodedResult result = new EncodedResult(data, this.GetKeyFrameIndex(data, length).HasValue);
				this.frameEncodedHandler?.Invoke(result);
				return result;
			}
		}

		/// <summary>
		/// The platform encoder's form of Encode: the frame number restarts at 0 on each key frame.
		/// </summary>
		DataBuffer SOLTADEX.Passive.OSPlatform.IVideoEncoder.Encode(byte[] imageBuff, bool forceIFrame, out bool iFrame, out byte frameNumber)
		{
			EncodedResult result = this.Encode(imageBuff, forceIFrame);
			iFrame = result != null && result.IsIFrame;
			this.frameCount = iFrame ? 0 : this.frameCount + 1;
			frameNumber = (byte)this.frameCount;
			return result == null ? null : new DataBuffer(result.Data);
		}

		/// <summary>
		/// Never raised: the platform encoder's results come from Encode's return value, which
		/// CameraDevice sends on as it does what this event hands it.
		/// </summary>
		event CbGeneric<SOLTADEX.Passive.OSPlatform.EncodedResult> SOLTADEX.Passive.OSPlatform.IVideoEncoder.FrameEncoded
		{
			add { }
			remove { }
		}

		/// <summary>
		/// Nullable so a caller can tell "no key frame in this data" apart from an index of zero.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private int? GetKeyFrameIndex(byte[] data, int length)
		{
			// An H.264 key frame is an IDR slice (NAL type 5) or a sequence parameter set (type 7)
			// after a 00 00 01 start code.
			for (int i = 0; i + 3 < length; i++)
			{
				if (data[i] == 0 && data[i + 1] == 0 && data[i + 2] == 1)
				{
					int nalType = data[i + 3] & 0x1F;
					if (nalType == 5 || nalType == 7)
					{
						return i;
					}
				}
			}
			return null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Dispose()
		{
			lock (this.locker)
			{
				if (this.disposed)
				{
					return;
				}
				this.disposed = true;
				if (this.encoderHandle != IntPtr.Zero)
				{
					NativeCodecs.VideoEncoderClose(this.encoderHandle);
					this.encoderHandle = IntPtr.Zero;
				}
			}
		}
	}
}
