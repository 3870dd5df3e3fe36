namespace SOLTADEX.Passive
{
    /// <summary>
    /// A connector to a video device (camera, desktop), which a whiteboard may show behind its page.
    /// </summary>
    public interface IVideoConnector : IMultimediaConnector
    {
    }
}
