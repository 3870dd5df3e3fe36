/*
 * Two enums with explicit values: the kind of endpoint a client runs on, where ServerSide (0) is
 * for the server only, and what to do with a long packet when the channel is busy.
 */
namespace SOLTADEX.Communication.Basic
{
    /// <summary>
    /// 终端设备类型。
    /// </summary>
    public enum ClientType
    {
        /// <summary> 仅服务端使用。 </summary>
        ServerSide = 0,

        DotNET = 1,

        Android = 2,
        
        WebSocket = 3,

        IOS = 4,
        
        Mac = 5,

        Xamarin = 6,
        
        WebSocket_SSL = 7,

        /// <summary> Weixin。</summary>
        WxSocket = 8,

        /// <summary> linux。</summary>
        Linux = 9,
        
        Others = 10
    }

    public enum ActionTypeOnChannelIsBusy
    {
        Continue = 0,

        /// <summary>丢弃当前正在发送的长包。</summary>
        Discard = 1
    }
}
