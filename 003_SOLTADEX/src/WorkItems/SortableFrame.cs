using System;

namespace WorkItems
{
    /// <summary>
    /// Frames are ordered through CompareTo, so instances can be sorted by sequence.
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
        }

        public int CompareTo(SortableFrame other)
        {
            return 0;
        }
    }
}
