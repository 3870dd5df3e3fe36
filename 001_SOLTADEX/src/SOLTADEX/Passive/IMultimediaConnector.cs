/*
 * Declares a disposable connector to one device type owned by another user. BeginConnect starts an
 * attempt whose outcome arrives later through ConnectEnded, and Disconnected reports why a live
 * connection ended. With AutoReconnect set, a reconnect's start, success and failure each have
 * their own event.
 */
using System;
using ESBasic;

namespace SOLTADEX.Passive
{
    public interface IMultimediaConnector : IDisposable
    {
        string OwnerID { get; }

        bool Connected { get; }

        bool IsDisposed { get; }

        /// <summary>
        /// 自动重连。
        /// </summary>
        bool AutoReconnect { get; set; }

        /// <summary>
        /// Client发起连接后可等待远程设备主人上线的时间（秒）。
        /// </summary>
        int WaitOwnerOnlineSpanInSecs { get; set; }

        MultimediaDeviceType MultimediaDeviceType { get; }

        void BeginConnect(string destUserID);
        
        void Disconnect();
        
        event CbGeneric<ConnectResult> ConnectEnded;

        event CbGeneric<ConnectorDisconnectedType> Disconnected;

        event CbGeneric AutoReconnectStart;

        event CbGeneric AutoReconnectSucceed;

        event CbGeneric<ConnectResult> AutoReconnectFailed;

    }
}
