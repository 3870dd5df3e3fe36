using System.Runtime.CompilerServices;
using SOLTADEX;
using SOLTADEX.Passive;
using SBFbQdodwmUvbtSfkHO;

namespace Video.Devices
{
	/// <summary>
	/// Capture source for one camera or screen device; deviceType picks which kind is opened.
	/// </summary>
	internal class DeviceVideoSource : CaptureSettings
	{
		/// <summary>
		/// Sets which frames the source drops when capture gets ahead of processing.
		/// </summary>
		private FrameDisardedMode frameDiscardedMode;

		private MultimediaDeviceType deviceType;

		private int frameCount;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public DeviceVideoSource(MultimediaDeviceType deviceType)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool Start()
		{
			return true;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool Stop()
		{
			return true;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool OpenDevice()
		{
			return true;
		}
	}
}
