using System;
using System.Runtime;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

namespace App.Interop
{
	/// <summary>
	/// ComVisible(false) keeps this class out of any COM type library exported from the assembly.
	/// </summary>
	[ComVisible(false)]
	internal static class ComGuids
	{
		public static readonly Guid BaseClassGuid;
		public static readonly Guid ExtendedGuid;
		public static readonly Guid SecondaryGuid;
		public static readonly Guid InterfaceGuid;
		public static readonly Guid TypeLibGuid;

		/// <summary>
		/// Readonly statics can only be assigned in this constructor. Any code reached from the
		/// interop calls above the assignments would read Guid.Empty.
		/// </summary>
		static ComGuids()
		{
			ComGuids.PrepareInterop();
			ComGuids.HasPermission();
			// FinalizeInterop runs only when IsRegistered returns true. The two calls before it
			// always run.
			if (ComGuids.IsRegistered())
			{
				ComGuids.FinalizeInterop();
			}
			ComGuids.BaseClassGuid = new Guid(869902178u, 37064, 4560, 189, 67, 0, 160, 201, 17, 206, 134);
			ComGuids.ExtendedGuid = new Guid(3773913313u, 51972, 4560, 189, 78, 0, 160, 201, 17, 206, 134);
			ComGuids.SecondaryGuid = new Guid(2248913680u, 23809, 4560, 189, 59, 0, 160, 201, 17, 206, 134);
			ComGuids.InterfaceGuid = new Guid(869902176u, 37064, 4560, 189, 67, 0, 160, 201, 17, 206, 134);
			ComGuids.TypeLibGuid = new Guid(869902177u, 37064, 4560, 189, 67, 0, 160, 201, 17, 206, 134);
		}

        /// <summary>
        /// NoInlining keeps each interop step as its own frame in stack traces.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void PrepareInterop() { }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void FinalizeInterop() { }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool IsRegistered() { return true; }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool HasPermission() { return true; }
	}
}
