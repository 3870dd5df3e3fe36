/*
 * Passes the audio engine mixer's jitter-buffer depth changes on to subscribers and answers per-IP
 * buffer-count queries on demand. The constructor hooks the handler into the mixer, so events can
 * only arrive once construction has finished.
 */
using ESBasic;
using SOLTADEX.Passive;
using AudioEngineHost;

namespace BufferMonitoring
{
    internal class MultimediaMonitor : IMultimediaMonitor
    {
        private AudioEngine _engine;

        /// <summary>
        /// Reports the jitter buffers of the engine's mixer; the mixer raises their depth changes.
        /// </summary>
        public MultimediaMonitor(AudioEngine engine)
        {
            this._engine = engine;
            // Subscribing here means the mixer invokes OnBufferDepthChanged with IP, total buffers
            // and fresh buffers whenever a depth changes.
            engine.GetPipeline().GetMixer().AddJitterBufferDepthChanged(new CbGeneric<string, int, int>(this.OnBufferDepthChanged));
        }

        public event CbGeneric<string, int, int> BufferDepthChanged;

        public event CbGeneric<string, int> AudioDataLackFeedback;

        private void OnAudioDataLackFeedback(string ip, int lackCount)
        {
            if (this.AudioDataLackFeedback != null)
            {
                this.AudioDataLackFeedback(ip, lackCount);
            }
        }

        private void OnBufferDepthChanged(string ip, int allBuffers, int freshBuffers)
        {
            // With no subscribers attached, the notification is dropped instead of throwing a
            // NullReferenceException.
            if (this.BufferDepthChanged != null)
            {
                this.BufferDepthChanged(ip, allBuffers, freshBuffers);
            }
        }

        public bool GetJitterBufferInfo(string ip, out int allBuffers, out int freshBuffers)
        {
            // Walks engine to pipeline to mixer on each call and returns the mixer's result and
            // counts unchanged.
            return _engine.GetPipeline().GetMixer().TryGetBufferCounts(ip, out allBuffers, out freshBuffers);
        }
    }
}
