using System;
using SOLTADEX.Passive.OSPlatform;
using System.Drawing;
using ESBasic;
using ESBasic.ObjectManagement;
using ESBasic.Loggers;

namespace VideoStreaming
{
    internal class VideoEncodePipeline : CaptureEngine, IDisposable
    {
        private FramePolicyBase framePolicy;

        private volatile bool disposed;
        private RecordingOptions options;
        private IVideoEncoder videoEncoder;
        private IVideoFactory videoFactory;
        private int createdTickCount = System.Environment.TickCount;
        private int frameInterval;
        private event CbGeneric<CaptureEngine, DataBuffer> RawFrameCaptured = delegate { };

        public event CbGeneric<CaptureEngine, DataBuffer, bool> VideoCaptured;
        public event CbGeneric<CaptureEngine, System.Exception> VideoError = delegate { };
        public event CbGeneric<CaptureEngine, Size> VideoSizeChanged = delegate { };

        public void AddRawFrameHandler(CbGeneric<CaptureEngine, DataBuffer> handler)
        {
            this.RawFrameCaptured += handler;
        }

        public void RemoveRawFrameHandler(CbGeneric<CaptureEngine, DataBuffer> handler)
        {
            this.RawFrameCaptured -= handler;
        }

        private IVideoCapturer videoCapturer;
        public IVideoCapturer GetVideoCapturer() { return this.videoCapturer; }
        private int quantCoef;
        public int GetQuantCoef()
        {
            if (videoEncoder != null)
                return videoEncoder.QuantCoef;
            else
                return this.quantCoef;
        }
        public void SetQuantCoef(int value)
        {
            if (videoEncoder != null)
            {
                videoEncoder.QuantCoef = value;
                // Read back so the stored value matches what the encoder actually accepted.
                this.quantCoef = videoEncoder.QuantCoef;
            }
            else
                this.quantCoef = value;
        }
        public Size VideoSizeRevised
        {
            get { return videoCapturer.VideoSizeRevised; }
        }
        public bool IsCapturing { get { return videoCapturer.IsVideoCapturing; } }
        private void OnVideoSizeChanged(Size videoSize)
        {
            if (videoEncoder != null)
            {
                // The encoder is rebuilt for the new size only while one exists, that is, between
                // Start and Stop.
                videoEncoder.Dispose();
                videoEncoder = videoFactory.CreateVideoEncoder(videoSize);
                videoEncoder.FrameEncoded += new CbGeneric<EncodedResult>(OnFrameEncoded);
                VideoSizeChanged(this, videoSize);
            }
        }

        private void OnVideoError(System.Exception ex)
        {
            VideoError(this, ex);
        }

        private DateTime statStartTime;
        private int capturedCount = 0;
        private int discardedCount = 0;
        private event CbGeneric<int, int> frameDiscarded;
        public event CbGeneric<int, int> FrameDiscarded
        {
            add { this.frameDiscarded += value; }
            remove { this.frameDiscarded -= value; }
        }
        private DateTime lastFrameTime;
        private int lastEncodeElapsed = 0;
        private void HandleCapturedFrame(byte[] frame, bool isKeyFrame)
        {
            if (!videoCapturer.IsEncodedVideoData)
            {
                System.TimeSpan sinceLast = System.DateTime.Now - lastFrameTime;
                // Raw frames arriving within 80% of the frame interval since the last accepted
                // frame are skipped; with a 40 ms interval, anything under 32 ms is dropped. A
                // zero or negative gap, such as after a clock change, is let through.
                if (sinceLast.TotalMilliseconds > 0 && sinceLast.TotalMilliseconds <= this.frameInterval * 0.8)
                {
                    return;
                }
                RawFrameCaptured(this, new DataBuffer(frame));
            }
            EncodeAndEnqueue(frame, isKeyFrame);
        }

        private CircleQueue<Parameter<DataBuffer, bool>> frameQueue = new CircleQueue<Parameter<DataBuffer, bool>>(3);

