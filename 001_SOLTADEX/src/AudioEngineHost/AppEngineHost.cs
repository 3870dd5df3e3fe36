using System;
using ESBasic.Loggers;
using SOLTADEX.Passive.OSPlatform;

namespace AudioEngineHost
{
    partial class AudioEngine : IDisposable
    {
        //Field
        private IAgileLogger mlogger = null;

        /// <summary>
        /// The pipeline runs while either this value or the play count is non-zero.
        /// </summary>
        private int mPlayStatus = 0x0;
        private int mPlayCount = 0;
        private static AudioEngine instance = null;
        private AudioCapture.AudioCapturer pipeline = null;
    
        /// <summary>
        /// 获取单例，不存在时创建。
        /// </summary>
        public static AudioEngine GetOrCreate
        (
            IAudioFactory IAudioFactory,
            int microphoneDeviceIndex,
            int speakerIndex,
            IAgileLogger lgr
        )
        {
            // Later calls return the existing instance and ignore their arguments.
            if (instance == null)
            {
                instance = new AudioEngine(IAudioFactory, microphoneDeviceIndex, speakerIndex, lgr);
            }

            return instance;
        }
       
        private AudioEngine(IAudioFactory audioFactory, int microphoneDeviceIndex, int speakerIndex, IAgileLogger lgr)
        {
            this.mlogger = lgr;
            this.pipeline = new AudioCapture.AudioCapturer(audioFactory, microphoneDeviceIndex, speakerIndex, lgr);
        }

        internal AudioCapture.AudioCapturer GetPipeline()
        {
            return pipeline;
        }

        /// <summary>
        /// 获取单例。
        /// </summary>
        public static AudioEngine Instance()
        {
            
          return instance;
        }

        public void SetUsers(int audioQueueDepth)
        {
            this.mPlayStatus = audioQueueDepth;
            this.Refresh();
        }

        public void ChangePlayCount(bool on)
        {
            if (on)
            {
                this.mPlayCount++;
            }
            else
            {
                // Calls are expected to be paired; an unmatched "off" can drive the count below
                // zero.
                this.mPlayCount--;
            }

            this.Refresh();
        }

        private void Refresh()
        {
            if (this.pipeline == null)
            {
                return;
            }

            // Both counters at zero stops the pipeline through this call.
            if (this.mPlayStatus == 0x0 && this.mPlayCount == 0)
            {
                this.pipeline.Stop();
                return;
            }

            // A disposed pipeline is not restarted.
            if (!this.pipeline.IsDisposed) //判断是否已经释放
            {
                this.pipeline.Start();
            }
        }

        public void Dispose()
        {
            if (this.pipeline != null)
            {
                this.pipeline.Dispose();
            }

            this.pipeline = null;
            // Clearing the static reference lets the next GetOrCreate build a new host.
            AudioEngine.instance = null;
        }
    }
}
