using System.Collections.Generic;

namespace SOLTADEX.Engine.Audio
{
    /// <summary>
    /// Serialized wrapper that carries one package of encoded audio frames.
    /// </summary>
    public class AudioFrameBufferContract
    {
        /// <summary>
        /// 音频帧队列
        /// </summary>
        List<byte[]> frameList = new List<byte[]>();

        /// <summary>
        /// 音频帧队列
        /// </summary>
        public List<byte[]> FrameList
        {
            get { return frameList; }
            set { frameList = value; }
        }

        public AudioFrameBufferContract()
        {
        }

        /// <summary>
        /// Keeps the given list itself; later changes to that list show through this object.
        /// </summary>
        public AudioFrameBufferContract(List<byte[]> frames)
        {
            frameList = frames;
        }
    }
}
