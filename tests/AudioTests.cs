using System;
using System.Collections.Generic;
using System.Threading;
using AdaptiveBuffering;
using Audio.Encoding;
using AudioJitterBuffer;
using AudioEngineHost;
using ESBasic;
using Infrastructure;
using Queues;
using SOLTADEX.Engine.Audio;
using SOLTADEX.Passive.OSPlatform;
using Xunit;

namespace SOLTADEX.Tests
{
    // SpeexCodec keeps one global native state, so the tests that use it do not run side by side;
    // the audio engine is one per process, which the server tests' sessions use, so they run alone.
    [CollectionDefinition("Native Speex state", DisableParallelization = true)]
    public class NativeSpeexState
    {
    }

    [Collection("Native Speex state")]
    public class AudioTests
    {
        // Decoders that hand back what they get, so the jitter buffer's own rules are what is seen.
        private class PassThroughAudioFactory : IAudioFactory
        {
            public IAudioAEC Aec;
            public IAudioAEC CreateAudioAEC(int micIndex, int speakerIndex) { return this.Aec; }
            public SOLTADEX.Passive.OSPlatform.IAudioEncoder CreateEncoder(int sampleRate, int quality) { return new EmptyAudioEncoder(); }
            public IAudioDecoder CreateDecoder(int sampleRate) { return new EmptyAudioDecoder(); }
        }

        [Fact]
        public void SpeexEncoder_EncodesA20msFrameThatSpeexCodecRestores()
        {
            byte[] pcm = new byte[640];
            for (int i = 0; i < 320; i++)
            {
                BitConverter.GetBytes((short)(8000 * Math.Sin(2 * Math.PI * 440 * i / 16000))).CopyTo(pcm, i * 2);
            }
            SpeexEncoder encoder = new SpeexEncoder(8, 16000);
            byte[] encoded = encoder.Encode(pcm);
            Assert.InRange(encoded.Length, 1, pcm.Length - 1);
            Assert.Throws<ArgumentException>(() => encoder.Encode(new byte[320]));

            using (SpeexCodec codec = new SpeexCodec(16000, 8, CodecType.DecodeOnly))
            {
                byte[] decoded = codec.Decode(encoded);
                Assert.Equal(pcm.Length, decoded.Length);
                for (int i = 0; i < 320; i++)
                {
                    Assert.InRange(BitConverter.ToInt16(decoded, i * 2) - BitConverter.ToInt16(pcm, i * 2), -400, 400);
                }
            }

            encoder.Dispose();
            Assert.True(encoder.IsDisposed);
            Assert.Null(encoder.Encode(pcm));
        }

        // An echo-cancelling device whose capture the test raises, keeping the provider of the audio to play.
        private class TestAec : IAudioAEC
        {
            public event CbGeneric<byte[]> AudioCaptured;
            public IAudioProvider Provider;
            public bool Started;
            public void Initialize(IAudioProvider provider) { this.Provider = provider; }
            public void Start() { this.Started = true; }
            public void Stop() { this.Started = false; }
            public void Dispose() { }
            public void Capture(byte[] pcm) { this.AudioCaptured(pcm); }
        }

        [Fact]
        public void AudioEngine_RunsWhileGuestsListenPacksCapturedPcmAndPlaysWhatItsMixerGets()
        {
            TestAec aec = new TestAec();
            AudioEngine engine = AudioEngine.GetOrCreate(new PassThroughAudioFactory { Aec = aec }, 0, 0, null);
            try
            {
                byte[] package = null;
                ManualResetEvent packed = new ManualResetEvent(false);
                engine.GetPipeline().AudioCaptured += p => { package = p; packed.Set(); };
                Assert.False(aec.Started);
                engine.SetUsers(1);
                Assert.True(aec.Started && engine.GetPipeline().IsConnected());

                byte[] pcm = new byte[640];
                for (int i = 0; i < pcm.Length; i++)
                {
                    pcm[i] = (byte)(i * 7);
                }
                aec.Capture(pcm);
                Assert.True(packed.WaitOne(5000));
                Assert.Equal(new List<byte[]> { pcm }, ObjectSerializer.DefaultSerializer().Deserialize<AudioFrameBufferContract>(package, 0).FrameList);

                // What a guest sends back is mixed into the audio the device plays; muted, silence.
                engine.GetPipeline().GetMixer().PushFrame("aa01", package);
                Assert.Equal(pcm, aec.Provider.GetAudioToPlay());
                engine.GetPipeline().GetMixer().PushFrame("aa01", package);
                engine.GetPipeline().Mute = true;
                Assert.Equal(new byte[640], aec.Provider.GetAudioToPlay());

                engine.SetUsers(0);
                Assert.False(aec.Started);
            }
            finally
            {
                engine.Dispose();
            }
        }

