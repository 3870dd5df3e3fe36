namespace CaptureHosts
{
    /// <summary>
    /// What the page's session tells the bridge: a logon to the server, and a message of the
    /// page's own for the application.
    /// </summary>
    internal interface ICaptureHost
    {
        void RaiseLoginSoltadexServer(string deviceName);

        void RaiseJsMessage(int requestIndex, string message);
    }
}
