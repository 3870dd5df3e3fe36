namespace SOLTADEX.Passive
{
    /// <summary>
    /// A connector to a video device (a camera or a desktop), as a whiteboard takes it for its
    /// background video.
    /// </summary>
    public interface IVideoConnector : IMultimediaConnector
    {
    }
}
