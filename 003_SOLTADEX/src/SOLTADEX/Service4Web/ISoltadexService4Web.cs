using System;
using ESBasic;
using SOLTADEX.Passive;

namespace SOLTADEX.Service4Web
{
    /// <summary>
    /// The service through which a local web page drives the library.
    /// </summary>
    public interface ISoltadexService4Web : System.IDisposable
    {
        /// <summary>
        /// The window the desktop is captured from.
        /// </summary>
        CPF.Controls.Window Window4DesktopCapture { get; set; }

        /// <summary>
        /// A connector discarded a video frame: the device's name and type.
        /// </summary>
        event CbGeneric<string, MultimediaDeviceType> VideoFrameDiscarded;

        /// <summary>
        /// The page's logon to the server passed: the user's ID.
        /// </summary>
        event CbGeneric<string> LoginSoltadexServer;

        /// <summary>
        /// The page's logon ended: the user's ID.
        /// </summary>
        event CbGeneric<string> LogoutSoltadexServer;

        /// <summary>
        /// Called with the manager before the page's logon, to set it up further.
        /// </summary>
        Action<IMultimediaManager> CallBeforeLogin { get; set; }

        /// <summary>
        /// A message of the page's own: its request index and its text.
        /// </summary>
        event CbGeneric<int, string> JsMessageReceived;

        /// <summary>
        /// Starts serving the page on port 9910.
        /// </summary>
        void Initialize();

        /// <summary>
        /// Starts serving the page on the given TCP port.
        /// </summary>
        void Initialize(int port);

        /// <summary>
        /// Sends the page a message under the request index.
        /// </summary>
        void SendMessageToJs(int requestIndex, string message);
    }
}
