namespace DeviceSettings
{
    using System.Net;

    internal interface IDeviceSettings
    {
        bool IsStrictMode { get; set; }

        int Gain { get; set; }

        int Offset { get; set; }

        int Brightness { get; set; }

        int Contrast { get; set; }

        bool IsMuted { get; set; }

        bool IsInverted { get; set; }

        int Sharpness { get; set; }

        int Saturation { get; set; }

        bool IsAutoFocus { get; set; }

        bool IsHighQuality { get; set; }

        /// <summary>
        /// Resolution is read-only, while Format and FrameRate can be set.
        /// </summary>
        sV0F2DoXFFa3SSNhPsJ.TrackerBase Resolution { get; }

        vG8xYyoDCWsUmafe7rF.KZ8I2woObpr298d2LaR Format { get; set; }

        int FrameRate { get; set; }

        /// <summary>
        /// Width and height both come back through out parameters in a single call.
        /// </summary>
        void GetDimensions(out int width, out int height);

        NetworkState.ConnectionState GetConnectionState();

        /// <summary>
        /// Maps a network endpoint to an int device index.
        /// </summary>
        int ResolveDeviceIndex(IPEndPoint endPoint);
    }
}
