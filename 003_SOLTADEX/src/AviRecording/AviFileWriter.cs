/*
 * Writes an AVI file with one video stream and, when an audio configuration is given, one audio
 * stream, through a set of native calls. The constructor opens the file, creates each stream, sets
 * its format and allocates one unmanaged buffer per stream. The write methods copy managed bytes
 * into that buffer and append them at a running index. Close frees the buffers, then releases the
 * streams, then the file. Writes and Close share one lock, and a zeroed buffer pointer is what
 * makes a write after Close do nothing.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace AviRecording
{
    internal class AviFileWriter
    {
        /// <summary>
        /// Native file handle; 0 means not open, which Close uses to skip releasing it.
        /// </summary>
        private int aviFile = 0;
        private int videoFrameIndex = 0;
        private IntPtr videoStream = IntPtr.Zero;
        private IntPtr videoBuffer = IntPtr.Zero;
        private int audioSampleIndex = 0;
        private IntPtr audioStream = IntPtr.Zero;
        private IntPtr audioBuffer = IntPtr.Zero;
        /// <summary>
        /// Serializes the writes with each other and with Close, so no write can use a buffer that
        /// Close is freeing.
        /// </summary>
        private object locker = new object();

        public AviFileWriter(string fileName, Size videoSize, int frameRate)
            : this(fileName, videoSize, frameRate, null)
        {
        }

        public AviFileWriter(string fileName, Size videoSize, int frameRate, bn2s75lerAh2TgTI0Hs.JuKKN5l1V5CAZl84eE4 audioConfig)
        {
            int codecSetting = fu7B9ElMN0c1uMWejDV.qxIrNslf0MjwJTMSENp.MOMuxrMuf;
            HgMyfGlyGw0S5Qfml2B.cy videoStreamInfo = HgMyfGlyGw0S5Qfml2B.cy.OtKNKZQsx(fileName, videoSize, frameRate, codecSetting);
            soAKMYlgir0wwlYbsPR.dy videoFormat = soAKMYlgir0wwlYbsPR.dy.OtKNKZQsx(videoSize);
            videoFormat.Ks1Kf4CL3 = 0x64697678;
            // The buffer size comes from the video format, so every frame passed to
            // WriteVideoFrame must be no longer than this.
            this.videoBuffer = Marshal.AllocHGlobal(videoFormat.cVOXisn0G);
            // This static call runs before the file is opened; Close makes a separate static call
            // at its end, with no handle, every time it runs.
            Vy2D1VlxWNSuoqfXqZd.XXoH21lHt7rSMKDgZ9j.OtKNKZQsx();

            // A nonzero result means the open failed; the code is appended to the exception text
            // so the native error can be read.
            int openResult = Vy2D1VlxWNSuoqfXqZd.XXoH21lHt7rSMKDgZ9j.aiw(ref this.aviFile, fileName, 0x1001, 0);
            if (openResult != 0)
            {
                throw new Exception(ResourceStrings.ev("RQByAHIAbwByACAAaQBuACAAQQBWAEkARgBpAGwAZQBPAHAAZQBuADoAIAA=") + openResult.ToString());
            }

            int result = Vy2D1VlxWNSuoqfXqZd.XXoH21lHt7rSMKDgZ9j.dGFoTVAPZ(this.aviFile, out this.videoStream, ref videoStreamInfo);
            if (result != 0)
            {
                throw new Exception(ResourceStrings.ev("RQByAHIAbwByACAAaQBuACAAQQBWAEkARgBpAGwAZQBDAHIAZQBhAHQAZQBTAHQAcgBlAGEAbQAgAFYAaQBkAGUAbwA6ACAA") + result.ToString());
            }

            result = Vy2D1VlxWNSuoqfXqZd.XXoH21lHt7rSMKDgZ9j.uVHULEIHd(this.videoStream, 0, ref videoFormat, Marshal.SizeOf(videoFormat));
            if (result != 0)
            {
                throw new Exception(ResourceStrings.ev("RQByAHIAbwByACAAaQBuACAAQQBWAEkAUwB0AHIAZQBhAG0AUwBlAHQARgBvAHIAbQBhAHQAIABWAGkAZABlAG8AOgAgAA==") + result.ToString());
            }

            if (audioConfig != null)
            {
                MkkCZQliQpt2nV0B2Jf.dg audioFormat = audioConfig.I2dV9bfcE();
                HgMyfGlyGw0S5Qfml2B.cy audioStreamInfo = HgMyfGlyGw0S5Qfml2B.cy.sp(audioConfig.OtKNKZQsx());
                // The audio buffer and the audio stream info are both sized from the same
                // configuration value, so each block of samples must fit in that size.
                this.audioBuffer = Marshal.AllocHGlobal(audioConfig.OtKNKZQsx());

                result = Vy2D1VlxWNSuoqfXqZd.XXoH21lHt7rSMKDgZ9j.dGFoTVAPZ(this.aviFile, out this.audioStream, ref audioStreamInfo);
                if (result != 0)
                {
                    throw new Exception(ResourceStrings.ev("RQByAHIAbwByACAAaQBuACAAQQBWAEkARgBpAGwAZQBDAHIAZQBhAHQAZQBTAHQAcgBlAGEAbQAgAEEAdQBkAGkAbwA6ACAA") + result.ToString());
                }

                result = Vy2D1VlxWNSuoqfXqZd.XXoH21lHt7rSMKDgZ9j.aja(this.audioStream, 0, ref audioFormat, Marshal.SizeOf(audioFormat));
                if (result != 0)
                {
                    throw new Exception(ResourceStrings.ev("RQByAHIAbwByACAAaQBuACAAQQBWAEkAUwB0AHIAZQBhAG0AUwBlAHQARgBvAHIAbQBhAHQAIABBAHUAZABpAG8AOgAgAA==") + result.ToString());
                }
            }
        }

        public void WriteVideoFrame(byte[] frame)
        {
            lock (this.locker)
            {
                if (this.videoBuffer == IntPtr.Zero)
                {
                    return;
                }

                // Marshal.Copy throws on a null frame. The index is advanced only after the native
                // write succeeds, so a failed frame keeps its position for the next write.
                Marshal.Copy(frame, 0, this.videoBuffer, frame.Length);
                int result = Vy2D1VlxWNSuoqfXqZd.XXoH21lHt7rSMKDgZ9j.r4oPUeLmm(this.videoStream, this.videoFrameIndex, 1, this.videoBuffer, frame.Length, 0x10, 0, 0);
                if (result != 0)
                {
                    throw new Exception(ResourceStrings.ev("RQByAHIAbwByACAAaQBuACAAQQBWAEkAUwB0AHIAZQBhAG0AVwByAGkAdABlACAAVgBpAGQAZQBvADoAIAA=") + result.ToString());
                }
                this.videoFrameIndex++;
            }
        }

        public void WriteAudioSamples(byte[] samples)
        {
            lock (this.locker)
            {
                if (this.audioBuffer == IntPtr.Zero)
                {
                    return;
                }

                Marshal.Copy(samples, 0, this.audioBuffer, samples.Length);
                // Unlike video, the sample count passed here is the byte length, and the index
                // moves by the same amount; two 4096-byte blocks are written at positions 0 and
                // 4096.
                int result = Vy2D1VlxWNSuoqfXqZd.XXoH21lHt7rSMKDgZ9j.r4oPUeLmm(this.audioStream, this.audioSampleIndex, samples.Length, this.audioBuffer, samples.Length, 0x10, 0, 0);
                if (result != 0)
                {
                    throw new Exception(ResourceStrings.ev("RQByAHIAbwByACAAaQBuACAAQQBWAEkAUwB0AHIAZQBhAG0AVwByAGkAdABlACAAQQB1AGQAaQBvADoAIAA=") + result.ToString());
                }
                this.audioSampleIndex += samples.Length;
            }
        }

        public void Close()
        {
            lock (this.locker)
            {
                // Each resource is zeroed after release, so a second Close skips it; buffers go
                // first, then both streams, and the file handle last, after its streams.
                if (this.videoBuffer != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(this.videoBuffer);
                    this.videoBuffer = IntPtr.Zero;
                }
                if (this.audioBuffer != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(this.audioBuffer);
                    this.audioBuffer = IntPtr.Zero;
                }
                if (this.audioStream != IntPtr.Zero)
                {
                    Vy2D1VlxWNSuoqfXqZd.XXoH21lHt7rSMKDgZ9j.s8WS9YxcH(this.audioStream);
                    this.audioStream = IntPtr.Zero;
                }
                if (this.videoStream != IntPtr.Zero)
                {
                    Vy2D1VlxWNSuoqfXqZd.XXoH21lHt7rSMKDgZ9j.s8WS9YxcH(this.videoStream);
                    this.videoStream = IntPtr.Zero;
                }
                if (this.aviFile != 0)
                {
                    Vy2D1VlxWNSuoqfXqZd.XXoH21lHt7rSMKDgZ9j.JvdeVp7dY(this.aviFile);
                    this.aviFile = 0;
                }
                Vy2D1VlxWNSuoqfXqZd.XXoH21lHt7rSMKDgZ9j.JAxwTIuII();
            }
        }
    }
}
