using System.Collections.Generic;
using ESBasic;
using SOLTADEX;
using SOLTADEX.Passive;

namespace DeviceHubs
{
    /// <summary>
    /// The connectors a page has opened through the bridge, which go when the page goes.
    /// </summary>
    internal class DeviceHub
    {
        private static DeviceHub instance = new DeviceHub();
        private List<IMultimediaConnector> connectors = new List<IMultimediaConnector>();
        private CbGeneric<string, MultimediaDeviceType> videoFrameDiscarded;

        public static DeviceHub GetInstance()
        {
            return instance;
        }

        /// <summary>
        /// The handler told when a connector discards a video frame.
        /// </summary>
        public void SetVideoFrameDiscardedHandler(CbGeneric<string, MultimediaDeviceType> handler)
        {
            this.videoFrameDiscarded = handler;
        }

        /// <summary>
        /// Disconnects and drops every connector the page opened.
        /// </summary>
        public void Reset()
        {
            lock (this.connectors)
            {
                foreach (IMultimediaConnector connector in this.connectors)
                {
                    connector.Disconnect();
                }
                this.connectors.Clear();
            }
        }

        /// <summary>
        /// Reset, and the discard handler is let go.
        /// </summary>
        public void Release()
        {
            this.Reset();
            this.videoFrameDiscarded = null;
        }
    }
}
