namespace ClientFramework
{
    /// <summary>
    /// What broadcasts to the members of a group.
    /// </summary>
    internal abstract class BroadcasterBase
    {
        public abstract void RegisterGroup(string groupID);

        public abstract void JoinGroup(string groupID);

        public abstract bool AddGroupMember(string groupID, string memberID);

        public abstract void RemoveGroupMember(string groupID, string memberID);
    }
}
