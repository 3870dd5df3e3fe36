using SOLTADEX.Passive.OSPlatform;
using System;
using System.Collections.Generic;
using ESBasic.ObjectManagement;
using System.Threading;
using SOLTADEX.Engine.Audio;
using App.Audio;
using Infrastructure;

namespace AudioCapture
{
    /// <summary>
    /// Captures microphone audio through an echo-cancelling device, encodes it and emits serialized
    /// packets of encoded frames; it also feeds mixed playback audio back to that device.
    /// </summary>
    class AudioCapturer : IDisposable, IAudioProvider
    {
        #region fields

        private int speakerIndex;
        private int microphoneDeviceIndex;
        private int audioCaptureSampleRate;
        private IAudioFactory audioFactory;
        private IAudioAEC audioCapture;
        private SOLTADEX.Passive.OSPlatform.IAudioEncoder encoder;
        private ESBasic.Loggers.IAgileLogger logger;
        private bool isStart = false;
        private object lockObj;

        private Thread sendMsgThread;
        private byte[] playbackSilenceBuffer;
        private StreamMixer player;
        private bool mute;
        private int playbackSilenceBufferLength;
        private int encodedAudioFrameCountInPackage;
        private SOLTADEX.Passive.AudioInputMode audioInputMode;
        private float soundcardVolumeCoef;
        private bool isRunning;
        private CircleQueue<byte[]> rawFrameQueue;
        private List<byte[]> encodedQueue;
        private BatchQueue<byte> playbackRawQueue;

        #endregion

        /// <summary>
        /// Captures with the devices of the given indices through the factory's echo-cancelling
        /// device, at 16 kHz with the high encoding quality (8, as AudioCaptureManager maps it); the
        /// thread that encodes and packs captured frames runs until Dispose.
        /// </summary>
        public AudioCapturer(IAudioFactory audioFactory, int microphoneDeviceIndex, int speakerIndex, ESBasic.Loggers.IAgileLogger logger)
        {
            this.audioFactory = audioFactory;
            this.microphoneDeviceIndex = microphoneDeviceIndex;
            this.speakerIndex = speakerIndex;
            this.logger = logger;
            this.lockObj = new object();
            this.audioCaptureSampleRate = (int)WaveSampleRate.SR16K;
            this.encoder = audioFactory.CreateEncoder(this.audioCaptureSampleRate, 8);
            this.player = new StreamMixer(audioFactory, WaveSampleRate.SR16K, 20);
            // One playback buffer is 20 ms of 16-bit mono PCM, the length of a decoded frame.
            this.playbackSilenceBufferLength = this.audioCaptureSampleRate * 2 / 50;
            this.playbackSilenceBuffer = new byte[this.playbackSilenceBufferLength];
            this.rawFrameQueue = new CircleQueue<byte[]>(100);
            this.encodedQueue = new List<byte[]>();
            this.playbackRawQueue = new BatchQueue<byte>();
            this.OutputAudio = true;
            this.sendMsgThread = new Thread(this.SendAudioMsgRun);
            this.sendMsgThread.IsBackground = true;
            this.sendMsgThread.Start();
        }

        public StreamMixer GetMixer()
        {
            return this.player;
        }

        public bool IsRunning
        {
            get { return this.isRunning; }
        }

        /// <summary>
        /// The microphone can be used until Dispose; it starts with its first listener, so a
        /// listener's connect must not wait for it to run.
        /// </summary>
        public bool IsConnected()
        {
            return !this.isDisposed;
        }

        #region IAudioProvider Members

        public bool Mute 
        {
            get { return this.mute; }
            set { this.mute = value; } 
        }


        /// <summary>
        /// Changing the speaker while capturing restarts the device so the new index takes effect;
        /// setting the same value does nothing.
        /// </summary>
        public int SpeakerIndex
        {
            get { return speakerIndex; }
            set
            {
                if (value == this.speakerIndex)
                {
                    return;
                }

                this.speakerIndex = value;
                if (this.isStart)
                {
                    this.Stop();
                    this.Start();
                }
            }
        }

