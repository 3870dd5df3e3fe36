using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

using SOLTADEX.Passive;
using SOLTADEX.Passive.Audio;
using SOLTADEX.Passive.Video;

using SOLTADEX.Windows;
using SOLTADEX.Tools;

namespace SOLTADEX.DeviceTester.WPF
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Stays null if server creation throws, which is why the Closing handler checks it before
        /// calling Close.
        /// </summary>
        SOLTADEX.Server.IMultimediaServer multimediaServer;

        IMultimediaManager multimediaManager;
        DynamicCameraConnector dynamicCameraConnector;
        MicrophoneConnector microphoneConnector;

        /// <summary>
        /// Set only by ComboBox_camera_SelectionChanged; when true, Start opens the microphone
        /// alone and leaves the camera connector idle.
        /// </summary>
        bool cameraInvalid=false;
    

        public MainWindow()
        {
            InitializeComponent();

            // Subscribed before the try block, so the Close call in the catch below still runs the
            // cleanup in MainWindow_Closing.
            this.Closing += new System.ComponentModel.CancelEventHandler(MainWindow_Closing);

            multimediaManager = MultimediaManagerFactory.GetSingleton();
            dynamicCameraConnector = new DynamicCameraConnector();


            microphoneConnector = new MicrophoneConnector();

            try
            {
                // Port 9100 must match the port given to multimediaManager.Initialize in
                // button_start_Click.
                multimediaServer = SOLTADEX.Server.MultimediaServerFactory.CreateMultimediaServer(9100, new SOLTADEX.Server.DefaultUserVerifier(), false, null);

                // Handlers are attached before the device lists are filled, so any later error or
                // connect result has a receiver.
                multimediaManager.DeviceErrorOccurred += new ESBasic.CbGeneric<MultimediaDeviceType, int, string>(multimediaManager_DeviceErrorOccurred);

                dynamicCameraConnector.SetViewer(cameraPanel1);
                dynamicCameraConnector.ConnectEnded += new ESBasic.CbGeneric<ConnectResult>(cameraConnector1_ConnectEnded);

                microphoneConnector.ConnectEnded += new ESBasic.CbGeneric<ConnectResult>(microphoneConnector1_ConnectEnded);

                // Fills the device lists at startup by calling the Refresh handler directly, with
                // a fresh RoutedEventArgs.
                this.button_refresh_Click(button_refresh, new RoutedEventArgs());

                // Stop stays disabled until a connector reports its result.
                this.button_stop.IsEnabled = false;
            }
            catch (Exception ee)
            {
                MessageBox.Show(ee.Message);
                // Closing here runs MainWindow_Closing while multimediaServer may still be null.
                this.Close();
            }
        }

   

        void MainWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {

            dynamicCameraConnector.Disconnect();
            microphoneConnector.Disconnect();

            multimediaManager.Dispose();
            // Null when the constructor failed before or during server creation.
            if (multimediaServer != null)
            {
                multimediaServer.Close();
            }
            
        }

        void multimediaManager_DeviceErrorOccurred(MultimediaDeviceType deviceType, int deviceIndex, string error)
        {
            // The manager may raise this event on another thread, so the handler re-queues itself
            // on the UI dispatcher with the same arguments and returns; the second pass finds
            // access and shows the message.
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.BeginInvoke(new ESBasic.CbGeneric<MultimediaDeviceType, int, string>(multimediaManager_DeviceErrorOccurred), deviceType, deviceIndex, error);
                return;
            }

            MessageBox.Show(String.Format("Error : {0} - {1}", deviceType, error));
        }

        void microphoneConnector1_ConnectEnded(ConnectResult res)
        {
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.BeginInvoke(new ESBasic.CbGeneric<ConnectResult>(microphoneConnector1_ConnectEnded), res);
                return;
            }

            // Any result other than Succeed is shown by its enum name; the cursor is reset and
            // Stop enabled on both paths so the user can always tear down after a failed attempt.
            if(res != ConnectResult.Succeed)
            {
                mic_error.Visibility = System.Windows.Visibility.Visible;
                mic_error.Content = "麦克风：" + res.ToString();

                this.Cursor = Cursors.Arrow;

                this.button_stop.IsEnabled = true;

              

            }
            else
            {

                mic_error.Visibility = System.Windows.Visibility.Hidden;

                this.Cursor = Cursors.Arrow;

                // Stop becomes available as soon as either the microphone or the camera reports
                // a result.
                this.button_stop.IsEnabled = true;
            }
        }

        void cameraConnector1_ConnectEnded(ConnectResult res)
        {
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.BeginInvoke(new ESBasic.CbGeneric<ConnectResult>(cameraConnector1_ConnectEnded), res);
                return;
            }

            if (res != ConnectResult.Succeed)
            {
                camera_error.Visibility = System.Windows.Visibility.Visible;
                camera_error.Content = "摄像头：" + res.ToString();

                this.Cursor = Cursors.Arrow;

                // On camera failure the status label is hidden, so any text Start placed there is
                // not left showing.
                this.label_info.Visibility = System.Windows.Visibility.Hidden;

                this.button_stop.IsEnabled = true;


            }
            else
            {
                this.label_info.Content = "启动成功";

                camera_error.Visibility = System.Windows.Visibility.Hidden;

                this.Cursor = Cursors.Arrow;

                this.button_stop.IsEnabled = true;
            }
        }
        #region 事件处理程序

        private void button_refresh_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                IList<CameraInformation> ci = SOLTADEX.Windows.Camera.GetCameras();
                this.ComboBox_camera.ItemsSource = ci;
                // The first device of each list is preselected only when the list is non-empty;
                // with an empty list SelectedIndex stays -1.
                if (ci.Count > 0)
                    this.ComboBox_camera.SelectedIndex = 0;


                IList<MicrophoneInformation> mi = SoundDevice.GetMicrophones();
                this.ComboBox_mic.ItemsSource = mi;
                if (mi.Count > 0)
                    this.ComboBox_mic.SelectedIndex = 0;

                IList<SpeakerInformation> si = SoundDevice.GetSpeakers();
                this.ComboBox_speaker.ItemsSource = si;
                if (si.Count > 0)
                    this.ComboBox_speaker.SelectedIndex = 0;
            }
            catch (Exception ee)
            {
                MessageBox.Show(ee.Message);

            }
        }

        private void button_start_Click(object sender, RoutedEventArgs e)
        {
            #region 开启设备

            this.label_info.Content = "正在启动...";

            try
            {
                this.mic_error.Visibility = System.Windows.Visibility.Hidden;
                this.speaker_error.Visibility = System.Windows.Visibility.Hidden;

                // A missing sound card is reported but does not stop the start sequence.
                if (!SoundDevice.IsSoundCardInstalled())
                {
                    this.speaker_error.Visibility = System.Windows.Visibility.Visible;
                    this.speaker_error.Content = "声卡：没有安装";
                }

                // SelectedItem is null when the camera has no capabilities, and the video size
                // then falls back to 320x240; for example, an empty capability list gives
                // CameraVideoSize = 320x240.
                CameraCapability cc = (CameraCapability)this.ComboBox_capability.SelectedItem;
                // The combo box indexes are handed over as is, so an empty device list passes -1.
                multimediaManager.CameraDeviceIndex = this.ComboBox_camera.SelectedIndex;
                multimediaManager.MicrophoneDeviceIndex = this.ComboBox_mic.SelectedIndex;
                multimediaManager.SpeakerIndex = this.ComboBox_speaker.SelectedIndex;
                multimediaManager.ChannelMode = ChannelMode.P2PChannelFirst;
                multimediaManager.CameraVideoSize = cc==null?new System.Drawing.Size(320,240):cc.VideoSize;
                // All device settings above must be assigned before Initialize, which connects to
                // the server started in the constructor.
                multimediaManager.Initialize("tester", "", "127.0.0.1", 9100);

                this.Cursor = Cursors.Wait;
                this.label_info.Visibility = System.Windows.Visibility.Visible;


                // The microphone always connects; its ConnectEnded is then the only path that
                // re-enables Stop when the camera is skipped.
                this.microphoneConnector.BeginConnect("tester");

                if(!cameraInvalid)
                {
                    this.dynamicCameraConnector.VideoDrawMode = VideoDrawMode.EnlargeToFillContainer;
                    this.dynamicCameraConnector.BeginConnect("tester");
                }
                

               


                // The controls are disabled only after both BeginConnect calls return, so if
                // anything above throws, the pickers and Start remain usable.
                this.button_start.IsEnabled = false;
                this.button_refresh.IsEnabled = false;

                this.ComboBox_camera.IsEnabled = false;
                this.ComboBox_mic.IsEnabled = false;
                this.ComboBox_speaker.IsEnabled = false;

                this.ComboBox_capability.IsEnabled = false;

            }
            catch(Exception ee)
            {
                // Restores the cursor and hides the status label that the try block may have set
                // to Wait and Visible.
                this.Cursor = Cursors.Arrow;
                MessageBox.Show(ee.Message);

                this.label_info.Visibility = System.Windows.Visibility.Hidden;

            }


            #endregion
        }


        private void button_stop_Click(object sender, RoutedEventArgs e)
        {
            try
            {

                // The camera connector is disconnected first, then the microphone connector, and
                // the manager is disposed only after both.
                this.dynamicCameraConnector.Disconnect();
        
                

               
                this.microphoneConnector.Disconnect();
                

                
                
                this.multimediaManager.Dispose();

                // The pickers are re-enabled and Stop disabled so the next Start begins from the
                // same state the constructor leaves.
                this.button_start.IsEnabled = true;
                this.button_stop.IsEnabled = false;
                this.button_refresh.IsEnabled = true;

                this.ComboBox_camera.IsEnabled = true;
                this.ComboBox_mic.IsEnabled = true;
                this.ComboBox_speaker.IsEnabled =true;

                this.ComboBox_capability.IsEnabled = true;


                this.label_info.Content = "断开连接";
            }
            catch(Exception ee)
            {
                MessageBox.Show(ee.Message);
            }
        }




        #endregion



        private void ComboBox_camera_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Capabilities are reloaded for the newly selected index, and the first one is
            // preselected only if any exist, which feeds the capability read in Start.
            List<CameraCapability> cc = SOLTADEX.Windows.Camera.GetCameraCapability(this.ComboBox_camera.SelectedIndex);
            this.ComboBox_capability.ItemsSource = cc;
            if (cc.Count > 0)
                this.ComboBox_capability.SelectedIndex = 0;

            // The state is computed on every selection change, so choosing a valid camera clears
            // both the flag and the error label.
            cameraInvalid = SOLTADEX.Windows.Camera.GetCameraState(this.ComboBox_camera.SelectedIndex) == DeviceState.Invalid;
            if (cameraInvalid)
            {
                camera_error.Content = "目标摄像头无效！";
                camera_error.Visibility = System.Windows.Visibility.Visible;
            }
            else
                camera_error.Visibility = System.Windows.Visibility.Hidden;
        }
        


    }
}
