namespace SOLTADEX.Communication.Plus.Raid.DynamicGroup
{
    /// <summary>
    /// One fragment of a blob broadcast to a group: which blob, its index, and whether it is the
    /// last one.
    /// </summary>
    public class BlobFragmentContract
    {
        public BlobFragmentContract()
        {
        }

        public BlobFragmentContract(string broadcasterID, int blobID, int informationType, int fragmentIndex, byte[] fragment, bool isLast, string groupID)
        {
            this.BroadcasterID = broadcasterID;
            this.BlobID = blobID;
            this.InformationType = informationType;
            this.FragmentIndex = fragmentIndex;
            this.Fragment = fragment;
            this.IsLast = isLast;
            this.GroupID = groupID;
        }

        public string BroadcasterID { get; set; }

        public int BlobID { get; set; }

        public int InformationType { get; set; }

        public int FragmentIndex { get; set; }

        public byte[] Fragment { get; set; }

        public bool IsLast { get; set; }

        public string GroupID { get; set; }
    }
}
