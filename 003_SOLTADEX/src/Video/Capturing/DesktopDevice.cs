using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using ESBasic;
using GuestBase;
using Infrastructure;
using SOLTADEX;
using SOLTADEX.Contracts;
using SOLTADEX.Passive;
using SOLTADEX.Passive.OSPlatform;
using SOLTADEX.Passive.RemoteDesktop;
using SOLTADEX.Passive.Video;
using Signaling;

namespace Video.Capturing
{
    /// <summary>
    /// The owner's desktop as a device: while guests watch, the screen (ScreenVideoCapturer) is
    /// encoded by an encoder of the manager's video factory and sent to each of them; a guest's
    /// mouse and keys are played on this screen while the owner allows control.
    /// </summary>
    internal class DesktopDevice : IRemoteChannel
    {
        private string ownerID;
        private MultimediaClient messenger;
        private IVideoFactory videoFactory;
        private ESBasic.Loggers.IAgileLogger logger;
        private ESBasic.Collections.SortedArray<string> guests = new ESBasic.Collections.SortedArray<string>();
        private object locker = new object();
        private ScreenVideoCapturer capturer;
        private IVideoEncoder encoder;
        private int frameInterval;
        private int encodeQuality;
        private Rectangle? region;
        private float zoomCoef;
        private bool output = true;
        private bool allowControl;
        private bool keyFrameRequested;
        private short packageIndex;
        private string hardwareID;

        public DesktopDevice(string ownerID, MultimediaClient client, IVideoFactory videoFactory, int maxFrameRate, int encodeQuality, Rectangle? region, float zoomCoef, ESBasic.Loggers.IAgileLogger logger)
        {
            this.ownerID = ownerID;
            this.messenger = client;
            this.videoFactory = videoFactory;
            this.frameInterval = 1000 / Math.Max(maxFrameRate, 1);
            this.encodeQuality = encodeQuality;
            this.region = region;
            this.zoomCoef = zoomCoef;
            this.logger = logger;
        }

        public MultimediaDeviceType MultimediaDeviceType
        {
            get { return MultimediaDeviceType.Desktop; }
        }

        public bool Output
        {
            get { return this.output; }
            set
            {
                this.output = value;
                this.SendDesktopInfo();
            }
        }

        public bool AllowControl
        {
            get { return this.allowControl; }
            set
            {
                this.allowControl = value;
                this.SendDesktopInfo();
            }
        }

        public void RegisterSession()
        {
            this.hardwareID = DeviceKeys.DeviceKeyHelper.BuildDeviceKey(this.ownerID, this.MultimediaDeviceType);
            this.messenger.GetBroadcaster().JoinGroup(this.hardwareID);
        }

        public bool IsConnected()
        {
            return true;
        }

        /// <summary>
        /// The screen is never taken by another program.
        /// </summary>
        public bool IsAvailable()
        {
            return false;
        }

        public void RequestConnect(string guestID)
        {
            lock (this.locker)
            {
                this.guests.Add(guestID);
                if (guestID != this.ownerID)
                {
                    this.messenger.GetBroadcaster().Recruit(this.hardwareID, guestID);
                }
                if (this.capturer == null)
                {
                    this.StartCapture();
                }
                this.keyFrameRequested = true;
            }
        }

        public void Disconnect(string guestID)
        {
            lock (this.locker)
            {
                this.guests.Remove(guestID);
                if (guestID != this.ownerID)
                {
                    this.messenger.GetBroadcaster().Fire(this.hardwareID, guestID);
                }
                if (this.guests.Count == 0)
                {
                    this.StopCapture();
                }
            }
        }

        public bool IsGuestAllowed(string guestID)
        {
            return this.guests.Contains(guestID);
        }

        public List<string> GetGuests()
        {
            return this.guests.GetAll();
        }