        private void EncodeAndEnqueue(byte[] frame, bool isKeyFrame)
        {
            System.TimeSpan ts = System.DateTime.Now - statStartTime;
            // Every 10 seconds the captured and discarded counts are reported and then reset, so
            // each report covers one window only.
            if (ts.TotalSeconds >= 10)
            {
                if (frameDiscarded != null) frameDiscarded(capturedCount, discardedCount);
                statStartTime = System.DateTime.Now;
                capturedCount = 0;
                discardedCount = 0;
            }

            // This is stamped before the drop checks below, so the throttle above measures from
            // the last frame that reached this point, even if that frame was then discarded.
            lastFrameTime = System.DateTime.Now;
            capturedCount++;
            bool keyFrame = isKeyFrame;
            DataBuffer buffer = new DataBuffer(frame);
            if (videoCapturer.IsEncodedVideoData)
            {
                // A pre-encoded key frame clears the queue so that older frames depending on
                // earlier references are discarded and sending resumes from this key frame.
                if (keyFrame)
                {
                    this.frameQueue.Clear();
                }
            }
            else
            {
                // Raw frames are dropped once two items are waiting, which keeps the three-slot
                // queue short and bounds latency instead of letting stale frames pile up.
                if (this.frameQueue.Count >= 2 || this.frameQueue.Full)
                {
                    discardedCount++;
                    return;
                }

                if (!this.framePolicy.R15x7hlhgMK())
                {
                    discardedCount++;
                    return;
                }

                if (videoEncoder != null)
                {
                    System.DateTime encodeStart = System.DateTime.Now;
                    byte quant = 0;
                    buffer = videoEncoder.Encode(frame, keyFrameRequested, out keyFrame, out quant);
                    this.lastEncodeElapsed = (int)(System.DateTime.Now - encodeStart).TotalMilliseconds;
                    // The request is cleared only after an encode call has actually consumed it;
                    // frames dropped earlier leave it pending.
                    if (keyFrameRequested)
                    {
                        keyFrameRequested = false;
                    }
                }
            }

            // The encoder may return null when its output arrives through FrameEncoded instead;
            // nothing is queued here in that case.
            if (buffer != null)
            {
                this.frameQueue.Enqueue(new Parameter<DataBuffer, bool>(buffer, keyFrame));
            }
        }

        private volatile bool keyFrameRequested;
        public void RequestKeyFrame()
        {
            keyFrameRequested = true;
        }
        private void DispatchLoop()
        {
            for (; ; )
            {
                if (disposed) { break; }
                Parameter<DataBuffer, bool> item = frameQueue.Dequeue();
                // When the queue is empty, the loop polls every 5 ms.
                if (item == null) { System.Threading.Thread.Sleep(5); continue; }
                try
                {
                    // Exceptions from subscribers are swallowed so that one failing handler cannot
                    // stop the dispatch loop.
                    VideoCaptured(this, item.Arg1, item.Arg2);
                }
                catch
                { }
            }
        }

        public void Start()
        {
            // Clearing the queue here prevents frames left over from a previous session from being
            // sent.
            frameQueue.Clear();
            videoEncoder = videoFactory.CreateVideoEncoder(videoCapturer.VideoSizeRevised);
            videoEncoder.FrameEncoded += new CbGeneric<EncodedResult>(OnFrameEncoded);
            videoCapturer.StartVideo();
        }

        private void OnFrameEncoded(EncodedResult result)
        {
            // Asynchronous encoder output goes into the same queue without the queue-length check
            // used for raw frames.
            this.frameQueue.Enqueue(new Parameter<DataBuffer, bool>(result.Data, result.IsIFrame));
        }

        public void Stop()
        {
            frameQueue.Clear();
            videoCapturer.StopVideo();

            if (videoEncoder != null)
            {
                videoEncoder.Dispose();
                videoEncoder = null;
            }
        }

        public void StopAsync()
        {
            System.Threading.Tasks.Task.Run(() => this.Stop());
        }

        public void Dispose()
        {
            while (true)
            {
                // The flag is set before Stop so the dispatch loop exits on its next pass.
                this.disposed = true;
                Stop();
                videoCapturer.Dispose();
                break;
            }
        }
    }
}