        /// <summary>
        /// Same restart rule as SpeakerIndex: a running capture is stopped and started again with
        /// the new microphone.
        /// </summary>
        public int MicrophoneDeviceIndex
        {
            get { return microphoneDeviceIndex; }
            set
            {
                if (value == this.microphoneDeviceIndex)
                {
                    return;
                }

                this.microphoneDeviceIndex = value;
                if (this.isStart)
                {
                    this.Stop();
                    this.Start();
                }
            }
        }


        /// <summary>
        /// Switching input mode while started restarts capture; the new mode is read when the
        /// device is recreated.
        /// </summary>
        public SOLTADEX.Passive.AudioInputMode AudioInputMode
        {
            get { return audioInputMode; }
            set
            {                
                if (value == this.audioInputMode)
                {
                    return;
                }

                this.audioInputMode = value;
                if (this.isStart)
                {
                    this.Stop();
                    this.Start();
                }
            }
        }


        /// <summary>
        /// 音量系数
        /// </summary>
        public float SoundcardVolumeCoef
        {
            get { return soundcardVolumeCoef; }
            set { soundcardVolumeCoef = value; }
        }

        public bool OutputAudio
        {
            get;
            set;
        }

        public event ESBasic.CbGeneric<byte[]> AudioCaptured;

        public event ESBasic.CbGeneric<List<byte[]>> FrameBatchReady;

        /// <summary>
        /// The PCM each GetAudioToPlay hands the device to play.
        /// </summary>
        public event ESBasic.CbGeneric<byte[]> AudioPlayed;

        private bool isDisposed = false; 

        public bool IsDisposed
        {
            get { return this.isDisposed; }
        }

        /// <summary>
        /// Stop runs before isDisposed is set, because Stop returns early once the object counts as
        /// disposed and would leave the device running.
        /// </summary>
        public void Dispose()
        {
            lock (this.lockObj)
            {
                this.Stop();
                this.isDisposed = true;
                this.player.Dispose();
                this.encoder.Dispose();
                this.sendMsgThread = null;
            }
        }


        /// <summary>
        /// Does nothing when the audio device option is disabled, and repeated calls while started
        /// are ignored.
        /// </summary>
        public void Start()
        {
            lock (this.lockObj)
            {
                if (SOLTADEX.Passive.AdvancedOptions.GetInstance().DontUseAudioDevice)
                {
                    return;
                }

                if (this.isDisposed)
                {
                    throw new ObjectDisposedException("");
                }

                if (this.isStart)
                {
                    return;
                }

                this.isRunning = true;
                // Read on every start so a changed option applies to the next packet grouping.
                this.encodedAudioFrameCountInPackage = SOLTADEX.Passive.AdvancedOptions.GetInstance().EncodedAudioFrameCountInPackage;
                // Frames left from a previous session are dropped so they are not packed with new
                // audio.
                this.encodedQueue.Clear();                
                this.audioCapture = this.audioFactory.CreateAudioAEC(this.microphoneDeviceIndex, this.speakerIndex);
                this.audioCapture.AudioCaptured += this.OnAudioCaptureResult;
                // The device is given this object so it can pull playback audio for echo
                // cancellation.
                this.audioCapture.Initialize(this);
                this.audioCapture.Start();
                this.isStart = true;
            }
        }

        
        #endregion

        #region Envent handlers


        private void OnAudioCaptureResult(byte[] result)
        {
            this.rawFrameQueue.Enqueue(result);
        }

        #endregion

