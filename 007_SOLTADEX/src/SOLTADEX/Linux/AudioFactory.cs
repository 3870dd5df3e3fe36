using System;
using System.Runtime.InteropServices;
using ESBasic;
using SOLTADEX.Passive.OSPlatform;

namespace SOLTADEX.Linux
{
    /// <summary>
    /// The platform's audio: the native echo-cancelling device of libTelrorixMedia.so and its Speex
    /// codec (Audio.Encoding.SpeexEncoder, Audio.Decoding.SpeexDecoder).
    /// </summary>
    public class AudioFactory : IAudioFactory
    {
        public IAudioAEC CreateAudioAEC(int micIndex, int speakerIndex)
        {
            return new AudioAEC(micIndex, speakerIndex);
        }

        public SOLTADEX.Passive.OSPlatform.IAudioEncoder CreateEncoder(int sampleRate, int quality)
        {
            return new Audio.Encoding.SpeexEncoder(quality, sampleRate);
        }

        public IAudioDecoder CreateDecoder(int sampleRate)
        {
            return new Audio.Decoding.SpeexDecoder(sampleRate);
        }
    }

    /// <summary>
    /// The native device captures 20 ms blocks of 16 kHz mono PCM, raised as AudioCaptured, and asks
    /// for each block it plays, which the provider gives. The native device is one per process.
    /// </summary>
    internal class AudioAEC : IAudioAEC
    {
        private delegate void CaptureCallback(IntPtr szAudio, ref int nAudioLen, long nATimeStamp);

        private delegate void RenderCallback(IntPtr szAudio, ref int nAudioLen);

        [DllImport("libTelrorixMedia.so", CallingConvention = CallingConvention.Cdecl)]
        private static extern bool MyAudioAECSetSoundDevices(int p0, int p1, uint p2);

        [DllImport("libTelrorixMedia.so", CallingConvention = CallingConvention.Cdecl)]
        private static extern bool MyAudioAECInit(CaptureCallback p0, RenderCallback p1);

        [DllImport("libTelrorixMedia.so", CallingConvention = CallingConvention.Cdecl)]
        private static extern bool MyAudioAECStart();

        [DllImport("libTelrorixMedia.so", CallingConvention = CallingConvention.Cdecl)]
        private static extern bool MyAudioAECStop();

        [DllImport("libTelrorixMedia.so", CallingConvention = CallingConvention.Cdecl)]
        private static extern bool MyAudioAECExit();

        private int micIndex;
        private int speakerIndex;
        private IAudioProvider provider;
        // Kept in fields so the delegates live as long as the native side holds them.
        private CaptureCallback captureCallback;
        private RenderCallback renderCallback;

        public event CbGeneric<byte[]> AudioCaptured;

        public AudioAEC(int micIndex, int speakerIndex)
        {
            this.micIndex = micIndex;
            this.speakerIndex = speakerIndex;
            this.captureCallback = this.OnCaptured;
            this.renderCallback = this.OnRender;
        }

        public void Initialize(IAudioProvider provider)
        {
            this.provider = provider;
            // 16000 Hz, 16-bit, mono, packed as rate << 16 | bits << 8 | channels.
            MyAudioAECSetSoundDevices(this.micIndex, this.speakerIndex, (16000 << 16) + (16 << 8) + 1);
            MyAudioAECInit(this.captureCallback, this.renderCallback);
        }

        public void Start()
        {
            MyAudioAECStart();
        }

        public void Stop()
        {
            MyAudioAECStop();
        }

        public void Dispose()
        {
            MyAudioAECExit();
        }

        private void OnCaptured(IntPtr szAudio, ref int nAudioLen, long nATimeStamp)
        {
            byte[] pcm = new byte[nAudioLen];
            Marshal.Copy(szAudio, pcm, 0, nAudioLen);
            if (this.AudioCaptured != null)
            {
                this.AudioCaptured(pcm);
            }
        }

        private void OnRender(IntPtr szAudio, ref int nAudioLen)
        {
            byte[] pcm = this.provider.GetAudioToPlay();
            nAudioLen = Math.Min(nAudioLen, pcm.Length);
            Marshal.Copy(pcm, 0, szAudio, nAudioLen);
        }
    }
}
