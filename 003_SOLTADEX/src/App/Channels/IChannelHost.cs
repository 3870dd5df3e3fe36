using oDDsrLY4eR44apjtKD;
using AujIZoF0ld5n13sZjrn;
using bi;
using ax;
using bb;
using SOLTADEX.Communication.Basic;

namespace App.Channels
{
    /// <summary>
    /// 客户端对上层应用（如IM）的接口
    /// </summary>
    internal interface IChannelHost
    {
        /// <summary>
        /// These dependencies are set-only. The host is handed its message pipe, passive engine and
        /// P2P channel manager and never returns them.
        /// </summary>
        IMessagePipe MessagePipe { set; }
        /// <summary>
        /// The host exposes no getter for these members, so callers that need the engine, pipe or
        /// manager later must keep their own reference.
        /// </summary>
        IEndPointHolder PassiveEngine { set; }
        /// <summary>
        /// 只作用于服务器连接可用
        /// </summary>
        IChannelManagerHost P2PChannelManager { set; }

        /// <summary>
        /// 如果没有使用服务器，则返回null
        /// </summary>
        bool? Connected { get; }


        /// <summary>
        /// 断开连接.
        /// </summary>
        /// <param name="reason">断开连接的原因.</param>
        /// <returns>Returns true if the connection has been disconneted.</returns>
        bool IsChannelReady(string reason);

        #region communication

        /// <summary>
        /// 发送消息.
        /// </summary>
        /// <param name="message">待发的消息.</param>
        /// <param name="useLogicChannel">是否使用逻辑通道发送(有待全面实现)</param>
        /// <param name="notifyControlCentre"></param>
        /// <param name="action">默认参数</param>
        void SendMessage(Message message, bool useLogicChannel, bool notifyControlCentre, SOLTADEX.Communication.Basic.ActionTypeOnChannelIsBusy action);

        /// <summary>
        /// 服务器发Query消息.
        /// </summary>      
        /// <param name="useLogicChannel">是否使用逻辑通道.</param>
        /// <param name="serverAddress">服务器地址</param>
        void SendQuery(Message message, MessageCategory category, bool useLogicChannel, string serverAddress, SOLTADEX.Communication.Basic.ActionTypeOnChannelIsBusy action);
        #endregion


    }
}
