/*
 * Server-side contracts. IMultimediaServer reports online users, sends audio messages, tracks
 * chat-group members and courseware, and raises events for connects, disconnects, failed message
 * posts and discarded frames. IGuestFilter and IUserVerifier plug in guest filtering and password
 * checks.
 */
using System.Collections.Generic;
using ESBasic;
using SOLTADEX.Contracts;
using SOLTADEX.Passive.ShortMessages;

namespace SOLTADEX.Server
{
    public interface IGuestFilter
    {
        /// <summary>
        /// Takes and returns a guest list for one device type and owner; Filter decides a single
        /// guest.
        /// </summary>
        List<string> Filter4Broadcast(MultimediaDeviceType type, string ownerID, List<string> guestList);

        bool Filter(MultimediaDeviceType type, string ownerID, string guestID);
    }

    public interface IMultimediaServer
    {
        void Close();

        List<string> GetOnlineUserList();

        bool IsUserOnLine(string userID);

        int Port { get; }

        int UserCount { get; }

        IGuestFilter GuestFilter { get; set; }

        ServerAdvancedOptions Advanced { get; }

        bool AgileChannelBusyGuesserEnabled { get; set; }

        string CoursewaresRootPath { get; set; }

        event CbGeneric<string> UserConnected;

        event CbGeneric<string> UserDisconnected;

        event CbGeneric<string, string, AudioMessage> AudioMessagePostFailed;

        event CbGeneric<ChatType, string, string> SomeoneJoinChatGroup;

        event CbGeneric<ChatType, string, string> SomeoneQuitChatGroup;

        void SendAudioMessage(string destUserID, AudioMessage msg);

        void RefreshCoursewares(string whiteBoardID);

        List<string> GetMultiChatMembers(ChatType chatType, string groupID);

        event CbGeneric<MultimediaDeviceType, string, string> FrameDiscarded;
    }

    /// <summary>
    /// Checks a user ID and password pair, returning whether it passes.
    /// </summary>
    public interface IUserVerifier
    {
        bool VerifyUser(string userID, string password);
    }
}
