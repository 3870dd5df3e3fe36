/*
 * Routes mixed PCM frames to the sound card through two two-input mixers built with the shared
 * SignalProcesser buffer length. The listen mixer's output is played straight through the
 * WaveOutManager. The monitor mixer's output is queued in a circular queue that feeds the same
 * WaveOutManager, and is then passed to AudioMixed subscribers. Initialize must run before any
 * mixing, since it creates both mixers, wires their Mixed events and sets up the queue.
 */
using System;
using ESBasic;
using ESBasic.ObjectManagement;
using Mixing;

namespace SOLTADEX.Passive.Audio
{
    /// <summary>
    /// 音频输入输出混合器，将输入流和部分处理操作后，立刻输出。
    /// </summary>
    public class AudioInOutMixer : IDisposable
    {
        private IMultimediaManager multimediaManager;
        private AudioMixer listenMixer;
        private AudioMixer monitorMixer;


        private CbGeneric<byte[]> audioMixed;
        private CircleQueue<byte[]> circleQueue;

        public event CbGeneric<byte[]> AudioMixed
        {
            add { this.audioMixed += value; }
            remove { this.audioMixed -= value; }
        }

        /// <summary>
        /// initialize the instance
        /// </summary>
        public void Initialize(IMultimediaManager mgr)
        {
            this.multimediaManager = mgr;
            this.listenMixer = new AudioMixer(2, SignalProcesser.bufferBytesLength, SignalProcesser.bufferBytesLength, 5000, "LISTEN_MIXER");
            this.listenMixer.Matrix.SetToDefaultMatrix_Vertical();
            this.monitorMixer = new AudioMixer(2, SignalProcesser.bufferBytesLength, SignalProcesser.bufferBytesLength, 5000, "MONITOR_MIXER");
            this.monitorMixer.Matrix.SetToDefaultMatrix_Vertical();
            this.listenMixer.Mixed += new CbGeneric<byte[]>(listenMixer_Mixed);
            this.monitorMixer.Mixed += new CbGeneric<byte[]>(monitorMixer_Mixed);

            // The queue's byte quota is twice one mixer buffer length.
            ByteBufferQuota bufferQuota = new ByteBufferQuota(SignalProcesser.bufferBytesLength * 2);
            this.circleQueue = new CircleQueue<byte[]>();
            this.circleQueue.AddDataReceiver(this.multimediaManager.DriverManager.WaveOutManager);
            this.circleQueue.AddBufferQuota(bufferQuota);
        }

        void listenMixer_Mixed(byte[] arg)
        {
            this.multimediaManager.DriverManager.WaveOutManager.PlayData(arg);
        }

        void monitorMixer_Mixed(byte[] arg)
        {
            this.circleQueue.Add(arg);
            if (this.audioMixed != null)
            {
                this.audioMixed(arg);
            }

        }

        public void Dispose()
        {
            // Disposing also disposes the manager handed to Initialize, so the caller must not
            // keep using it afterwards.
            this.multimediaManager.Dispose();
        }
    }
}
