namespace SOLTADEX.Passive.Core
{
    /// <summary>
    /// One encoded video frame with its key-frame flag.
    /// </summary>
    public class EncodedResult
    {
        public byte[] Data;
        public bool IsIFrame;

        public EncodedResult(byte[] data, bool isIFrame)
        {
            this.Data = data;
            this.IsIFrame = isIFrame;
        }
    }
}