        //线程方法：循环获取音频帧，并发送给外部
        private void SendAudioMsgRun()
        {
            byte[] encodedAudio = null;


            try
            {                
                while (!this.isDisposed)
                {
                    encodedAudio = this.rawFrameQueue.Dequeue();

                    List<byte[]> frameList;

                    // With no captured frame, the thread polls every 10 ms; after a stop, leftover
                    // encoded frames are discarded instead of being sent later.
                    if (encodedAudio == null)
                    {
                        if (!this.isStart && this.encodedQueue.Count > 0)
                        {
                            this.encodedQueue.Clear();
                        }
                        Thread.Sleep(10);
                        continue;
                    }
                    else
                    {
                        frameList = this.encoder.Encode(encodedAudio);
                        // The encoder may buffer input and return no frame yet; nothing is queued
                        // or sent then.
                        if (frameList.Count <= 0)
                        {
                            continue;
                        }

                        // Raised for every encode result, before grouping, so listeners see frames
                        // without packet delay.
                        if (this.FrameBatchReady != null)
                        {
                            this.FrameBatchReady(frameList);
                        }

                        this.encodedQueue.AddRange(frameList);
                        // Frames accumulate until at least the configured count; with 3 per
                        // package and one frame per encode, every third encode yields a packet,
                        // and a batch that overshoots sends all frames together.
                        if (this.encodedQueue.Count < this.encodedAudioFrameCountInPackage)
                        {
                            continue;
                        }

                        byte[] package = ObjectSerializer.DefaultSerializer().Serialize<AudioFrameBufferContract>(new AudioFrameBufferContract(this.encodedQueue));
                        // Cleared after serializing because the contract holds this same list, not
                        // a copy.
                        this.encodedQueue.Clear();

                        // Packets are still built and the queue drained when output is off, so
                        // enabling it later sends only fresh audio.
                        if (this.OutputAudio && this.AudioCaptured != null)
                        {
                            this.AudioCaptured(package);
                        }
                    }                 
                }
            }
            catch (Exception e_)
            {
                this.logger.Log(e_, Resources.ResourceDecoder.ReadEmbeddedString(8652), ESBasic.Loggers.ErrorLevel.High);                
            }
        }

        #region Send Audio Msg Interface


        /// <summary>
        /// Always returns a buffer; silence is used when muted, when mixed audio is short, or when
        /// mixing fails.
        /// </summary>
        public byte[] GetAudioToPlay()
        {
            byte[] result;
            try
            {
                if (this.mute)
                {
                    // Mixing still runs while muted so the mixer's input keeps being consumed and
                    // old audio does not play when unmuting.
                    this.player.MixFrames();
                    result = this.playbackSilenceBuffer;
                }
                else
                {
                    // Mixes one more chunk only when fewer bytes than one playback buffer are
                    // queued, which keeps queued latency near one buffer.
                    if (this.playbackRawQueue.Count < this.playbackSilenceBufferLength)
                    {
                        byte[] pcm = this.player.MixFrames();
                        if (pcm != null)
                        {
                            this.playbackRawQueue.Enqueue(pcm);
                        }
                    }
                    
                    byte[] pcmToPlay = this.playbackRawQueue.Dequeue(this.playbackSilenceBufferLength);
                    if (pcmToPlay != null)
                    {
                        result = pcmToPlay;
                    }
                    else
                    {
                        result = this.playbackSilenceBuffer;
                    }
                }
            }
            catch (Exception e_)
            {
                this.logger.Log(e_, Resources.ResourceDecoder.ReadEmbeddedString(8716), ESBasic.Loggers.ErrorLevel.High);                
                result = this.playbackSilenceBuffer;
            }

            if (this.AudioPlayed != null)
            {
                this.AudioPlayed(result);
            }
            return result;
        }




        #endregion

        #region Private methods

        public void Stop()
        {
            lock (this.lockObj)
            {
                if (SOLTADEX.Passive.AdvancedOptions.GetInstance().DontUseAudioDevice)
                {
                    return;
                }

                // Stop on a stopped or disposed object is a no-op, so it can be called repeatedly.
                if (this.isDisposed || !this.isStart)
                {
                    return;
                }

                this.audioCapture.Stop();
                this.audioCapture = null;
                this.isStart = false;
            }
        }


        //在后台线程中停止采集
        public void StopInBackground()
        {
            if (!this.isDisposed && this.isStart)
            {
                System.Threading.Thread thread = new System.Threading.Thread(new System.Threading.ThreadStart(this.Stop));
                thread.Start();
            }
        }

        



        #endregion






    }
}
