using System;
using ESBasic.Loggers;
using SOLTADEX.Passive.OSPlatform;

namespace Df3xIwCVRJmLPIP15Yb
{
    partial class AppEngineHost : IDisposable
    {
        //Field
        private IAgileLogger mlogger = null;

        /// <summary>
        /// The pipeline runs while either this value or the play count is non-zero.
        /// </summary>
        private int mPlayStatus = 0x0;
        private int mPlayCount = 0;
        private static AppEngineHost instance = null;
        private mwjBEQCP5xnJiyCqIU1.AudioPipeline pipeline = null;
    
        /// <summary>
        /// 获取单例，不存在时创建。
        /// </summary>
        public static AppEngineHost GetOrCreate
        (
            IAudioFactory IAudioFactory,
            int queueSize,
            int queueDelay,
            IAgileLogger lgr
        )
        {
            // Later calls return the existing instance and ignore their arguments.
            if (instance == null)
            {
                instance = new AppEngineHost(IAudioFactory, queueSize, queueDelay, lgr);
            }

            return instance;
        }
       
        internal mwjBEQCP5xnJiyCqIU1.AudioPipeline GetPipeline()
        {
            return pipeline;
        }

        /// <summary>
        /// 获取单例。
        /// </summary>
        public static AppEngineHost Instance()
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
                this.pipeline.HWLx7mEM6cA();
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
            AppEngineHost.instance = null;
        }
    }
}
