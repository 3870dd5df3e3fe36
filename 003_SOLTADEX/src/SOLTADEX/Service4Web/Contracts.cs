/*
 * Plain data classes, each implementing IBaseContract, that carry an owner or group identifier
 * with one payload: video size, an output flag, a Base64 frame, a mute flag, key or mouse input,
 * chat membership or an audio message. Only the first two have constructors that fill their
 * properties; the rest are filled through their setters.
 */
using System.Collections.Generic;
using System.Drawing;
namespace SOLTADEX.Service4Web
{
    public class SizeChangedContract: IBaseContract
    {
        public SizeChangedContract()
        { }
        /// <summary>
        /// Width and Height are copied out of the Size into two ints, so 640x480 gives VideoWidth
        /// 640 and VideoHeight 480; the Size itself is not kept.
        /// </summary>
        public SizeChangedContract(string _ownerID, Size size)
        {
            this.OwnerID = _ownerID;
            this.VideoWidth = size.Width;
            this.VideoHeight = size.Height;
        }
        public string OwnerID { get; set; }
        public int VideoWidth { get; set; }
        public int VideoHeight { get; set; }
    }
    public class OwnerOutputChangedContract : IBaseContract
    {
        public OwnerOutputChangedContract() { }
        public OwnerOutputChangedContract(string _ownerID, bool _ownerOutput)
        {
            this.OwnerID = _ownerID;
            this.OwnerOutput = _ownerOutput;
        }
        public string OwnerID { get; set; }
        public bool OwnerOutput { get; set; }
    }
    public class NewFrameReceivedContract : IBaseContract
    {
        public string OwnerID { get; set; }
        public string Base64 { get; set; }
        public NewFrameReceivedContract()
        {
        }
    }
    public class MuteMicrophoneContract:IBaseContract
    {
        public string OwnerID { get; set; }
        public bool Mute { get; set; }
    }
    public class SendKeyOperationContract:IBaseContract
    {
        public string OwnerID { get; set; }
        public int KeyValue { get; set; }
        public bool Down { get; set; }
    }
    public class SendMouseOperationContract:IBaseContract
    {
        public string OwnerID { get; set; }
        /// <summary>
        /// X and Y are stored as given, with no range check.
        /// </summary>
        public int X { get; set; }
        public int Y { get; set; }
        public bool LeftButton { get; set; }
        public bool Down { get; set; }
    }
    public class SendMouseMoveContract:IBaseContract
    {
        public string OwnerID { get; set; }
        public int X { get; set; }
        public int Y { get; set; }
    }
    public class ChatGroupContract:IBaseContract
    {
        /// <summary>
        /// No code keeps CurrentMemberID out of OtherMemberIDs, and the list stays null until it is
        /// assigned.
        /// </summary>
        public string GroupID { get; set; }
        public string CurrentMemberID { get; set; }
        public List<string> OtherMemberIDs { get; set; }
    }
    public class AudioMessageContract : IBaseContract
    {
        public SOLTADEX.Passive.ShortMessages.AudioMessage AudioMessage { get; set; }
    }
}
