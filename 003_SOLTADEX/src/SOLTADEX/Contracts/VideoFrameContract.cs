/*
 * Holds one captured video frame tagged with its multimedia device type, a frame index, a quality
 * byte and the frame bytes. It has the same shape as BroadcastVideoFrameContract, but it names the
 * source by device type instead of by group ID. Properties wrap private fields directly, and the
 * four-argument constructor fills every field.
 */
using SOLTADEX.Passive;

namespace SOLTADEX.Contracts
{
    /// <summary>
    /// 视频帧 契约
    /// </summary>
    public class VideoFrameContract
    {
        /// <summary>
        /// 多媒体设备类型
        /// </summary>
        public MultimediaDeviceType MultimediaDeviceType
        {
            get { return multimediaDeviceType; }
            set { multimediaDeviceType = value; }
        }
        private MultimediaDeviceType multimediaDeviceType;

        /// <summary>
        /// 帧序号
        /// </summary>
        public short FrameIndex
        {
            get { return frameIndex; }
            set { frameIndex = value; }
        }
        /// <summary>
        /// A short index, so it runs from -32768 to 32767, and nothing here handles wraparound.
        /// </summary>
        private short frameIndex;

      
        /// <summary>
        /// 视频质量
        /// </summary>
        public byte VideoQuality
        {
            get { return videoQuality; }
            set { videoQuality = value; }
        }
        private byte videoQuality;

        /// <summary>
        /// 视频帧数据
        /// </summary>
        public byte[] FrameData
        {
            get { return frameData; }
            set { frameData = value; }
        }
        private byte[] frameData;

        public VideoFrameContract()
        {
        }
        public VideoFrameContract(MultimediaDeviceType type, short _frameIndex, byte quality, byte[] data)
        {
            this.multimediaDeviceType = type;            
            this.frameIndex = _frameIndex;
            this.videoQuality = quality;
            // data is stored by reference, not copied, so later writes to that array change
            // FrameData too.
            this.frameData = data;
        }
    }
}
