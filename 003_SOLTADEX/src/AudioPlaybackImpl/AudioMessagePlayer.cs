/*
 * Plays audio messages one at a time, each through a new PlayController built on the shared
 * engine. Play raises the message's PlayStarted and stops any current controller. It then installs
 * a new controller under syncPlayer and loads and starts it outside the lock. Stop and IsPlaying
 * read the same field under that lock. Dispose only stops playback and leaves the engine to its
 * owner.
 */
using System;
using System.Windows.Controls;
using System.Media;

using ESBasic;
using ESBasic.Security;
using ESBasic.Threading.Actions;
using SOLTADEX;
using SOLTADEX.Passive.File;
using SOLTADEX.Helpers;
using SOLTADEX.Passive.ShortMessages;
using AudioEngineHost;

namespace AudioPlaybackImpl
{
    internal class AudioMessagePlayer : IDisposable, IAudioMessagePlayer
    {
        public event CbGeneric<AudioMessage> PlayStarted;
        public event CbGeneric<AudioMessage> PlayFinished;
        public event CbGeneric<AudioMessage> PlayInterrupted;

        private AudioEngine captureSession;
        private object syncPlayer = new object();
        /// <summary>
        /// The most recently created controller; it is kept after playback ends, so IsPlaying asks
        /// it.
        /// </summary>
        private PlayController currentController;

        public AudioMessagePlayer(AudioEngine captureSession)
        {
            this.captureSession = captureSession;
        }

        //消息是否正在播放
        public bool IsPlaying
        {
            get
            {
                lock (this.syncPlayer)
                {
                    return this.currentController != null && this.currentController.IsPlaying;
                }
            }
        }

        //播放语音消息
        public void Play(AudioMessage audio)
        {
            // Raised before any controller exists, so it fires even if creation below fails.
            audio.InvokePlayStarted();

            PlayController controller = null;
            lock (this.syncPlayer)
            {
                try
                {
                    // Created under the lock so Stop always sees either the old controller or the
                    // new one. The old controller is stopped before it is replaced.
                    if (this.currentController != null)
                    {
                        this.currentController.Stop();
                    }
                    controller = new PlayController(this.captureSession);
                    this.currentController = controller;
                }
                catch (System.Exception ee)
                {
                    // On failure the message is not played. currentController keeps the old,
                    // stopped controller if the constructor threw.
                    ExceptionHelper.DisposeException(ee);
                    
                    return;
                }
            }
            // Load and Play run outside the lock, so Stop and IsPlaying are not blocked while
            // audio loads.
            controller.Load(audio);
            controller.Play();
        }

        //停止播放
        public void Stop()
        {
            lock (this.syncPlayer)
            {
                if (this.currentController != null)
                {
                    this.currentController.Stop();
                }
            }
        }

        //销毁
        public void Dispose()
        {
            // Does not dispose captureSession; ShortMessageController disposes it.
            this.Stop();
        }

    }
}
