/*
 * Enums with explicit values for device connections: how channels are chosen, how a connect
 * attempt ended, and why an established connector dropped.
 */
namespace SOLTADEX.Passive
{
    /// <summary> 通道模式。</summary>
    public enum ChannelMode
    {
        P2PDisabled = 0,
        P2PChannelFirst = 1,

        /// <summary>
        /// A conference: no direct channel is tried.
        /// </summary>
        Conference = 2
    }

    /// <summary> 连接设备的结果。</summary>
    public enum ConnectResult
    {
        /// <summary>
        /// Succeed is 0; IMultimediaConnector reports a value of this type through ConnectEnded and
        /// AutoReconnectFailed.
        /// </summary>
        Succeed = 0,
        Timeout = 1,
        TargetUserOffline = 2,
        DeviceInvalid = 3,
        OwnerNotInitialized = 4,
        ExceptionOccured = 5,
        SelfOffline = 6,
        ChannelUnavailable = 7,
        CantConnectRepeatly = 8,
        DeviceUnauthorized = 9,
        DeviceInUsing = 10,
        OwnerReject = 11
    }

    /// <summary> 连接器断开的原因。</summary>
    public enum ConnectorDisconnectedType
    {
        /// <summary>
        /// Reported through IMultimediaConnector.Disconnected and
        /// IMultimediaManager.ConnectorDisconnected.
        /// </summary>
        GuestOffline = 0,
        OwnerOffline = 1,
        GuestActiveDisconnect = 2,
        OwnerActiveDisconnect = 3,
        TrialTimeout = 4
    }
}