        public void SendData(string guestID, int informationType, byte[] data)
        {
            if (!this.guests.Contains(guestID))
            {
                return;
            }
            switch ((DesktopCmd)informationType)
            {
                case DesktopCmd.OutputDesktop:
                    this.Output = BitConverter.ToBoolean(data, 0);
                    return;
                case DesktopCmd.EncodeQuality:
                    this.encodeQuality = BitConverter.ToInt32(data, 0);
                    IVideoEncoder current = this.encoder;
                    if (current != null) current.QuantCoef = this.encodeQuality;
                    return;
                case DesktopCmd.ZoomCoef:
                    lock (this.locker)
                    {
                        this.zoomCoef = BitConverter.ToSingle(data, 0);
                        if (this.capturer != null) this.capturer.ConfigureCapture(this.region, this.zoomCoef);
                    }
                    this.SendDesktopInfo();
                    return;
            }
            if (!this.allowControl)
            {
                return;
            }
            switch ((DesktopCmd)informationType)
            {
                case DesktopCmd.MouseMove:
                    System.Windows.Forms.Cursor.Position = this.ToScreen(ObjectSerializer.DefaultSerializer().Deserialize<MouseMoveContract>(data, 0).Location);
                    break;
                case DesktopCmd.MousePress:
                    MousePressCommandContract press = ObjectSerializer.DefaultSerializer().Deserialize<MousePressCommandContract>(data, 0);
                    System.Windows.Forms.Cursor.Position = this.ToScreen(press.Location);
                    DesktopInput.Press(press.LeftBuffon, press.Down);
                    break;
                case DesktopCmd.Keyboard:
                    KeyboardCommandContract key = ObjectSerializer.DefaultSerializer().Deserialize<KeyboardCommandContract>(data, 0);
                    DesktopInput.Key(key.KeyValue, key.Down);
                    break;
            }
        }

        public byte[] ReceiveData(string guestID, int informationType, byte[] data)
        {
            if ((DesktopCmd)informationType != DesktopCmd.ConnectCmd)
            {
                return null;
            }
            ConnectResponseContract response = new ConnectResponseContract(ConnectResult.Succeed) { VideoSize = this.GetVideoSize(), Output = this.output, AllowControl = this.allowControl, MachineType = MachineType.DotNET };
            return ObjectSerializer.DefaultSerializer().Serialize<ConnectResponseContract>(response);
        }

        public void Close()
        {
            lock (this.locker)
            {
                this.guests.Clear();
                this.StopCapture();
            }
        }

        public void Dispose()
        {
            this.Close();
        }

        private Size GetVideoSize()
        {
            ScreenVideoCapturer current = this.capturer;
            return current == null ? Size.Empty : current.GetVideoSize();
        }

        /// <summary>
        /// A point of the video is a point of the capture area, scaled by the zoom.
        /// </summary>
        private Point ToScreen(Point location)
        {
            ScreenVideoCapturer current = this.capturer;
            Rectangle rect = current.GetSourceRect();
            return new Point(rect.X + (int)(location.X / current.GetScaleFactor()), rect.Y + (int)(location.Y / current.GetScaleFactor()));
        }

        private void SendDesktopInfo()
        {
            if (this.hardwareID == null || this.guests.Count == 0)
            {
                return;
            }
            DesktopInfoContract info = new DesktopInfoContract(this.GetVideoSize(), this.output, this.allowControl, MachineType.DotNET);
            this.messenger.SendNotify(this.hardwareID, this.MultimediaDeviceType, (int)DesktopCmd.DesktopInfoNotify, ObjectSerializer.DefaultSerializer().Serialize<DesktopInfoContract>(info), this.guests.Contains(this.ownerID));
        }

        private void StartCapture()
        {
            this.capturer = new ScreenVideoCapturer(this.frameInterval, this.region, this.zoomCoef);
            this.encoder = this.videoFactory.CreateVideoEncoder(this.capturer.GetVideoSize());
            this.encoder.QuantCoef = this.encodeQuality;
            this.capturer.VideoCaptured += this.OnVideoCaptured;
            this.capturer.VideoSizeChanged += this.OnVideoSizeChanged;
            this.capturer.VideoError += this.OnCaptureError;
        }

        private void StopCapture()
        {
            if (this.capturer == null)
            {
                return;
            }
            this.capturer.Dispose();
            this.encoder.Dispose();
            this.capturer = null;
            this.encoder = null;
        }

        /// <summary>
        /// Raised by ConfigureCapture while the capture is stopped.
        /// </summary>
        private void OnVideoSizeChanged(Size size)
        {
            if (this.encoder != null)
            {
                this.encoder.Dispose();
                this.encoder = this.videoFactory.CreateVideoEncoder(size);
                this.encoder.QuantCoef = this.encodeQuality;
                this.keyFrameRequested = true;
            }
        }

