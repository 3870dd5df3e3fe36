namespace SOLTADEX.Communication.Basic.Server
{
    /// <summary>
    /// Why a user's connection to the server ended.
    /// </summary>
    internal enum DisconnectedType
    {
        NetworkInterrupted,

        /// <summary>
        /// The same user logged on again and this connection was replaced.
        /// </summary>
        BeingPushedOut
    }
}
