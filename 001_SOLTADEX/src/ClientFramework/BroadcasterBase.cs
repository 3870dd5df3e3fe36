namespace ClientFramework
{
    /// <summary>
    /// What broadcasts to the members of a group.
    /// </summary>
    internal abstract class BroadcasterBase
    {
    }
}
