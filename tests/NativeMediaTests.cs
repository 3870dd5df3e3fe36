using System;
using System.Drawing;
using System.Threading;
using CameraCapture;
using CaptureModel;
using ESBasic.Loggers;
using SOLTADEX.Passive.Core;
using Video.Encoding;
using Video.Native;
using Xunit;

namespace SOLTADEX.Tests
{
    // The native codecs are the stand-in in stubs/NativeMedia, loaded through SOLTADEX.dll.config.
    [Collection("Native Speex state")]
    public class NativeMediaTests
    {
        [Fact]
        public void SpeexCodec_EncodesAndDecodesOneFrame()
        {
            using (SpeexCodec codec = new SpeexCodec(8000, 8, CodecType.EncodeAndDecode))
            {
                byte[] pcm = new byte[320];
                for (int i = 0; i < 160; i++)
                {
                    BitConverter.GetBytes((short)(8000 * Math.Sin(i / 5.0))).CopyTo(pcm, i * 2);
                }
                byte[] encoded = codec.Encode(pcm);
                Assert.InRange(encoded.Length, 1, pcm.Length - 1);

                byte[] decoded = codec.Decode(encoded);
                Assert.Equal(pcm.Length, decoded.Length);
                for (int i = 0; i < 160; i++)
                {
                    Assert.InRange(BitConverter.ToInt16(decoded, i * 2) - BitConverter.ToInt16(pcm, i * 2), -400, 400);
                }

                Assert.Throws<ArgumentException>(() => codec.Encode(new byte[100]));
            }
            Assert.ThrowsAny<Exception>(() => new SpeexCodec(8000, 11, CodecType.EncodeOnly));
            using (SpeexCodec decodeOnly = new SpeexCodec(8000, 8, CodecType.DecodeOnly))
            {
                Assert.Null(decodeOnly.Encode(new byte[320]));
            }
        }

        [Fact]
        public void NativeVideoEncoder_EncodesAKeyFrameThatTheDecoderRestores()
        {
            Size size = new Size(8, 4);
            byte[] frame = new byte[8 * 4 * 4];
            for (int i = 0; i < frame.Length; i += 4)
            {
                frame[i] = 40; frame[i + 1] = 120; frame[i + 2] = 200; frame[i + 3] = 255;
            }
            using (NativeVideoEncoder encoder = new NativeVideoEncoder(new EmptyAgileLogger(), false, false, GpuType._Unknown, (FFMpegVCodecType)0, 10, size, 500000, 50, 20))
            {
                Assert.True(encoder.IsInitialized());
                EncodedResult raised = null;
                encoder.FrameEncoded += result => raised = result;

                EncodedResult encoded = encoder.Encode(frame, true);
                Assert.Same(encoded, raised);
                Assert.True(encoded.IsIFrame);

                IntPtr decoder = NativeCodecs.VideoDecoderOpen2(IntPtr.Zero, GpuType._Unknown, 0, size.Width, size.Height, 1, false, true);
                byte[] rgba = new byte[frame.Length];
                int length = rgba.Length;
                Assert.True(NativeCodecs.VideoDecodeToRGBA32(decoder, encoded.Data, encoded.Data.Length, rgba, ref length));
                NativeCodecs.VideoDecoderClose(decoder);
                Assert.Equal(frame.Length, length);
                for (int i = 0; i < frame.Length; i++)
                {
                    Assert.InRange(rgba[i] - frame[i], -4, 4);
                }

                encoder.QuantCoef = 30;
                Assert.Equal(30, encoder.QuantCoef);
                Assert.NotNull(encoder.EncodeYuv420p(new byte[8 * 4 * 3 / 2], false));
            }
        }
    
        [Fact]
        public void NativeVideoCapture_DeliversFramesOfTheSizeAsked()
        {
            NativeVideoCapture capture = new NativeVideoCapture();
            int length = 0;
            ManualResetEvent captured = new ManualResetEvent(false);
            capture.AddFrameHandler((data, len) => { length = len; captured.Set(); });
            Assert.Equal(CaptureStatus.Succeed, capture.Initialize(0, new Size(16, 8), 30));
            Assert.True(capture.Start());
            Assert.True(captured.WaitOne(5000));
            capture.Stop();
            capture.Close();
            Assert.Equal(16 * 8 * 4, length);

            NativeVideoCapture unusable = new NativeVideoCapture();
            Assert.Equal(CaptureStatus.Failed, unusable.Initialize(0, new Size(0, 0), 30));
            Assert.False(unusable.Start());
        }
    }
}
