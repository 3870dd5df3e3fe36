/*
 * Jitter-buffer state per line ID: a bool-returning query with depth and frame count as out
 * values, plus events for depth changes and lacking audio data.
 */
using ESBasic;

namespace SOLTADEX.Passive
{
    
    public interface IMultimediaMonitor
    {
        /// <summary>
        /// 获取某个连线的JitterBuffer深度及所含帧数。
        /// </summary>
        bool GetJitterBufferInfo(string lineID, out int bufferSize, out int frameCount);


        event CbGeneric<string, int, int> BufferDepthChanged;

        event CbGeneric<string, int> AudioDataLackFeedback;
    }
}
