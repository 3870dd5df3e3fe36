namespace SOLTADEX.Service4Web
{
    /// <summary>
    /// The service through which a local web page drives the library.
    /// </summary>
    public interface ISoltadexService4Web : System.IDisposable
    {
        /// <summary>
        /// Starts serving the page on the given TCP port.
        /// </summary>
        void Initialize(int port);
    }
}
