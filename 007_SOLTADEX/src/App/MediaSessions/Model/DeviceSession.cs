using ESBasic.Collections;

using SOLTADEX.Server.ExDeviceInput;

namespace App.MediaSessions.Model{
    /// <summary>
    /// Per-owner state: the device parameters and the user IDs watching each device.
    /// </summary>
    class DeviceSession{

        public DeviceParas Parameters { get; set; }

        /// <summary>
        /// AddDeviceSession never assigns these lists, so they stay null until something else sets
        /// them.
        /// </summary>
        public SortedArray<string> CameraUsers { get; set; }

        public SortedArray<string> MicrophoneUsers { get; set; }
    }
}
