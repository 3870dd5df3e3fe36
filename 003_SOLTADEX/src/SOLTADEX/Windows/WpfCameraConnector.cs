/*
 * A WPF user control that creates a DynamicCameraConnector and points it at the control's
 * wpfCameraPanel through SetViewer. BeginConnect and Disconnect are forwarded to that connector.
 * The inner connector reports only a ConnectResult, so the handler adds the connector's OwnerID
 * before raising ConnectEnded again as a user-ID and result pair.
 */
using System.Windows.Controls;
using System.Windows;
using SOLTADEX.Passive.Video;
using SOLTADEX.Passive;
using ESBasic;

namespace SOLTADEX.Windows
{
    /// <summary>
    /// 基于WPF技术实现的摄像头连接器。
    /// WpfCameraConnector是一个WPF控件
    /// </summary>
    public partial class WpfCameraConnector : UserControl
    {
        /// <summary>
        /// 连接结束事件
        /// </summary>
        public event CbGeneric<string, ConnectResult> ConnectEnded;

        private DynamicCameraConnector cameraConnector;
        /// <summary>
        /// 获取底层的呼叫器对象。你可以直接控制底层呼叫器对象，但务必保证你了解这样做
        /// 的后果。
        /// </summary>
        public DynamicCameraConnector Core
        {
            get { return cameraConnector; }
        }

        /// <summary>
        /// 摄像头显示面板
        /// </summary>
        public WpfCameraPanel VideoPanel
        {
            get
            {
               return wpfCameraPanel;
            }
        }

        /// <summary>
        /// 摄像头连接器
        /// </summary>
        public WpfCameraConnector()
        {
            this.InitializeComponent();

            this.cameraConnector = new DynamicCameraConnector();
            // SetViewer needs wpfCameraPanel, which InitializeComponent sets up, so this has to
            // come after that call.
            this.cameraConnector.SetViewer(this.wpfCameraPanel);
            this.cameraConnector.ConnectEnded += new CbGeneric<ConnectResult>(this.OnCameraConnectorConnectEnded);
        }

        /// <summary>
        /// 发起呼叫
        /// </summary>
        /// <param name="destUserID">目标是在账号系统中使用的ID</param>
        public void BeginConnect(string destUserID)
        {
            this.cameraConnector.BeginConnect(destUserID);
        }

		/// <summary>
		/// 终止整个连接过程
		/// </summary>
		public void Disconnect()
		{
			this.cameraConnector.Disconnect();
		}

        private void OnCameraConnectorConnectEnded(ConnectResult result)
        {
            if (null != this.ConnectEnded)
            {
               // The inner event carries no user ID. OwnerID is read from the connector at the
               // moment the event fires and fills the first argument.
               this.ConnectEnded(this.cameraConnector.OwnerID, result);
            }
        }

    }//end class
}
