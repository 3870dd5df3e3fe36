using MultimediaServerHost;

namespace SOLTADEX.Server
{
    /// <summary>
    /// Creates the multimedia server, which listens on the port as soon as it is created.
    /// </summary>
    public static class MultimediaServerFactory
    {
        /// <summary>
        /// The server logs under the configuration's root log folder (a default configuration when
        /// config is null), only when securityLogEnabled is set.
        /// </summary>
        public static IMultimediaServer CreateMultimediaServer(int port, IUserVerifier userVerifier, bool securityLogEnabled, SOLTADEXConfiguration config)
        {
            config = config ?? new SOLTADEXConfiguration();
            ESBasic.Loggers.LogPool logger = new ESBasic.Loggers.LogPool(config.RootLogFolder + "\\MultimediaServer");
            logger.Enabled = securityLogEnabled;
            return new MultimediaServer(port, userVerifier, config, true, logger);
        }
    }
}
