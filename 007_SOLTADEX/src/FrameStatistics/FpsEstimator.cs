/*
 * Keeps a pair of decoded and total frame counts together with a frame size, derives the
 * decoded-to-total ratio and formats all four values through a localized format string. A second,
 * separate class is a plain mutable holder for a camera's video size, output flag and machine
 * type.
 */
using System.Drawing;
using App.Localization;

namespace FrameStatistics
{
    internal class FrameTally
    {
        private int _decodedCount;
        private int _totalCount;
        /// <summary>
        /// Not set by the constructor, so it stays Size.Empty (0 x 0) until SetFrameSize is called.
        /// </summary>
        private System.Drawing.Size _frameSize;

        public FrameTally(int decodedCount, int totalCount)
        {
            _decodedCount = decodedCount;
            _totalCount = totalCount;
        }

        public int GetDecodedCount()
        {
            return _decodedCount;
        }

        public void SetDecodedCount(int count)
        {
            _decodedCount = count;
        }

        public int GetTotalCount()
        {
            return _totalCount;
        }

        public void SetTotalCount(int count)
        {
            _totalCount = count;
        }

        public System.Drawing.Size GetFrameSize()
        {
            return _frameSize;
        }

        public void SetFrameSize(System.Drawing.Size size)
        {
            _frameSize = size;
        }

        /// <summary>
        /// Both counts are cast to float, so a zero total gives Infinity or NaN rather than an
        /// exception; for example, 24 decoded of 30 total gives 0.8.
        /// </summary>
        public float ComputeRatio()
        {
            return (float)GetDecodedCount() / (float)GetTotalCount();
        }

        public override string ToString()
        {
            // The resource string is used as a composite format with four arguments in this order:
            // decoded count, total count, frame width and frame height.
            return string.Format(ResourceStringLoader.LoadResourceString(21716), GetDecodedCount(), GetTotalCount(), GetFrameSize().Width, GetFrameSize().Height);
        }
    }
}

namespace SOLTADEX.Passive.Video
{
    /// <summary>
    /// The two-argument constructor leaves MachineType at its default value, and the parameterless
    /// one leaves every field at its default.
    /// </summary>
    public class CameraInfoContract
    {
        private System.Drawing.Size _video_size;
        private bool _output;
        private MachineType _machine_type; 

        public CameraInfoContract() { }

        public CameraInfoContract(Size videoSize, bool output)
        {
            _video_size = videoSize;
            _output = output;
        }

        public Size VideoSize
        {
            get => _video_size;
            set => _video_size = value;
        }
        public bool Output
        {
            get => _output;
            set => _output = value;
        }
        public MachineType MachineType
        {
            get => _machine_type; set => _machine_type = value;
        }
    }
}
