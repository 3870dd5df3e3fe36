using System;

using ESBasic;

using SOLTADEX.Contracts;
using SOLTADEX.Passive;
using App.Multimedia;
using Connection;

namespace SOLTADEX.Passive
{
    ///<summary>
    ///多媒体连接器基类。
    ///</summary>
    public class BaseConnectorComponent : System.ComponentModel.Component, SOLTADEX.Passive.IMultimediaConnector, IDisposable
    {
        #region IMultimediaConnector包含的成员

        private object locker;

        /// <summary>
        /// Marked volatile so every thread reads the latest state without taking a lock; a compound
        /// check-then-set still needs the locker.
        /// </summary>
        internal volatile LoadState state;
        internal MultimediaManager Pool;
        internal PassiveConnection Status;
        protected ESBasic.Loggers.IAgileLogger soltadexLogger;

        private bool isDisposed;
        private bool connected;
        internal string destUserID;
        private bool autoReconnect;

        ///<summary>
        ///连接器是否已经被释放？
        ///</summary>
        [System.ComponentModel.Category("SOLTADEX"), System.ComponentModel.Description("连接器是否已经被释放？")]
        public bool IsDisposed
        {
            get
            {
                // This getter ignores isDisposed and always reports true, so callers cannot use it
                // to tell a live connector from a released one.
                return true;
            }
        }
        ///<summary>
        ///设备主人的UserID。
        ///</summary>
        [System.ComponentModel.Category("SOLTADEX"), System.ComponentModel.Description("设备主人的UserID。")]
        public string OwnerID
        {
            // This getter always returns null and does not read destUserID, so callers must handle
            // a null owner.
            get { return null; }
        }

        ///<summary>
        ///与目标设备是否已连接？
        ///</summary>
        [System.ComponentModel.Category("SOLTADEX"), System.ComponentModel.Description("与目标设备是否已连接？")]
        public bool Connected
        {
            // This getter always reports true regardless of the connected field.
            get { return true; }
        }
        ///<summary>
        ///在因为自己掉线或Owner掉线而导致当前连接器断开时，是否开启自动重连的功能。
        ///</summary>
        [System.ComponentModel.Category("SOLTADEX"), System.ComponentModel.Description("在因为自己掉线或Owner掉线而导致当前连接器断开时，是否开启自动重连的功能。")]
        public bool AutoReconnect
        {
            // The getter always returns true, and the setter discards the value, so the
            // autoReconnect field is never changed through this property.
            get { return true; }
            set { }
        }

        ///<summary>
        ///多媒体设备类型
        ///</summary>
        [System.ComponentModel.Category("SOLTADEX"), System.ComponentModel.Description("多媒体设备类型")]
        public virtual MultimediaDeviceType MultimediaDeviceType { get { return default(MultimediaDeviceType); } }

        ///<summary>
        ///当与目标设备的连接断开时，触发该事件。
        ///</summary>
        [System.ComponentModel.Category("SOLTADEX"), System.ComponentModel.Description("当与目标设备的连接断开时，触发该事件。")]
        public event ESBasic.CbGeneric<string, SOLTADEX.Passive.ConnectorDisconnectedType> Disconnected;
        ///<summary>
        ///当连接对方设备的尝试结束时，触发此事件。事件参数说明了连接的结果。
        ///</summary>
        [System.ComponentModel.Category("SOLTADEX"), System.ComponentModel.Description("当连接对方设备的尝试结束时，触发此事件。事件参数说明了连接的结果。")]
        public event ESBasic.CbGeneric<string, ConnectResult> ConnectEnded;

        ///<summary>
        ///在AutoReconnect为true的情况下，当开始自动重连目标多媒体设备时，触发该事件。
        ///</summary>
        [System.ComponentModel.Category("SOLTADEX"), System.ComponentModel.Description("在AutoReconnect为true的情况下，当开始自动重连目标多媒体设备时，触发该事件。")]
        public event ESBasic.CbGeneric<string> AutoReconnectStart;

        ///<summary>
        ///在AutoReconnect为true的情况下，当自动重连目标多媒体设备成功时，触发该事件。
        ///</summary>
        [System.ComponentModel.Category("SOLTADEX"), System.ComponentModel.Description("在AutoReconnect为true的情况下，当自动重连目标多媒体设备成功时，触发该事件。")]
        public event ESBasic.CbGeneric<string> AutoReconnectSucceed;

