using System;

namespace WorkItems
{
    /// <summary>
    /// Frames are ordered through CompareTo, so instances can be sorted by sequence, the highest
    /// first (the audio mixer sorts by loudness this way to keep the loudest speakers).
    /// </summary>
    internal class SortableFrame : IComparable<SortableFrame>
    {
        public object SourceId;
        public object FrameData;
        public int Sequence;

        public SortableFrame()
        {
        }

        public SortableFrame(string id, byte[] data, int sequence)
        {
            this.SourceId = id;
            this.FrameData = data;
            this.Sequence = sequence;
        }

        public int CompareTo(SortableFrame other)
        {
            return other.Sequence.CompareTo(this.Sequence);
        }
    }
}
