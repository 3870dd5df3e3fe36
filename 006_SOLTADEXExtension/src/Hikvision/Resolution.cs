namespace SOLTADEX.Extension.Hikvision
{
    /// <summary>
    /// Values are the SDK's resolution codes, written into byResolution; the names give the pixel
    /// size each code selects.
    /// </summary>
    public class Resolution
    {
        /// <summary>
        /// 2M
        /// </summary>
        public const int P_1920_1080 = 0x1b;

        /// <summary>
        /// 720p
        /// </summary>
        public const int P_1280_720 = 0x13;

        /// <summary>
        /// 0.3M
        /// </summary>
        public const int P_640_480 = 0x10;


        /// <summary>
        /// 0.3M
        /// </summary>
        public const int P_640_360 = 0x56;


        /// <summary>
        /// 0.07M
        /// </summary>
        public const int P_320_240 = 0x06;

    }
}