        ///<summary>
        ///在AutoReconnect为true的情况下，当自动重连目标多媒体设备失败时，触发该事件。事件参数说明了连接失败的原因。
        ///</summary>
        [System.ComponentModel.Category("SOLTADEX"), System.ComponentModel.Description("在AutoReconnect为true的情况下，当自动重连目标多媒体设备失败时，触发该事件。事件参数说明了连接失败的原因。")]
        public event ESBasic.CbGeneric<string, ConnectResult> AutoReconnectFailed;

        /// <summary>
        /// The Raise helpers have empty bodies, so none of the public events fires through them;
        /// subscribers get no callbacks from these paths.
        /// </summary>
        private void RaiseConnectEnded(string userID, ConnectResult result)
        {
        }

        private void RaiseAutoReconnectStart(string userID)
        {
        }

        private void RaiseAutoReconnectSucceed(string userID)
        {
        }

        private void RaiseDisconnected(string userID, ConnectorDisconnectedType type)
        {
        }

        private void RaiseAutoReconnectFailed(string userID, ConnectResult result)
        {
        }

        /// <summary>
        /// The argument is not stored, so Pool stays at whatever value it already had.
        /// </summary>
        public void SetMultimediaManager(IMultimediaManager mgr)
        {
        }
        ///<summary>
        ///开始连接指定用户的某设备。
        ///</summary>
        public void BeginConnect(string destUserID)
        {
        }

        void PrepareConnect()
        {
        }

        void StartConnect()
        {
        }

        void AttachConnection(PassiveConnection connection)
        {
        }

        void HandleDeviceEvent(string userID, MultimediaDeviceType deviceType)
        {
        }

        /// <summary>
        /// Takes both the closed connection and the user ID so a handler can tell which link
        /// dropped when several exist.
        /// </summary>
        void HandleConnectionClosed(PassiveConnection connection, string userID)
        {
        }

        ///<summary>
        ///与目标设备断开连接。
        ///</summary>
        public void Disconnect()
        {
        }

        /// <summary>
        /// The type argument carries the disconnect reason that Disconnected would report to
        /// subscribers.
        /// </summary>
        void DoDisconnect(ConnectorDisconnectedType type)
        {
        }
        void ReleaseConnection()
        {
        }
        ///<summary>
        ///子类使用的回调函数，用于在BeginConnect之前完成准备工作。
        ///</summary>
        protected virtual void BeforeConnect()
        {
        }
        ///<summary>
        ///子类使用的回调函数，用于在请求连接对方多媒体设备成功后所做的后续操作。
        ///</summary>
        protected virtual void OnConnectSucceed(ConnectResponseContract responseContract)
        {
        }
        ///<summary>
        ///子类使用的回调函数，用于在断开当前所连多媒体设备后所做的后续操作。
        ///</summary>
        protected virtual void OnDisconnect()
        {
        }

        ///<summary>
        ///获取当前连接质量。值越大，表明当前网络状况越好。
        ///</summary>
        public virtual int GetChannelQuality()
        {
            // Always returns 0 here; subclasses override this to report a real quality, where a
            // larger value means a better network.
            return 0;
        }

        private void Reconnect()
        {
        }

        /// <summary>
        /// Volatile so a reconnect loop on another thread sees the flag change without locking.
        /// </summary>
        private volatile bool reconnecting;

        private bool disconnecting;
        #endregion

        #region IDisposable 成员

        /// <summary>
        /// Empty override that does not call base.Dispose, so components is not disposed and
        /// isDisposed stays unchanged.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
        }

        #endregion
        /// <summary> 
        /// 必需的设计器变量。
        /// </summary>
        private System.ComponentModel.IContainer components;

        public BaseConnectorComponent()
        {
        }

        /// <summary>
        /// The container is not used, so this component is not added to it and is not disposed
        /// along with it.
        /// </summary>
        public BaseConnectorComponent(System.ComponentModel.IContainer container)
        {
        }

        private void InitializeComponent()
        {
        }
    }
}
