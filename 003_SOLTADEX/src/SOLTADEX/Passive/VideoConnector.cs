using System;
using System.Drawing;
using ESBasic;
using Infrastructure;
using SOLTADEX.Contract;
using SOLTADEX.Contracts;
using SOLTADEX.Passive.OSPlatform;

namespace SOLTADEX.Passive
{
    /// <summary>
    /// A connector to an owner's video device. Once connected it asks the device for its connect
    /// response (query 0), makes a decoder of the manager's video factory for the video size, and
    /// hands each frame the owner sends, put back in order and decoded, to DrawFrame; the device's
    /// notifies go to OnNotifyReceived.
    /// </summary>
    public abstract class VideoConnector : BaseConnectorComponent, IVideoConnector, IDisposable
    {
        private IVideoDecoder decoder;
        private Size videoSize = Size.Empty;
        private ReorderCache<byte[]> videoQueue = new ReorderCache<byte[]>();

        /// <summary>
        /// The size of the owner's video; empty while not connected.
        /// </summary>
        public Size VideoSize
        {
            get { return this.Connected ? this.videoSize : Size.Empty; }
        }

        internal override void OnConnectionEstablished()
        {
            byte[] info = this.friendManager.QueryDevice(this.ownerUserId, this.MultimediaDeviceType, 0, null);
            ConnectResponseContract contract = ObjectSerializer.DefaultSerializer().Deserialize<ConnectResponseContract>(info, 0);
            this.Prepair(contract.VideoSize);
            this.friendManager.AddVideoFrameReceived(new CbGeneric<string, MultimediaDeviceType, short, byte, byte[]>(this.OnPacketReceived));
            this.friendManager.AddDeviceCommandHandler(new CbGeneric<string, MultimediaDeviceType, int, byte[]>(this.OnNotify));
            this.OnConnectSucceed(contract);
        }

        internal override void OnDisconnecting()
        {
            this.friendManager.RemoveVideoFrameReceived(new CbGeneric<string, MultimediaDeviceType, short, byte, byte[]>(this.OnPacketReceived));
            this.friendManager.RemoveDeviceCommandHandler(new CbGeneric<string, MultimediaDeviceType, int, byte[]>(this.OnNotify));
            this.OnDisconnect();
        }

        protected virtual void OnDisconnect()
        {
            if (this.decoder != null)
            {
                this.decoder.Dispose();
                this.decoder = null;
            }
        }

        /// <summary>
        /// Makes the decoder for a new video size.
        /// </summary>
        protected virtual void Prepair(Size vSize)
        {
            this.OnDisconnect();
            this.videoSize = vSize;
            this.decoder = this.multimediaManager.VideoFactory.CreateVideoDecoder(vSize, true);
        }

        protected abstract IntPtr GetWindowHandle(ref Rectangle rect);

        protected abstract void PrepairRendering(bool useGpuRendering);

        protected abstract void OnConnectSucceed(ConnectResponseContract contract);

        protected abstract void OnNotifyReceived(string ownerID, MultimediaDeviceType deviceType, int notifyType, byte[] content);

        protected abstract void DrawFrame(byte[] decoded);

        private void OnNotify(string ownerID, MultimediaDeviceType deviceType, int notifyType, byte[] content)
        {
            if (ownerID == this.ownerUserId && deviceType == this.MultimediaDeviceType)
            {
                this.OnNotifyReceived(ownerID, deviceType, notifyType, content);
            }
        }

        /// <summary>
        /// As the camera connector: index 0 starts a new sequence, a frame that comes early waits
        /// in the reorder cache.
        /// </summary>
        private void OnPacketReceived(string ownerID, MultimediaDeviceType deviceType, short pktIndex, byte quality, byte[] pktContent)
        {
            if (deviceType != this.MultimediaDeviceType || ownerID != this.ownerUserId || !this.Connected || this.friendManager.IsDisposed())
            {
                return;
            }
            byte[] frame = pktContent;
            if (pktIndex == 0)
            {
                this.videoQueue.Reset();
            }
            else
            {
                frame = this.videoQueue.Add(pktContent, pktIndex);
            }
            while (frame != null)
            {
                IVideoDecoder current = this.decoder;
                if (current != null)
                {
                    this.DrawFrame(current.Decode(frame));
                }
                frame = this.videoQueue.GetNext();
            }
        }

        public new void Dispose()
        {
            this.Dispose(true);
        }

        protected virtual void Dispose(bool disposing)
        {
            base.Dispose();
        }
    }
}