        private void OnCaptureError(Exception error)
        {
            this.logger.Log(error, SOLTADEX.SOLTADEXDefaultStringResource.Loggers_Error, ESBasic.Loggers.ErrorLevel.Standard);
        }

        /// <summary>
        /// Each frame goes to every guest but the owner; the package index restarts at each key
        /// frame, as the camera's.
        /// </summary>
        private void OnVideoCaptured(byte[] frame, bool isKeyFrame)
        {
            if (!this.output)
            {
                return;
            }
            // The encoder is changed or disposed only while the capture is stopped.
            IVideoEncoder current = this.encoder;
            if (current == null)
            {
                return;
            }
            bool iFrame;
            byte frameNumber;
            bool keyFrame = this.keyFrameRequested;
            this.keyFrameRequested = false;
            DataBuffer encoded = current.Encode(frame, keyFrame, out iFrame, out frameNumber);
            if (encoded == null)
            {
                return;
            }
            byte[] data = encoded.ToArray();
            byte quality = (byte)current.QuantCoef;
            this.packageIndex = iFrame ? (short)0 : (short)(this.packageIndex + 1);
            foreach (string guest in this.guests.GetAll())
            {
                if (guest != this.ownerID)
                {
                    this.messenger.SendVideoFrame(this.MultimediaDeviceType, guest, this.packageIndex, quality, data);
                }
            }
        }

        /// <summary>
        /// Plays mouse buttons and keys on this machine's screen: user32 on Windows, the X test
        /// extension elsewhere. Key values are Windows virtual keys.
        /// </summary>
        private static class DesktopInput
        {
            private static IntPtr display;

            public static void Press(bool leftButton, bool down)
            {
                if (Environment.OSVersion.Platform == PlatformID.Win32NT)
                {
                    mouse_event(leftButton ? (down ? 0x02 : 0x04) : (down ? 0x08 : 0x10), 0, 0, 0, UIntPtr.Zero);
                    return;
                }
                XTestFakeButtonEvent(GetDisplay(), leftButton ? 1u : 3u, down, UIntPtr.Zero);
                XFlush(GetDisplay());
            }

            public static void Key(int keyValue, bool down)
            {
                if (Environment.OSVersion.Platform == PlatformID.Win32NT)
                {
                    keybd_event((byte)keyValue, 0, down ? 0 : 0x02, UIntPtr.Zero);
                    return;
                }
                XTestFakeKeyEvent(GetDisplay(), XKeysymToKeycode(GetDisplay(), ToKeysym(keyValue)), down, UIntPtr.Zero);
                XFlush(GetDisplay());
            }

            /// <summary>
            /// Digits, letters and space are their own keysyms; the other keys a guest uses most
            /// are mapped, the rest go as given.
            /// </summary>
            private static IntPtr ToKeysym(int vk)
            {
                int[] keys = { 0x08, 0xff08, 0x09, 0xff09, 0x0D, 0xff0d, 0x10, 0xffe1, 0x11, 0xffe3, 0x12, 0xffe9, 0x1B, 0xff1b, 0x25, 0xff51, 0x26, 0xff52, 0x27, 0xff53, 0x28, 0xff54, 0x2E, 0xffff };
                for (int i = 0; i < keys.Length; i += 2)
                {
                    if (keys[i] == vk) return (IntPtr)keys[i + 1];
                }
                return (IntPtr)vk;
            }

            private static IntPtr GetDisplay()
            {
                if (display == IntPtr.Zero)
                {
                    display = XOpenDisplay(null);
                }
                return display;
            }

            [DllImport("user32.dll")]
            private static extern void mouse_event(int flags, int dx, int dy, int data, UIntPtr extraInfo);

            [DllImport("user32.dll")]
            private static extern void keybd_event(byte vk, byte scan, int flags, UIntPtr extraInfo);

            [DllImport("libX11.so.6")]
            private static extern IntPtr XOpenDisplay(string name);

            [DllImport("libX11.so.6")]
            private static extern int XFlush(IntPtr display);

            [DllImport("libX11.so.6")]
            private static extern byte XKeysymToKeycode(IntPtr display, IntPtr keysym);

            [DllImport("libXtst.so.6")]
            private static extern int XTestFakeButtonEvent(IntPtr display, uint button, bool isPress, UIntPtr delay);

            [DllImport("libXtst.so.6")]
            private static extern int XTestFakeKeyEvent(IntPtr display, uint keycode, bool isPress, UIntPtr delay);
        }
    }
}
