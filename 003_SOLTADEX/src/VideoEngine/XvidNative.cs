/*
 * Binds the native VideoEngineCore.dll entry points xvid_global, xvid_decore and xvid_encore with
 * the cdecl convention. Each entry point has several overloads so that a call can pass its
 * parameters as a raw pointer or as a specific parameter struct by reference. GlobalResult is
 * computed once, when the class is initialized, from GetVersion(1, 2, 2).
 */
using System;
using System.Runtime.InteropServices;

namespace VideoEngine
{
	class XvidNative
	{
		/// <summary>
		/// Evaluated in the type initializer, before the first access to any static member of this
		/// class.
		/// </summary>
		public static readonly int GlobalResult = GetVersion(1, 2, 2);

        /// <summary>
        /// Every overload of an entry point calls the same native function; the overload's
        /// parameter types decide how the arguments are marshalled. IntPtr passes a pointer value
        /// unchanged, for example IntPtr.Zero when no parameter block is needed.
        /// </summary>
        [DllImport("VideoEngineCore.dll", EntryPoint = "xvid_global", CallingConvention = CallingConvention.Cdecl)]
        public static extern int xvid_global(IntPtr handle, int operation, IntPtr param1, IntPtr param2);

        /// <summary>
        /// Passing the struct by ref gives the native function its address, so it can both read the
        /// fields set by the caller and write results back into them.
        /// </summary>
        [DllImport("VideoEngineCore.dll", EntryPoint = "xvid_global", CallingConvention = CallingConvention.Cdecl)]
        public static extern int xvid_global(IntPtr handle, int operation, ref GlobalInitParams param1, IntPtr param2);

        [DllImport("VideoEngineCore.dll", EntryPoint = "xvid_global", CallingConvention = CallingConvention.Cdecl)]
        public static extern int xvid_global(IntPtr handle, int operation, ref GlobalInfoParams param1, IntPtr param2);

        [DllImport("VideoEngineCore.dll", EntryPoint = "xvid_decore", CallingConvention = CallingConvention.Cdecl)]
        public static extern int xvid_decore(IntPtr handle, int operation, IntPtr param1, IntPtr param2);

		[DllImport("VideoEngineCore.dll", EntryPoint = "xvid_decore", CallingConvention = CallingConvention.Cdecl)]
		public static extern int xvid_decore(IntPtr handle, int operation, ref DecoderCreateParams param1, IntPtr param2);

        [DllImport("VideoEngineCore.dll", EntryPoint = "xvid_decore", CallingConvention = CallingConvention.Cdecl)]
        public static extern int xvid_decore(IntPtr handle, int operation, ref DecoderFrameParams param1, IntPtr param2);

        [DllImport("VideoEngineCore.dll", EntryPoint = "xvid_encore", CallingConvention = CallingConvention.Cdecl)]
        public static extern int xvid_encore(IntPtr handle, int operation, IntPtr param1, IntPtr param2);

        [DllImport("VideoEngineCore.dll", EntryPoint = "xvid_encore", CallingConvention = CallingConvention.Cdecl)]
        public static extern int xvid_encore(IntPtr handle, int operation, ref EncoderCreateParams param1, IntPtr param2);

        /// <summary>
        /// Both arguments are by ref, so a single call can read the frame parameters and fill in
        /// the caller's EncoderStats.
        /// </summary>
        [DllImport("VideoEngineCore.dll", EntryPoint = "xvid_encore", CallingConvention = CallingConvention.Cdecl)]
        public static extern int xvid_encore(IntPtr handle, int operation, ref EncoderFrameParams param1, ref EncoderStats param2);

		
		public static int MakeVersion(int major, int minor, int patch)
		{
            return 0;
        }

		public XvidNative()
		{

		}

		internal static int GetVersion(int major, int minor, int patch)
		{
            return 0;
        }
	}
}
