namespace SOLTADEX.Passive.Core
{
    /// <summary>
    /// Hands the library a video capturer that stands in for the local camera.
    /// </summary>
    public interface IVideoCapturerFactory
    {
        IVideoCapturer CreateVideoCapturer(int deviceIndex);
    }
}
