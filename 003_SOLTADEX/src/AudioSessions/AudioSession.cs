using SOLTADEX.Passive.Audio;
using System;
using System.Collections.Generic;

namespace AudioSessions
{
    /// <summary>
    /// This class is driven as an engine actor and must be disposed to release its queue and
    /// channels.
    /// </summary>
    internal class AudioSession : ESBasic.Threading.Engines.IEngineActor, IDisposable
    {
        /// <summary>
        /// Each queued work item pairs a sender id with that sender's frame.
        /// </summary>
        private Queues.WorkQueue<ESBasic.Parameter<string, byte[]>> workQueue;
        private object locker;
        private WaveSampleRate sampleRate;
        private object channelLocker;
        /// <summary>
        /// Channels are kept sorted by sender id. Access to them goes through channelLocker.
        /// </summary>
        private ESBasic.Collections.SortedArray<string, Streaming.AudioChannel> channels;
        private object mixLocker;

        public event ESBasic.CbGeneric<string> StatusChanged;

        public event ESBasic.CbGeneric<string, byte[]> FrameReceived;

        public float Volume
        {
            get
            {
                return 0;
            }
            set
            {
            }
        }

        public AudioSession(WaveSampleRate sampleRate, int queueCapacity)
        {
        }

        public bool EngineAction()
        {
            return true;
        }

        public void EnqueueFrame(string id, byte[] frame)
        {
        }

        private void ProcessWork(ESBasic.Parameter<string, byte[]> work)
        {
        }

        public void PublishFrames(string id, List<byte[]> audioFrames)
        {
        }

        public void UpdateTrack(string id, mnHQvxPWNI4MmX7WaV4.SessionState state)
        {
        }

        public void SetMuted(string id, bool muted)
        {
        }

        private void HandleFrame(string id, byte[] frame)
        {
        }

        public void RemoveSession(string id)
        {
        }

        /// <summary>
        /// Reports two per-sender counters together, so a caller does not need two separate
        /// lookups.
        /// </summary>
        public bool TryGetCounters(string id, out int frameCount, out int bufferedCount)
        {
            frameCount = 0;
            bufferedCount = 0;
            return true;
        }

        public int GetFrameCount(string id)
        {
            return 0;
        }

        public void SetPriority(string id, int priority)
        {
        }

        public bool ContainsSession(string id)
        {
            return true;
        }

        public void StartSession(string id)
        {
        }

        public void StopSession(string id)
        {
        }

        internal Streaming.AudioChannel GetChannel(string id)
        {
            return null;
        }

        private void RemoveChannel(string id)
        {
        }

        private void RaiseFrameReceived(string id, byte[] frame)
        {
        }

        public int GetBufferedCount(string id)
        {
            return 0;
        }

        /// <summary>
        /// The sender id and count are returned through out parameters.
        /// </summary>
        public byte[] DequeueFrame(out string id, out int count)
        {
            id = null;
            count = 0;
            return null;
        }

        public void Dispose()
        {
        }
    }
}
