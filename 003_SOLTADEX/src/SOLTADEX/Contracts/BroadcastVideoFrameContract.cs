/*
 * Holds one video frame sent to a group: the group ID, a frame index, a quality byte and the frame
 * bytes. Each property reads and writes its own private field with no checks. The four-argument
 * constructor sets all four fields at once, while the empty constructor leaves them at their
 * defaults (null, 0, 0, null).
 */
using SOLTADEX.Passive;
using SOLTADEX.Passive.Video;

namespace SOLTADEX.Contracts
{
    /// <summary>
    /// 视频帧 契约
    /// </summary>
    public class BroadcastVideoFrameContract
    {
        /// <summary>
        /// 小组ID
        /// </summary>
        public string GroupID
        {
            get { return gid; }
            set { gid = value; }
        }
        private string gid;

        /// <summary>
        /// 帧序号
        /// </summary>
        public short FrameIndex
        {
            get { return frameIndex; }
            set { frameIndex = value; }
        }
        /// <summary>
        /// FrameIndex is a short, so it runs from -32768 to 32767, and nothing in this class bounds
        /// or wraps it.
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

        public BroadcastVideoFrameContract()
        {        

        }

        public BroadcastVideoFrameContract(string gid, short _frameIndex, byte quality, byte[] data)
        {
            this.gid = gid;            
            this.frameIndex = _frameIndex;
            this.videoQuality = quality;
            // The array is stored by reference, not copied, so any later writes the caller makes
            // to data show through FrameData.
            this.frameData = data;
        }
    }
}
