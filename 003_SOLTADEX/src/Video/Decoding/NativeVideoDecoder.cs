using System;
using System.Drawing;
using ESBasic;
using SOLTADEX.Passive.Core;
using Video.Native;

namespace Video.Decoding
{
	/// <summary>
	/// Wraps a native video decoder handle, the counterpart of NativeVideoEncoder: one encoded frame
	/// in, one 32-bit frame out (R,G,B,A in memory, or B,G,R,A, the native decoder's and a Windows
	/// bitmap's order, when swapRGB_BGR is set).
	/// </summary>
	internal class NativeVideoDecoder : SOLTADEX.Passive.OSPlatform.IVideoDecoder
	{
		private object locker = new object();

		private IntPtr decoderHandle;

		private Size videoSize;

		private bool swapRGB_BGR;

		public event CbGeneric<byte[]> FrameDecoded;

		public NativeVideoDecoder(Size videoSize, bool swapRGB_BGR)
		{
			this.videoSize = videoSize;
			this.swapRGB_BGR = swapRGB_BGR;
			this.decoderHandle = NativeCodecs.VideoDecoderOpen2(IntPtr.Zero, GpuType._Unknown, 0, videoSize.Width, videoSize.Height, 1, false, true);
		}

		/// <summary>
		/// Null when the data is no frame the decoder can read.
		/// </summary>
		public byte[] Decode(byte[] data)
		{
			byte[] output;
			lock (this.locker)
			{
				output = new byte[this.videoSize.Width * this.videoSize.Height * 4];
				// An empty output would tell the native decoder it is large enough for any frame.
				if (this.decoderHandle == IntPtr.Zero || data == null || output.Length == 0)
				{
					return null;
				}
				int length = output.Length;
				if (!NativeCodecs.VideoDecodeToRGBA32(this.decoderHandle, data, data.Length, output, ref length))
				{
					return null;
				}
			}
			if (!this.swapRGB_BGR)
			{
				for (int i = 0; i + 2 < output.Length; i += 4)
				{
					byte blue = output[i];
					output[i] = output[i + 2];
					output[i + 2] = blue;
				}
			}
			this.FrameDecoded?.Invoke(output);
			return output;
		}

		public void Dispose()
		{
			lock (this.locker)
			{
				if (this.decoderHandle != IntPtr.Zero)
				{
					NativeCodecs.VideoDecoderClose(this.decoderHandle);
					this.decoderHandle = IntPtr.Zero;
				}
			}
		}
	}
}
