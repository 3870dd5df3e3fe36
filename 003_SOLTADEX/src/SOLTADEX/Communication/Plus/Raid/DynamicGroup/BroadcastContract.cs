using SOLTADEX.Communication.Basic;

namespace SOLTADEX.Communication.Plus.Raid.DynamicGroup
{
    /// <summary>
    /// A broadcast to a group's members, relayed by the server.
    /// </summary>
    public class BroadcastContract
    {
        public BroadcastContract()
        {
        }

        public BroadcastContract(string broadcasterID, string groupID, int informationType, byte[] content, ActionTypeOnChannelIsBusy actionType, bool isBlob)
        {
            this.BroadcasterID = broadcasterID;
            this.GroupID = groupID;
            this.InformationType = informationType;
            this.Content = content;
            this.ActionType = actionType;
            this.IsBlob = isBlob;
        }

        public string BroadcasterID { get; set; }

        public string GroupID { get; set; }

        public int InformationType { get; set; }

        public byte[] Content { get; set; }

        public ActionTypeOnChannelIsBusy ActionType { get; set; }

        public bool IsBlob { get; set; }
    }
}
