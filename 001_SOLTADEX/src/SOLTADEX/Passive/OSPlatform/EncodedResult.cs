/*
 * Holds one encoded video frame together with its I-frame flag and its frame number.
 */
using ESBasic;

namespace SOLTADEX.Passive.OSPlatform
{
    public class EncodedResult
    {
        public DataBuffer Data;
        public bool IsIFrame;
        public byte FrameNumber;
    }
}
