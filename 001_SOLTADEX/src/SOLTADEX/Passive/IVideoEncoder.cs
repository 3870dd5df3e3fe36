using System;
using ESBasic;

namespace SOLTADEX.Passive
{
    /// <summary>
    /// How freely frames may be dropped when sending falls behind.
    /// </summary>
    public enum FrameDisardedMode
    {
        /// <summary> 不允许丢帧。 </summary>
        DontDiscard = 0,

        /// <summary> 允许丢帧，但只允许少量丢帧。 </summary>
        DiscardALittle = 1,

        /// <summary> 丢帧。 </summary>
        DiscardStandard = 2,

        /// <summary> 需要时丢帧。 </summary>
        DiscardWhenNeed = 3,

        /// <summary> 全部丢弃。 </summary>
        DiscardAll = 4
    }
}

namespace SOLTADEX.Passive.OSPlatform
{
    /// <summary>
    /// 视频编码器。
    /// </summary>
    public interface IVideoEncoder : IDisposable
    {
        /// <summary>
        /// The quantizer; larger values lower quality and bitrate.
        /// </summary>
        int QuantCoef { get; set; }

        /// <summary>
        /// forceIFrame asks for a key frame; the out values report the frame type and its number.
        /// </summary>
        DataBuffer Encode(byte[] imageBuff, Boolean forceIFrame, out Boolean iFrame, out byte frameNumber);

        event CbGeneric<EncodedResult> FrameEncoded;
    }
}
