using System.Collections.Generic;

namespace FrameMixing
{
    /// <summary>
    /// This class derives from AudioProcessorBase and adds a mix level and frame mixing over
    /// several frames.
    /// </summary>
    internal class FrameMixer : FgsfcKPxe2CMqeK0bXB.AudioProcessorBase
    {
        private float mixLevel;
        private double gain;
        /// <summary>
        /// This lock guards the mixing state shared between calls.
        /// </summary>
        private object locker;
        private double peak;

        public float MixLevel
        {
            get
            {
                return 0;
            }
            set
            {
            }
        }

        /// <summary>
        /// Takes one frame per source and returns a single frame.
        /// </summary>
        public byte[] MixFrames(IList<byte[]> frames)
        {
            return null;
        }

        public byte[] Transform(byte[] frame)
        {
            return null;
        }
    }
}
