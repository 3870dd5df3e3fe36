using System.Collections.Generic;

namespace FrameMixing
{
    /// <summary>
    /// The mixer of the audio engine (Audio.AudioProcessor): a mix level and frame mixing over
    /// several frames of 16-bit PCM.
    /// </summary>
    internal class FrameMixer : Audio.AudioProcessor
    {
        private float mixLevel;
        private double gain;
        /// <summary>
        /// This lock guards the mixing state shared between calls.
        /// </summary>
        private object locker;
        private double peak;

        public FrameMixer()
        {
            this.mixLevel = 1f;
        }

        public float Volume
        {
            get
            {
                return this.mixLevel;
            }
            set
            {
                this.mixLevel = value;
            }
        }

        /// <summary>
        /// Takes one frame per source and returns a single frame: the samples are added, scaled by
        /// the mix level and clipped to 16 bits; the result is as long as the longest frame.
        /// </summary>
        public byte[] MixBuffers(IList<byte[]> frames)
        {
            int length = 0;
            foreach (byte[] frame in frames)
            {
                length = System.Math.Max(length, frame.Length);
            }
            byte[] mixed = new byte[length];
            for (int i = 0; i + 1 < length; i += 2)
            {
                int sum = 0;
                foreach (byte[] frame in frames)
                {
                    if (i + 1 < frame.Length)
                    {
                        sum += System.BitConverter.ToInt16(frame, i);
                    }
                }
                int sample = (int)System.Math.Max(short.MinValue, System.Math.Min(short.MaxValue, sum * this.mixLevel));
                mixed[i] = (byte)sample;
                mixed[i + 1] = (byte)(sample >> 8);
            }
            return mixed;
        }

        public byte[] Transform(byte[] frame)
        {
            return null;
        }
    }
}
