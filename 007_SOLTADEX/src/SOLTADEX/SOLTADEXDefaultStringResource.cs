namespace SOLTADEX
{
    /// <summary>
    /// The texts the camera device logs and throws.
    /// </summary>
    internal static class SOLTADEXDefaultStringResource
    {
        public static string Loggers_Error
        {
            get { return "Camera device error."; }
        }

        /// <summary>
        /// {0} is the camera index, {1} and {2} the width and height asked.
        /// </summary>
        public static string Info_UnsupportedVideoSize
        {
            get { return "Camera {0} does not support the video size {1}x{2}."; }
        }
    }
}
