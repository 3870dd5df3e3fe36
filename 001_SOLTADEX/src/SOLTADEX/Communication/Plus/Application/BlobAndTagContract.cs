namespace SOLTADEX.Communication.Plus.Application
{
    /// <summary>
    /// A block of bytes and the tag it goes with (the user or group a relayed frame is for).
    /// </summary>
    public class BlobAndTagContract
    {
        public BlobAndTagContract()
        {
        }

        public BlobAndTagContract(byte[] message, string tag)
        {
            this.Message = message;
            this.Tag = tag;
        }

        public byte[] Message { get; set; }

        public string Tag { get; set; }
    }
}
