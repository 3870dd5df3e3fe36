namespace SOLTADEX.Packets.Sudp.Enterprise
{
    /// <summary>
    /// What the server does when a user who is online logs on again.
    /// </summary>
    internal enum RelogonModeInEnterprise
    {
        /// <summary>
        /// The new logon stands and the old one is pushed out.
        /// </summary>
        ReplaceOld,

        /// <summary>
        /// The new logon is refused as HadLoggedOn.
        /// </summary>
        Reject
    }
}