        [Fact]
        public void JitterBuffer_KeepsOrderAndDepthFillsLossWithSilenceAndShrinksWhenSteady()
        {
            JitterBuffer buffer = new JitterBuffer(new PassThroughAudioFactory(), "aa01", 16000, 5);
            List<string> underruns = new List<string>();
            List<byte[]> received = new List<byte[]>();
            buffer.BufferUnderrun += name => underruns.Add(name);
            buffer.FrameReceived += (name, frame) => received.Add(frame);

            // Order, and a lost packet kept in its place as silence.
            buffer.PushFrame(new byte[] { 1 });
            buffer.PushFrame(null);
            buffer.PushFrame(new byte[] { 2 });
            Assert.Equal(3, received.Count);
            byte[] frame;
            Assert.True(buffer.TryPullFrame(out frame));
            Assert.Equal(new byte[] { 1 }, frame);
            Assert.True(buffer.TryPullFrame(out frame));
            Assert.Same(JitterBuffer.SilenceFrame, frame);
            Assert.True(buffer.TryPullFrame(out frame));
            Assert.Equal(new byte[] { 2 }, frame);
            Assert.Equal(new[] { "aa01" }, underruns);
            Assert.False(buffer.TryPullFrame(out frame));
            Assert.Single(underruns);

            // Depth: past its capacity the buffer drops the oldest frames.
            int capacity = buffer.GetCapacity();
            for (int i = 0; i < capacity + 5; i++)
            {
                buffer.PushFrame(new byte[] { (byte)i });
            }
            Assert.Equal(capacity, buffer.GetFrameCount());
            Assert.True(buffer.TryPullFrame(out frame));
            Assert.Equal(new byte[] { 5 }, frame);

            // Fully muted packets are dropped.
            buffer.Clear();
            buffer.BufferMode = JitterBufferMode.MuteFully;
            buffer.PushFrame(new byte[] { 9 });
            Assert.Equal(0, buffer.GetFrameCount());

            // Steady arrivals: the capacity steps down toward the smallest, at most a fifth at a time.
            int status = 0;
            buffer.BufferStatus += (name, size, count) => status = size;
            for (int i = 0; i < 10; i++)
            {
                buffer.RecordArrival();
            }
            buffer.AdjustDelay();
            Assert.Equal(30, capacity);
            Assert.Equal(20, buffer.GetCapacity());   // 30 less a fifth is 24, rounded down to a multiple of 5
            Assert.Equal(buffer.GetCapacity(), status);
        }

        [Fact]
        public void SpectrumAnalyzer_GivesA20msImpulseTheLevelOfItsFlatSpectrum()
        {
            // 320 samples, not a power of two: the mixer's loudest-speaker strategies rank such frames.
            byte[] frame = new byte[640];
            frame[0] = 1;
            Assert.Equal(0, AudioSpectrumAnalysis.SpectrumAnalyzer.AverageSpectrumLevel(frame));
        }

        [Fact]
        public void AdaptiveBuffer_GrowsByHalfWhenTooFewFramesArriveAndKeepsItsSizeWhenNoneDo()
        {
            // 20 frames a package over a 10 s span: fewer than 30 arrivals is a poor link.
            AdaptiveBuffer buffer = new AdaptiveBuffer("aa01", 20, 10);
            List<int> sizes = new List<int>();
            buffer.BufferDepthChanged += (id, size, count) => sizes.Add(size);

            buffer.AdjustBufferSize();
            Assert.Equal(90, buffer.Size);

            buffer.EnqueueFrame(new byte[] { 1 });
            buffer.RecordFrameArrival();
            buffer.RecordFrameArrival();
            buffer.AdjustBufferSize();
            Assert.Equal(135, buffer.Size);
            Assert.Equal(new List<int> { 135 }, sizes);

            byte[] frame;
            Assert.True(buffer.TryDequeueFrame(out frame));
            Assert.Equal(new byte[] { 1 }, frame);
        }

        [Fact]
        public void WorkQueue_HandlesItemsInOrderUntilStopped()
        {
            List<string> handled = new List<string>();
            ManualResetEvent third = new ManualResetEvent(false);
            WorkQueue<string> queue = new WorkQueue<string>(item =>
            {
                lock (handled)
                {
                    handled.Add(item);
                }
                if (item == "c")
                {
                    third.Set();
                }
            }, 10, 5);
            queue.Enqueue("a");
            queue.Enqueue("b");
            queue.Enqueue("c");
            queue.Start();
            Assert.True(third.WaitOne(5000));
            Assert.Equal(new[] { "a", "b", "c" }, handled);

            queue.Stop();
            Thread.Sleep(50);
            queue.Enqueue("d");
            Thread.Sleep(100);
            lock (handled)
            {
                Assert.Equal(3, handled.Count);
            }
        }

        [Fact]
        public void SoundDevice_ListsCaptureAndPlaybackDevicesInIndexOrder()
        {
            string[] pcm = { "00-00: ALC892 Analog : ALC892 Analog : playback 1 : capture 1", "00-01: ALC892 Digital : ALC892 Digital : playback 1", "01-00: USB Audio : USB Audio : capture 1" };
            Assert.Equal(new[] { "ALC892 Analog", "USB Audio" }, SOLTADEX.Windows.SoundDevice.ReadAlsaDeviceNames(pcm, true));
            Assert.Equal(new[] { "ALC892 Analog", "ALC892 Digital" }, SOLTADEX.Windows.SoundDevice.ReadAlsaDeviceNames(pcm, false));

            // This machine's own devices, whatever they are: listed by index, a sound card when any.
            List<SOLTADEX.Passive.MicrophoneInformation> microphones = SOLTADEX.Windows.SoundDevice.GetMicrophones();
            List<SOLTADEX.Passive.SpeakerInformation> speakers = SOLTADEX.Windows.SoundDevice.GetSpeakers();
            for (int i = 0; i < microphones.Count; i++)
            {
                Assert.Equal(i, microphones[i].Index);
            }
            Assert.Equal(microphones.Count > 0 || speakers.Count > 0, SOLTADEX.Windows.SoundDevice.IsSoundCardInstalled());
        }
    }
}
