namespace CaptureCore
{
    /// <summary>
    /// The base of the native capture sessions (CameraCapture.NativeVideoCapture).
    /// </summary>
    internal abstract class CaptureBase
    {
    }
}
