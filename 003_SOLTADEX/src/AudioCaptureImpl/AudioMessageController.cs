/*
 * Records voice short messages from a shared audio engine and sends them through a client
 * connection. Initialize subscribes OnFrameReceived to the engine pipeline, so it must run before
 * StartCapture or no frames arrive. Between StartCapture and StopCapture, frames are appended to
 * frameList under syncFrameList. StopCapture hands that list to a new AudioMessage along with the
 * elapsed time, then starts a fresh list. Messages the connection delivers to the handler
 * registered in the constructor are re-raised through AudioMessageReceived.
 */
using System;
using System.Collections.Generic;

using ESBasic;
using ESBasic.Helpers;
using ESBasic.Security;
using ESBasic.Threading;
using ESBasic.Threading.Actions;
using SOLTADEX;

using SOLTADEX.Passive.ShortMessages;
using AudioPlaybackImpl;
using AudioEngineHost;
using Identifiers;
using Signaling;

namespace AudioCaptureImpl
{
    internal class ShortMessageController : IAudioMessageController, IDisposable
    {
        private int maxSecond;
        private object syncFrameList = new object();
        private MultimediaClient connection;
        private AudioEngine captureSession;
        private bool initialized;
        private DateTime startTime = DateTime.Now;
        private int frameCount = 0;
        public event CbGeneric<AudioMessage> AudioMessageReceived;
        private bool isCapturing;
        private AudioMessagePlayer player; //语音播放器
        /// <summary>
        /// Frames of the message being recorded; replaced, not cleared, on each StopCapture.
        /// </summary>
        private List<byte[]> frameList = new List<byte[]>();

        public ShortMessageController(MultimediaClient connection, AudioEngine captureSession)
        {
            this.connection = connection;
            this.captureSession = captureSession;
            this.player = new AudioMessagePlayer(captureSession);
            // Registered once here, so incoming messages are forwarded even before Initialize is
            // called.
            this.connection.AddAudioMessageHandler(this.OnCaptureFinished);
        }

        //接收到的音频帧，加入帧列表。
        private void OnFrameReceived(byte[] data)
        {
            // The engine also captures for microphone calls; frames outside StartCapture and
            // StopCapture belong to no message.
            if (data == null || !this.isCapturing)
            {
                return;
            }

            // The clock starts at the first captured frame, not at StartCapture, so any delay
            // before audio arrives is left out of the span.
            if (this.frameCount == 0)
            {
                this.startTime = DateTime.Now;
            }

            lock (this.syncFrameList)
            {
                this.frameList.Add(data);
                ++this.frameCount;
            }
        }

        private void OnCaptureFinished(AudioMessage audio)
        {
            // With no subscriber, the incoming message is dropped.
            if (this.AudioMessageReceived != null)
            {
                this.AudioMessageReceived(audio);
            }
        }

        public bool Initialized
        {
            get { return this.initialized; }
        }

        public bool IsCapturing
        {
            get { return this.isCapturing; }
        }

        public IAudioMessagePlayer AudioMessagePlayer
        {
            get { return this.player; }
        }

        public void Initialize()
        {
            this.captureSession.GetPipeline().AudioCaptured += this.OnFrameReceived;
            this.initialized = true;
        }

        public void StartCapture()
        {
            // Paired with ChangePlayCount(false) in StopCapture.
            this.captureSession.ChangePlayCount(true);
            this.isCapturing = true;
        }

        public AudioMessage StopCapture()
        {
            // If no frame arrived since the last stop, startTime still holds an earlier value,
            // either the previous first-frame time or the construction time.
            long milliSeconds = (long)DateTime.Now.Subtract(this.startTime).TotalMilliseconds; //监测时，总会轻微误差
            this.captureSession.ChangePlayCount(false);
            this.isCapturing = false;
            AudioMessage audio = new AudioMessage();
            // The list itself is handed to the message, and a new one takes its place, so frames
            // captured later cannot leak into the returned message. Resetting frameCount makes the
            // next first frame restart the clock.
            lock (this.syncFrameList)
            {
                audio.AudioList = this.frameList;
                this.frameList = new List<byte[]>();
                this.frameCount = 0;
            }
            // Truncated to whole milliseconds; for example, 2500.7 ms becomes 2500.
            audio.SpanInMSecs = (int)milliSeconds;

            return audio;
        }

        //销毁对象
        public void Dispose()
        {
            // Also disposes the engine passed to the constructor, which the player shares.
            this.captureSession.Dispose();
            this.player.Dispose();
        }

        public void Send(AudioMessage audio, string destUserID)
        {
            // Overwrites CreatorID and ID on the caller's object.
            audio.CreatorID = this.connection.GetCurrentUserID();
            // Math.Abs turns a negative random value positive; for example, -42 becomes 42.
            audio.ID = Math.Abs(IdGenerator.GetRandomInt());
            this.connection.SendAudioMessage(destUserID, audio);
        }
    }
}
