/*
 * Holds per-session state for screen sharing: a label, a raw byte payload, a frame size, an active
 * flag and a message type. The private fields are accessed through paired Get and Set methods,
 * which store and return values directly with no checks or copying.
 */
using System.Drawing;

namespace ScreenSharing.Support
{
    internal class ConferenceSettings
    {
        private string sessionLabel;
        private byte[] payloadBytes;
        /// <summary>
        /// Size is a struct, so the frame size reads as 0 by 0 until SetFrameSize is called.
        /// </summary>
        private Size frameSize;
        private bool isActive;

        public int MessageType { get; set; }

        public string GetSessionLabel()
        {
            return this.sessionLabel;
        }

        public void SetSessionLabel(string value)
        {
            this.sessionLabel = value;
        }

        public byte[] GetPayloadBytes()
        {
            return this.payloadBytes;
        }

        /// <summary>
        /// Only the array reference is kept. If the caller later changes that array, the change
        /// shows through GetPayloadBytes.
        /// </summary>
        public void SetPayloadBytes(byte[] value)
        {
            this.payloadBytes = value;
        }

        public System.Drawing.Size GetFrameSize()
        {
            return this.frameSize;
        }

        public void SetFrameSize(System.Drawing.Size value)
        {
            this.frameSize = value;
        }

        public bool GetIsActive()
        {
            return this.isActive;
        }

        public void SetIsActive(bool value)
        {
            this.isActive = value;
        }
    }
}
