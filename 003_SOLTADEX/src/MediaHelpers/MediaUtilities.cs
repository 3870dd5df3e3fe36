namespace MediaHelpers
{
    static class MediaUtilities
    {
        /// <summary>
        /// Always returns null whatever the value or device type, so callers must handle null.
        /// </summary>
        public static string GetDeviceName(object value, SOLTADEX.MultimediaDeviceType deviceType)
        {
            return null;
        }
        /// <summary>
        /// Always returns null for any input.
        /// </summary>
        public static string GetUserName(object value)
        {
            return null;
        }
    }
}
