using Multimedia;

namespace SOLTADEX.Passive
{
    public static class MultimediaManagerFactory
    {
        /// <summary>
        /// Built once per AppDomain by the static initializer, before any member of this class is
        /// first used; readonly keeps this reference fixed from then on.
        /// </summary>
        private static readonly MultimediaSession multimediaManager = new MultimediaSession();

        public static IMultimediaManager GetSingleton()
        {
            return multimediaManager;
        }

        /// <summary>
        /// With createNew, a manager of its own rather than the shared one.
        /// </summary>
        public static IMultimediaManager GetSingleton(bool createNew)
        {
            return createNew ? new MultimediaSession() : multimediaManager;
        }

        /// <summary>
        /// Creates the soltadex service4 web.
        /// </summary>
        /// <returns>SOLTADEX.Service4Web.ISoltadexService4Web.</returns>
        public static SOLTADEX.Service4Web.ISoltadexService4Web CreateSoltadexService4Web()
        {
            return new DesktopCapture.Bridge.CaptureHost();
        }
    }
}
