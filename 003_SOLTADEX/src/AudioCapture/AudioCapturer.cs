using System;
using System.Collections.Generic;

using System.Runtime.InteropServices;

using ESBasic;
using ESBasic.Loggers;
using Newtonsoft.Json;
using ESBasic.ObjectManagement;
using LeEIhuPp0wOuqqTfLJC;
using SOLTADEX.Passive;
using SOLTADEX.Passive.Core;
using System.Collections.Concurrent;
using AudioSessions;

namespace AudioCapture
{
    internal partial class AudioCapturer : IDisposable, IAudioCaptureSource
    {
        int RamInfoLength=0;
        object AudioNETLocker = new object();
        
        object _visitorLocker = new object();
        bool _isRunning = false;
        
        int _chanelCount=0;

        public event CbGeneric<byte[]> RawAudioCaptured;
        internal event CbGeneric<byte[]> ProcessedAudioCaptured;
      

        object _oriLocker = new object();


        public event CbGeneric<byte[]> MicAudioCaptured;

        CircleQueue<byte[]> _oriBufferQueue = null;

        public event CbGeneric<string, int> ErrorOccurred;
        void RaiseError(string e, int f)
        {
            if (this.ErrorOccurred != null)
            {
                this.ErrorOccurred(e, f);
            }
        }
        public event CbGeneric<byte[]> DecodedAudioReady;
        List<byte[]> _aecBufferQueue = null;
        BatchQueue<byte> _playCircleQueue = null;        
        int _miceDeviceIndex;
        int _speakerIndex;
        int _ramLength;
        int _chunkSize;
        AudioInputMode _audioMode = AudioInputMode.VoiceActivityDetection;
        float _voiceThreshold = 0.02F;
        bool _mute = false;
        bool _outAudio = true;
        bool _isEERunning = false;
        IAudioCapturerFactory _capturerFactory;
        AecConfig _readCallback;
        AecCallbacks _processedCallback;

        [DllImport("dxbase.dll", EntryPoint = "MyAudioAECSetOpitons", CallingConvention = CallingConvention.Cdecl)]
        internal static extern bool AudioAecSetOptions(bool option1, bool option2, bool option3, bool option4);

        [DllImport("dxbase.dll", EntryPoint = "MyAudioAECSetSoundDevices", CallingConvention = CallingConvention.Cdecl)]
        private static extern bool AudioAecSetSoundDevices(int speakerIndex, int microphoneIndex, uint format);

        [DllImport("dxbase.dll", EntryPoint = "MyAudioAECInit", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool AudioAecInit(AecConfig readCallback, AecCallbacks processedCallback);

        [DllImport("dxbase.dll", EntryPoint = "MyAudioAECStart", CallingConvention = CallingConvention.Cdecl)]
        private static extern bool AudioAecStart();

        [DllImport("dxbase.dll", EntryPoint = "MyAudioAECStop", CallingConvention = CallingConvention.Cdecl)]
        private static extern bool AudioAecStop();

        [DllImport("dxbase.dll", EntryPoint = "MyAudioAECExit", CallingConvention = CallingConvention.Cdecl)]
        private static extern bool AudioAecExit();

        public AudioCapturer(string manufacturer, IAudioCapturerFactory audioCapturerFactory, int speakerDeviceIndex, int miceDeviceIndex, IAgileLogger logger)
        {
            this._capturerFactory = audioCapturerFactory;
            // Bytes of one millisecond of audio, using sizeof(char) (2) as 16-bit samples: e.g.
            // 16000 Hz, 1 channel gives 16000 * 2 * 1 / 1000 = 32 bytes.
            this._ramLength = (audioCapturerFactory.SampleRate * 1
               * sizeof(char) * audioCapturerFactory.Channel) / 1000;
            // Ten milliseconds of audio; at 16000 Hz mono this is 320 bytes.
            this._chunkSize = _ramLength * 10;
            this._miceDeviceIndex = miceDeviceIndex;
            this._speakerIndex = speakerDeviceIndex;
            this._chanelCount = this._capturerFactory.Channel;
            this.InitializeAec();
        }

        private void InitializeAec()
        {
            // Packs the format into one value as rate in the upper 16 bits, bits per sample in
            // bits 8 to 15 and channel count in the low byte; e.g. 16000 Hz, 16-bit, mono gives
            // (16000 << 16) + (16 << 8) + 1. A rate above 65535 overflows the uint's top bits.
            AudioAecSetSoundDevices(this._speakerIndex, this._miceDeviceIndex, (uint)((this._capturerFactory.SampleRate << 16) + (this._capturerFactory.BitsPerSample << 8) + this._capturerFactory.Channel));

            // The delegates are kept in fields so the garbage collector does not reclaim them
            // while the native engine still holds their function pointers; a collected delegate
            // would crash the callback.
            this._readCallback = this.ReadCapturedData;
            this._processedCallback = this.HandleProcessedAudio;
            // Devices and format must be set before init, since init starts from the current
            // device choice.
            AudioAecInit(this._readCallback, this._processedCallback);
        
        }

        public void PushSamples(byte[] data)
        {
        }

        public byte[] PullSamples()
        {
            return null;
        }

        /// <summary>
        /// Called by the native engine, which asks for up to s bytes at p; the data is taken from
        /// the captured-audio ring buffer, as much as it holds.
        /// </summary>
        void ReadCapturedData(IntPtr p, ref int s)
        {
            _oriBufferQueue.ReadAsPossible(p, s);
        }

        public AudioSession GetStatus()
        {
            return null;
        }

        public bool Mute
        {
            get { return _mute; }
            set { _mute = value; }
        }
        public int SpeakerIndex
        {
            get { return _speakerIndex; }
            // Changing this after construction does not reach the engine, which was given the
            // devices once during initialization.
            set { _speakerIndex = value; }
        }

        public int MicrophoneDeviceIndex
        {
            get { return _miceDeviceIndex; }
            set { _miceDeviceIndex = value; }
        }

        public AudioInputMode GetInputMode()
        {
            return _audioMode;
        }
        public void SetInputMode(AudioInputMode value)
        {
            _audioMode = value;
        }
        public float GetGain()
        {
            return this._voiceThreshold;
        }
        public void SetGain(float value)
        {
            this._voiceThreshold = value;
        }
        public bool OutputAudio
        {
            get { return this._outAudio; }
            set { this._outAudio = value; }
        }
       
        public bool GetAecEnabled()
        {
            return this._isEERunning;
        }
        public bool GetIsCapturing()
        {
            return this._isRunning;
        }
        public void StartCapture()
        {
            // Starting while already running first stops the engine, so the native start is never
            // issued twice without a stop between.
            if (this._isRunning)
            {
                this.Flush();
              
            }
            this._isRunning = true;
            AudioAecStart();
            this._isEERunning = true;
        }
        private void HandleProcessedAudio(byte[] data)
        {
        }
        public void Flush()
        {
            
            // Stops the native engine and clears both running flags, so GetIsCapturing and
            // GetAecEnabled report false afterwards.
            AudioAecStop();
            this._isEERunning = false;
            this._isRunning = false;
        }
        public void Reset()
        {
            // Shuts down the native engine; the flags are left as they are, and a new engine needs
            // InitializeAec again.
            AudioAecExit();
        }
        public void Dispose()
        {
        }
    }
}
