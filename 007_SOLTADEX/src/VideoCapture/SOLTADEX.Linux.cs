/*
 * Wraps another video capturer and republishes its YUV420p frames, possibly reduced to a smaller
 * size taken from a fixed list of candidate tallies. AddSource and RemoveSource record an
 * aspect-adjusted width for each viewer id and raise a change flag. CheckSources, shaped as a
 * timer callback, then picks a candidate through SelectSource. When that candidate's size differs
 * from the current one, it swaps the candidate, reallocates the output buffer and raises
 * VideoSizeChanged. OnYuv420pCaptured decimates each incoming frame by the current candidate's
 * counts and raises Yuv420pCaptured, dropping frames while a swap is under way. Start, stop and
 * RGBA output pass straight through to the inner capturer.
 */
namespace VideoCapture {
    using System;
    using System.Drawing;
    using System.Threading;
    using ESBasic;
    using ESBasic.ObjectManagement.Managers;
    using FrameStatistics;
    using SOLTADEX.Passive.Core;
    internal class ScalingVideoCapturer : IVideoCapturer, IDisposable {
        /// <summary>
        /// Multiplier applied to each candidate's frame width in SelectSource when testing whether
        /// that candidate covers the widest request.
        /// </summary>
        private float scaleFactor;
        /// <summary>
        /// Full frame size of the inner capturer. It is the denominator of the AddSource ratios,
        /// the source dimensions given to the scaler, and the fallback size when no candidate is
        /// chosen.
        /// </summary>
        private System.Drawing.Size sourceSize;
        /// <summary>
        /// Candidate output sizes, scanned from the last entry back in SelectSource.
        /// </summary>
        private FrameTally[] sources;
        /// <summary>
        /// Width wanted by each registered viewer id. Only the largest entry matters when a
        /// candidate is chosen.
        /// </summary>
        private ObjectManager<string, int> requestedWidths;
        private Timer checkTimer;
        private IVideoCapturer innerCapturer;
        private System.Drawing.Size currentSize;
        private byte[] scaledBuffer;
        /// <summary>
        /// True only while CheckSources swaps the candidate and buffer. Volatile so the capture
        /// thread sees it and drops frames instead of scaling into a buffer being replaced.
        /// </summary>
        private volatile bool switching;
        private FrameTally currentSource;
        /// <summary>
        /// Set by AddSource and RemoveSource, and cleared by CheckSources only once it actually
        /// reselects.
        /// </summary>
        private volatile bool sourcesChanged;
        /// <summary>
        /// CheckSources will not reselect until five seconds have passed since this time.
        /// </summary>
        private DateTime lastCaptureTime;
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void MarkCaptureTime() {
            this.lastCaptureTime = DateTime.Now;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [System.Runtime.CompilerServices.SpecialName]
        public System.Drawing.Size GetSourceSize() {
            return this.sourceSize;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OnYuv420pCaptured(byte[] frame) {
            // Read once into a local so the ratio, counts and size used below all come from the
            // same candidate, even if CheckSources replaces the field meanwhile.
            FrameTally source = this.currentSource;
            bool skip = (this.switching || (source == null));
            if (skip) {
                return;
            }
            byte[] output = frame;
            // A ratio of exactly 1 forwards the inner frame untouched, with no copy.
            bool scale = (source.ComputeRatio() != 1F);
            if (scale) {
                // The candidate's decoded and total counts become the numerator and denominator of
                // the decimation. For example, 2 and 3 keep two of every three rows and columns.
                this.ScaleYuv420p(frame, this.sourceSize.Width, this.sourceSize.Height, source.GetDecodedCount(), source.GetTotalCount(), source.GetFrameSize().Width, source.GetFrameSize().Height, this.scaledBuffer);
                output = this.scaledBuffer;
            }
            CbGeneric<byte[]> handler = this.Yuv420pCaptured;
            if ((handler == null)) {
                return;
            }
            handler(output);
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void CheckSources(object state) {
            if (!this.sourcesChanged) {
                return;
            }
            // Returning here leaves sourcesChanged set, so the pending change is retried on a
            // later tick rather than lost.
            bool tooSoon = ((DateTime.Now - this.lastCaptureTime).TotalSeconds < 5);
            if (tooSoon) {
                return;
            }
            this.sourcesChanged = false;
            FrameTally source = this.SelectSource();
            // Only the frame size is compared, so a different candidate of the same size causes no
            // switch or event.
            bool unchanged = (this.currentSize == source.GetFrameSize());
            if (unchanged) {
                return;
            }
            // Frames arriving from here until the flag clears are dropped by OnYuv420pCaptured.
            this.switching = true;
            this.currentSource = source;
            this.currentSize = source.GetFrameSize();
            // YUV420p needs width*height luma bytes plus two quarter-size chroma planes, so
            // 640x360 gives 345600 bytes.
            this.scaledBuffer = new byte[(((this.currentSize.Width * this.currentSize.Height) * 3) / 2)];
            CbGeneric<System.Drawing.Size> handler = this.VideoSizeChanged;
            if ((handler != null)) {
                handler(this.currentSize);
            }
            // Holds the switching flag for 50 ms after listeners hear of the new size, before
            // frames flow again.
            Thread.Sleep(50);
            this.switching = false;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void Dispose() {
            // The body runs at most once, because the field is set to null right after disposal. A
            // second Dispose call does nothing.
            while ((this.checkTimer != default(Timer))) {
                this.checkTimer.Dispose();
                this.checkTimer = default(Timer);
            }
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void AddSource(string id, System.Drawing.Size size) {
            bool empty = (size == System.Drawing.Size.Empty);
            if (empty) {
                return;
            }
            // Reduces the request to a width matching the source's aspect. For example, with a
            // 1280x720 source, a 1280x360 request has width ratio 1 and height ratio 0.5, so the
            // stored width is 1280*0.5 = 640. A 640x480 request keeps 640.
            float widthRatio = ((float)(size.Width) / (float)(this.sourceSize.Width));
            float heightRatio = ((float)(size.Height) / (float)(this.sourceSize.Height));
            int width = size.Width;
            bool heightLimited = !(heightRatio >= widthRatio);
            if (heightLimited) {
                width = (int)((this.sourceSize.Width * heightRatio));
            }
            this.requestedWidths.Add(id, width);
            this.sourcesChanged = true;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void RemoveSource(string id) {
            this.requestedWidths.Remove(id);
            this.sourcesChanged = true;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public FrameTally SelectSource() {
            int maxWidth = 0;
            foreach (int width in this.requestedWidths.GetAllReadonly()) {
                // Works as an if statement: after one assignment the condition is false, so this
                // keeps the maximum requested width.
                for (
                ; width > maxWidth; 
                ) {
                    maxWidth = width;
                }
            }
            bool anyRequested = (maxWidth > 0);
            if (anyRequested) {
                // The first candidate from the end whose scaled width reaches the widest request
                // is returned.
                for (int index = (this.sources.Length - 1); index >= 0; index--) {
                    bool largeEnough = ((this.sources[index].GetFrameSize().Width * this.scaleFactor) >= maxWidth);
                    if (largeEnough) {
                        return this.sources[index];
                    }
                }
            }
            // With no requests, or no candidate wide enough, returns a fresh tally built from (1,
            // 1) and sized to the full source frame.
            FrameTally original = new FrameTally(1, 1);
            original.SetFrameSize(this.sourceSize);
            return original;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void StartVideo() {
            this.innerCapturer.StartVideo();
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void StopVideo() {
            this.innerCapturer.StopVideo();
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ChangeVideoSize(System.Drawing.Size size) {
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ChangeFrameRate(int frameRate) {
        }
        public System.Drawing.Size VideoSizeRevised {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                FrameTally source = this.currentSource;
                // Before any reselection there is no current candidate, so the full source size is
                // reported.
                return ((source != default(FrameTally)) ? source.GetFrameSize() : this.sourceSize);
            }
        }
        public event ESBasic.CbGeneric<System.Drawing.Size> VideoSizeChanged;
        public event ESBasic.CbGeneric<byte[], bool> VideoCaptured;
        public event ESBasic.CbGeneric<byte[]> Yuv420pCaptured;
        public event ESBasic.CbGeneric<Exception> VideoError;
        public bool IsEncodedVideoData {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return false;
            }
        }
        public bool IsVideoCapturing {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return this.innerCapturer.IsVideoCapturing;
            }
        }
        public bool OutputRGBA {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return this.innerCapturer.OutputRGBA;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set {
                this.innerCapturer.OutputRGBA = value;
            }
        }
        public bool SupportOutputYuv420p {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return true;
            }
        }
        /// <summary>
        /// Decimates a planar YUV420p frame by copying, out of every denominator rows and columns,
        /// the first numerator of them. Luma is processed first, then the U and V planes at half
        /// resolution, each laid out after the luma plane.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool ScaleYuv420p(byte[] source, int sourceWidth, int sourceHeight, int numerator, int denominator, int targetWidth, int targetHeight, byte[] target) {
            int targetLumaSize = (targetWidth * targetHeight);
            int sourceRow = 0;
            for (int targetRow = 0; (targetRow < targetHeight); targetRow++) {
                // Maps a target row to a source row. With numerator 2 and denominator 3, target
                // rows 0, 1, 2, 3 read source rows 0, 1, 3, 4.
                int wantedRow = (((targetRow / numerator) * denominator) + (targetRow % numerator));
                // Steps sourceRow forward to the mapped row. Each mapping is at least one past the
                // previous one, so this only moves forward.
                while (sourceRow != wantedRow) {
                    sourceRow++;
                }
                for (int column = 0; (column < targetWidth); column += numerator) {
                    // Stops a row's copying once the next chunk's end would reach or pass the end
                    // of the target luma plane.
                    bool overflow = ((((targetWidth * targetRow) + column) + numerator) >= targetLumaSize);
                    if (overflow) {
                        break;
                    }
                    // Copies numerator bytes at once. Target column c reads from source column
                    // c*denominator/numerator, so with 2 of 3, column 2 reads source columns 3 and
                    // 4.
                    System.Buffer.BlockCopy(source, ((sourceWidth * sourceRow) + ((column * denominator) / numerator)), target, ((targetWidth * targetRow) + column), numerator);
                }
                sourceRow++;
            }
            // Source U starts after width*height luma bytes, and V starts a quarter of that
            // further on. For 1280x720, these are 921600 and 1152000.
            int sourceUOffset = (sourceWidth * sourceHeight);
            int sourceVOffset = ((sourceWidth * sourceHeight) + ((sourceWidth * sourceHeight) / 4));
            int targetUOffset = targetLumaSize;
            int targetVOffset = (targetLumaSize + (targetLumaSize / 4));
            int sourceChromaRow = 0;
            for (int targetChromaRow = 0; (targetChromaRow < (targetHeight / 2)); targetChromaRow++) {
                int wantedRow = (((targetChromaRow / numerator) * denominator) + (targetChromaRow % numerator));
                while (sourceChromaRow != wantedRow) {
                    sourceChromaRow++;
                }
                for (int column = 0; (column < (targetWidth / 2)); column += numerator) {
                    // The same guard as for luma, measured against the size of one quarter-size
                    // chroma plane.
                    bool overflow = (((((targetWidth / 2) * targetChromaRow) + column) + numerator) >= (targetLumaSize / 4));
                    if (overflow) {
                        break;
                    }
                    System.Buffer.BlockCopy(source, (((sourceWidth / 2) * sourceChromaRow) + (((column * denominator) / numerator) + sourceUOffset)), target, ((((targetWidth / 2) * targetChromaRow) + column) + targetUOffset), numerator);
                    System.Buffer.BlockCopy(source, (((sourceWidth / 2) * sourceChromaRow) + (((column * denominator) / numerator) + sourceVOffset)), target, ((((targetWidth / 2) * targetChromaRow) + column) + targetVOffset), numerator);
                }
                sourceChromaRow++;
            }
            return true;
        }
        /// <summary>
        /// Performs the same row and column mapping one byte at a time for NV12, where a single
        /// interleaved UV plane follows the luma plane.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool ScaleNv12(byte[] source, int sourceWidth, int sourceHeight, int numerator, int denominator, int targetWidth, int targetHeight, byte[] target) {
            int targetLumaSize = (targetWidth * targetHeight);
            for (int row = 0; (row < targetHeight); row++) {
                int sourceRow = (((row / numerator) * denominator) + (row % numerator));
                for (int column = 0; (column < targetWidth); column++) {
                    int sourceColumn = (((column / numerator) * denominator) + (column % numerator));
                    target[((targetWidth * row) + column)] = source[((sourceWidth * sourceRow) + sourceColumn)];
                }
            }
            int sourceChromaOffset = (sourceWidth * sourceHeight);
            int targetChromaOffset = targetLumaSize;
            for (int row = 0; (row < (targetHeight / 2)); row++) {
                int sourceRow = (((row / numerator) * denominator) + (row % numerator));
                for (int column = 0; (column < (targetWidth / 2)); column++) {
                    int sourceColumn = (((column / numerator) * denominator) + (column % numerator));
                    // Each chroma sample is a U,V byte pair, so offsets are doubled and both bytes
                    // of the pair are copied.
                    target[(targetChromaOffset + ((((targetWidth / 2) * row) + column) * 2))] = source[(sourceChromaOffset + ((((sourceWidth / 2) * sourceRow) + sourceColumn) * 2))];
                    target[((targetChromaOffset + ((((targetWidth / 2) * row) + column) * 2)) + 1)] = source[((sourceChromaOffset + ((((sourceWidth / 2) * sourceRow) + sourceColumn) * 2)) + 1)];
                }
            }
            return true;
        }
    }
}
