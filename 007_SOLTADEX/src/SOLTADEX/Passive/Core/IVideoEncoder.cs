using System;
using ESBasic;

namespace SOLTADEX.Passive.Core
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

        event CbGeneric<EncodedResult> FrameEncoded;

        /// <summary>
        /// Encodes one RGBA32 frame; null when nothing was encoded.
        /// </summary>
        EncodedResult Encode(byte[] imageBuff, bool forceIFrame);

        /// <summary>
        /// Encodes one YUV 4:2:0 planar frame; null when nothing was encoded.
        /// </summary>
        EncodedResult EncodeYuv420p(byte[] yuv, bool forceIFrame);
    }
}
