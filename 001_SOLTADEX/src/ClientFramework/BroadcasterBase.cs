namespace ClientFramework
{
    /// <summary>
    /// What broadcasts to the members of a group.
    /// </summary>
    internal abstract class BroadcasterBase
    {
        public abstract void JoinGroup(string groupID);

        public abstract bool Recruit(string groupID, string memberID);

        public abstract void Fire(string groupID, string memberID);

        public abstract void DestroyGroup(string groupID);
    }
}
