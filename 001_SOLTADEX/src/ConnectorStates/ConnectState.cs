namespace ConnectorStates
{
    /// <summary>
    /// Where a connector stands with its owner's device.
    /// </summary>
    internal enum ConnectState
    {
        Disconnected = 0,

        Connecting = 1,

        Connected = 2
    }
}
