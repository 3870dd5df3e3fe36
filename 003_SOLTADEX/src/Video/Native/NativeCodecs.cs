using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using SOLTADEX;
using SOLTADEX.Passive;
using SOLTADEX.Passive.Core;

namespace Video.Native
{
	/// <summary>
	/// P/Invoke bindings into the native codec library. Every entry point uses Cdecl, which must
	/// match how the DLL exports them or the stack is corrupted on return. A plain bool parameter
	/// or return is marshalled as a 4-byte Win32 BOOL by default, so the native side must use that
	/// width.
	/// </summary>
	internal class NativeCodecs
	{
		[DllImport("TelrorixCodecs.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "VideoEncoderOpen2")]
		public static extern IntPtr VideoEncoderOpen2(bool useHardware, GpuType gpuType, int codecType, int width, int height, int frameRate, int bitRate, int keyFrameInterval, int quantCoef, bool flipVertical, bool rgbaInput);

		[DllImport("TelrorixCodecs.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "VideoDecoderOpen2")]
		public static extern IntPtr VideoDecoderOpen2(IntPtr renderWindow, GpuType gpuType, int codecType, int width, int height, int threadCount, bool flipVertical, bool rgbaOutput);

		/// <summary>
		/// The caller allocates the array; native code writes into it and cannot grow it, so it
		/// must be sized before the call.
		/// </summary>
		[DllImport("TelrorixCodecs.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "GetCpuList")]
		public static extern int GetCpuList(GpuType[] gpuTypes);

		[DllImport("TelrorixCodecs.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "VideoDecoderChangeRenderRegion")]
		public static extern void VideoDecoderChangeRenderRegion(IntPtr handle, int left, int top, int width, int height);

		[DllImport("TelrorixCodecs.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "GetLastErrorCode")]
		public static extern int GetLastErrorCode();

		/// <summary>
		/// Each handle from an Open call must be passed to its matching Close call exactly once,
		/// and must not be used afterwards.
		/// </summary>
		[DllImport("TelrorixCodecs.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "VideoEncoderOpen")]
		public static extern IntPtr VideoEncoderOpen(int codecType, int width, int height, int frameRate, int bitRate, int keyFrameInterval, int quantCoef, bool flipVertical, bool rgbaInput);

		[DllImport("TelrorixCodecs.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "VideoEncoderClose")]
		public static extern void VideoEncoderClose(IntPtr handle);

		/// <summary>
		/// Only the input length is passed, not the output size. The caller must size output for
		/// the largest encoded frame. outputLength is read and written in place, so it must not be
		/// shared between threads.
		/// </summary>
		[DllImport("TelrorixCodecs.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "VideoEncodeRGBA32")]
		public static extern bool VideoEncodeRGBA32(IntPtr handle, byte[] input, int inputLength, bool forceKeyFrame, byte[] output, ref int outputLength);

		[DllImport("TelrorixCodecs.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "VideoEncodeYUV420P")]
		public static extern bool VideoEncodeYUV420P(IntPtr handle, byte[] input, int inputLength, bool forceKeyFrame, byte[] output, ref int outputLength);

		[DllImport("TelrorixCodecs.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "VideoDecoderOpen")]
		public static extern IntPtr VideoDecoderOpen(int codecType, int width, int height, int threadCount, bool flipVertical, bool rgbaOutput);

		[DllImport("TelrorixCodecs.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "VideoDecoderClose")]
		public static extern void VideoDecoderClose(IntPtr handle);

		/// <summary>
		/// Same buffer rule as encoding: output must hold a whole decoded RGBA frame, 4 bytes per
		/// pixel, so 640x480 needs 1,228,800 bytes.
		/// </summary>
		[DllImport("TelrorixCodecs.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "VideoDecodeToRGBA32")]
		public static extern bool VideoDecodeToRGBA32(IntPtr handle, byte[] input, int inputLength, byte[] output, ref int outputLength);

		[DllImport("TelrorixCodecs.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "OpenMJpegDecoder")]
		public static extern IntPtr OpenMJpegDecoder(int width, int height, bool flipVertical, bool rgbaOutput);

		/// <summary>
		/// flipVertical is given here as well as at open time, so the two values can differ between
		/// calls.
		/// </summary>
		[DllImport("TelrorixCodecs.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "DecodeMJpegToRGBA32")]
		public static extern bool DecodeMJpegToRGBA32(IntPtr handle, byte[] input, int inputLength, bool flipVertical, byte[] output, byte[] buffer);

		[DllImport("TelrorixCodecs.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "CloseMJpegDecoder")]
		public static extern void CloseMJpegDecoder(IntPtr handle);

		/// <summary>
		/// YUY2 packs 2 bytes per pixel and RGB24 uses 3, so a 640x480 input is 614,400 bytes and
		/// its output is 921,600 bytes.
		/// </summary>
		[DllImport("TelrorixCodecs.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "ConvertYUY2toRGB24")]
		public static extern void ConvertYUY2toRGB24(int width, int height, byte[] input, byte[] output, bool flipVertical, bool flipHorizontal);

		[DllImport("TelrorixCodecs.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "ConvertYUY2toRGBA32")]
		public static extern void ConvertYUY2toRGBA32(int width, int height, byte[] input, byte[] output, byte[] buffer, bool flipVertical, bool flipHorizontal, bool swapColors);

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static byte[] RotateImage(object image, int width, int height, RotateAngle angle)
		{
			return null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void CopyPixels(object source, int sourceStride, int sourceX, int sourceY, object target, int targetStride, int width, int height)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public NativeCodecs()
		{
		}
	}
}
