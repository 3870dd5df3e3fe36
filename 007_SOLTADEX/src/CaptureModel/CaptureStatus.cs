namespace CaptureModel
{
    /// <summary>
    /// The error code that the native capture library reports when it opens a camera.
    /// </summary>
    internal enum CaptureStatus
    {
        Failed = -1,
        Succeed = 0
    }
}
