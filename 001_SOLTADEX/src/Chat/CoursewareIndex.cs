namespace Chat
{
    using System.Collections.Generic;

    /// <summary>
    /// Rooms are keyed by a string id. Join, leave and roster callbacks each have matching add and
    /// remove methods.
    /// </summary>
    internal interface CoursewareIndex
    {
        void AddJoinHandler(ESBasic.CbGeneric<string, string> handler);

        void RemoveJoinHandler(ESBasic.CbGeneric<string, string> handler);

        void AddLeaveHandler(ESBasic.CbGeneric<string, string> handler);

        void RemoveLeaveHandler(ESBasic.CbGeneric<string, string> handler);

        /// <summary>
        /// Roster callbacks carry a string and a list of strings. Join and leave callbacks carry
        /// two strings.
        /// </summary>
        void AddRosterHandler(ESBasic.CbGeneric<string, List<string>> handler);

        void RemoveRosterHandler(ESBasic.CbGeneric<string, List<string>> handler);

        List<string> GetMembers(string roomId);

        List<string> GetMessages(string roomId);

        void AddMember(string roomId, string memberId);

        void RemoveMember(string roomId, string memberId);

        void SendRoomMessage(string roomId, string text);

        void CreateRoom(string roomId);
    }
}
