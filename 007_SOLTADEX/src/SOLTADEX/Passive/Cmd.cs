namespace SOLTADEX.Passive
{
    /// <summary>
    /// The information types a guest sends to a camera's owner (DynamicCameraConnector's
    /// SendMultimediaInfo and GetMultimediaInfo).
    /// </summary>
    public enum Cmd
    {
        ConnectCmd = 0,
        DetectVideoCaptureSize = 1,
        OutputVideo = 2,
        CameraZoom = 3,
        Ratio = 4
    }
}
