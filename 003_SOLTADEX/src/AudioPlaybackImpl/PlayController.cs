using System.Threading;
using App.Audio;
using AudioEngineHost;
using SOLTADEX.Passive.ShortMessages;

namespace AudioPlaybackImpl
{
    /// <summary>
    /// Plays one audio message through the audio engine: its packages go to the engine's mixer
    /// under a stream of the message's own, one every package span, while the engine is held
    /// running; the message raises PlayFinished, or PlayInterrupted when stopped first.
    /// </summary>
    internal class PlayController
    {
        private AudioEngine engine;
        private AudioMessage audio;
        private volatile bool isPlaying;
        private volatile bool stopped;

        public PlayController(AudioEngine engine)
        {
            this.engine = engine;
        }

        public bool IsPlaying
        {
            get { return this.isPlaying; }
        }

        public void Load(AudioMessage audio)
        {
            this.audio = audio;
        }

        public void Play()
        {
            this.isPlaying = true;
            Thread thread = new Thread(this.Run);
            thread.IsBackground = true;
            thread.Start();
        }

        public void Stop()
        {
            this.stopped = true;
        }

        private void Run()
        {
            string stream = this.audio.GetUniqueID();
            StreamMixer mixer = this.engine.GetPipeline().GetMixer();
            this.engine.ChangePlayCount(true);
            int span = this.audio.AudioList.Count == 0 ? 0 : this.audio.SpanInMSecs / this.audio.AudioList.Count;
            foreach (byte[] package in this.audio.AudioList)
            {
                if (this.stopped)
                {
                    break;
                }
                mixer.PushFrame(stream, package);
                Thread.Sleep(span);
            }
            while (!this.stopped && !mixer.WaitUntilDrained(stream))
            {
                Thread.Sleep(20);
            }
            mixer.RemoveStream(stream);
            this.engine.ChangePlayCount(false);
            this.isPlaying = false;
            if (this.stopped)
            {
                this.audio.InvokePlayInterrupted();
            }
            else
            {
                this.audio.InvokePlayFinished();
            }
        }
    }
}
