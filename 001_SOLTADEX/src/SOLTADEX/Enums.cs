namespace SOLTADEX
{
    /// <summary>
    /// 最大视频编码质量: Low最高，High最低。
    /// </summary>
    public enum EncodingQuality
    {
        /// <summary>
        /// The value is a quantizer, so a larger number means lower quality: Low = 10 compresses
        /// most and High = 3 least.
        /// </summary>
        Low = 10,
        Middle = 6,
        High = 3
    }

    /// <summary> 多媒体设备类型: 摄像头、麦克风、桌面、白板等。</summary>
    public enum MultimediaDeviceType
    {
        /// <summary> 摄像头。</summary>
        Camera = 0,

        /// <summary> 麦克风。</summary>
        Microphone = 1,

        /// <summary> 桌面。</summary>
        Desktop = 2,

        /// <summary> 白板。</summary>
        WhiteBoard = 3,

        /// <summary> 短消息。</summary>
        ShortMessage = 4,

        /// <summary> 虚拟摄像头。</summary>
        VirtualCamera = 5
    }

    /// <summary> 旋转角度。</summary>
    public enum RotateAngle
    {
        /// <summary>
        /// The value is the angle in degrees, so it can be used directly in arithmetic.
        /// </summary>
        R0 = 0,
        R90 = 90,
        R180 = 180,
        R270 = 270
    }
}

namespace SOLTADEX.Passive
{
    /// <summary>
    /// 视频编码码率控制方式。
    /// </summary>
    public enum BitrateControlType
    {
        /// <summary>
        /// 恒定QUANT量化。
        /// </summary>
        CQP = 0,

        /// <summary>
        /// 平均QUANT量化。
        /// </summary>
        CRF = 1,

        /// <summary>
        /// 平均码率控制。
        /// </summary>
        ABR = 2,

        /// <summary>
        /// 不控制码率。
        /// </summary>
        None = 3,

        /// <summary>
        /// 尽量降低耗电。
        /// </summary>
        DrainPower = 4
    }

    /// <summary> 视频绘制模式。 </summary>
    public enum VideoDrawMode
    {
        /// <summary> 填充，此时若长宽比与屏幕不同将变形 </summary>
        Fill = 0,

        /// <summary> 缩放，保持长宽比不变，缩放为能容纳此图片的最大值。</summary>
        Scale = 1,

        /// <summary> 原始大小，不缩放。</summary>
        Origin = 2,

        /// <summary> 放大，保持长宽比不变，放大到填满容器，超出的部分居中裁掉。</summary>
        EnlargeToFillContainer = 3
    }
}

namespace SOLTADEX.Contracts
{
    /// <summary>
    /// No explicit values, so reordering the members changes their numbers.
    /// </summary>
    public enum ChatType
    {
        Audio,

        Video
    }
}
