/*
 * Serializable description of one camera mode: frame size, maximum frame rate and, optionally, a
 * media subtype GUID.
 */
using System;

namespace SOLTADEX.Tools
{
    /// <summary>
    /// 摄像头支持的属性。
    /// </summary>
    [Serializable]
    public class CameraCapability
    {
        public CameraCapability() { }

        public CameraCapability(System.Drawing.Size _videoSize, int _maxFrameRate)
        {
            this.VideoSize = _videoSize;
            this.MaxFrameRate = _maxFrameRate;
        }

        /// <summary>
        /// Chains to the two-value constructor and then adds the subtype, which otherwise stays
        /// Guid.Empty.
        /// </summary>
        public CameraCapability(System.Drawing.Size _videoSize, int _maxFrameRate, Guid subType)
            : this(_videoSize, _maxFrameRate)
        {
            this.MediaSubType = subType;
        }

        public System.Drawing.Size VideoSize { get; set; }

        public int MaxFrameRate { get; set; }

        public Guid MediaSubType { get; set; }

        public override string ToString()
        {
            // Leaves out MediaSubType. For example, 640x480 at 30 gives "{Width=640,
            // Height=480},30".
            return this.VideoSize.ToString() + "," + this.MaxFrameRate;
        }
    }
}
