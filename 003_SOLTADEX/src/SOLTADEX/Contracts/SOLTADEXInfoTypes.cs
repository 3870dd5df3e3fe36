/*
 * Gives every public property of the instance its own int code when it is constructed, so a
 * message kind can be named in code but sent as a number. The constructor walks the properties
 * with reflection and assigns consecutive values. Two sides get matching codes only if they use
 * the same start key and the same property order.
 */
namespace SOLTADEX.Contracts
{
    using SOLTADEX.Communication.Plus.Application.CustomizeInfo;

    /// <summary>
    /// Holds the numeric code for each message kind.
    /// </summary>
    public class SOLTADEXInfoTypes : BaseInformationTypes
    {
        /// <summary>
        /// The first code, which the client and the server both count from.
        /// </summary>
        internal const int StartKey = 0;

        /// <summary>
        /// Codes are consecutive ints from _startKey, in the order the properties are declared.
        /// </summary>
        public SOLTADEXInfoTypes(int _startKey)
        {
            // GetProperties returns the public properties of the runtime type, including inherited
            // ones and any a subclass adds, so those properties are numbered too.
            System.Reflection.PropertyInfo[] properties = this.GetType().GetProperties();
            // GetProperties guarantees no order, so the properties are sorted by metadata token to
            // get declaration order; inserting or reordering properties shifts every later code,
            // while appending keeps the earlier ones.
            System.Array.Sort(properties, (x, y) => x.MetadataToken.CompareTo(y.MetadataToken));
            foreach (System.Reflection.PropertyInfo property in properties)
            {
                // Post-increment: the first property gets _startKey itself, the next gets
                // _startKey + 1, and so on.
                property.SetValue(this, _startKey++, null);
            }
        }

        public int AudioFrameData { get; set; }

        public int AudioFrameData2 { get; set; }

        public int AudioFrameData2Broadcast { get; set; }

        public int AudioMessage { get; set; }

        public int BroadcastNotify { get; set; }

        public int Command2Device { get; set; }

        public int Connect { get; set; }

        public int CumtomMessage { get; set; }

        public int Disconnect { get; set; }

        public int DisconnectNotify { get; set; }

        public int ExitChatGroup { get; set; }

        public int ExitChatGroupNotify { get; set; }

        public int GetAuthorization { get; set; }

        public int GetChatGroupMembers { get; set; }

        public int GetConfiguration { get; set; }

        public int GetWhiteboardWork { get; set; }

        public int JoinChatGroupNotify { get; set; }

        public int QueryDeviceInfo { get; set; }

        public int QueryInitializeFinished { get; set; }

        public int RequestJoinChatGroup { get; set; }

        public int SessionBuilt { get; set; }

        public int VideoFrameData { get; set; }

        public int VideoFrameData2 { get; set; }

        public int VideoFrameData2Broadcast { get; set; }

        public int VideoFrameData3 { get; set; }

        public int VideoFrameData3Broadcast { get; set; }

        public int CoursewareLoaded { get; set; }

        public int CoursewareLoadedNotify { get; set; }
    }
}
