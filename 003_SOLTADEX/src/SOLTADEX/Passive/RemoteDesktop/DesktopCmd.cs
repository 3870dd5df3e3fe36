namespace SOLTADEX.Passive.RemoteDesktop
{
    /// <summary>
    /// The information types a guest sends to a desktop's owner (DynamicDesktopConnector), and the
    /// owner's notify of its desktop info (a DesktopInfoContract).
    /// </summary>
    internal enum DesktopCmd
    {
        ConnectCmd = 0,
        DesktopInfoNotify = 0,
        OutputDesktop = 2,
        EncodeQuality = 4,
        ZoomCoef = 5,
        MousePress = 6,
        MouseMove = 7,
        Keyboard = 8,
        GoToMainDesktop = 9,
        GoBack = 10,
        GoToRunningAppList = 11
    }
}
