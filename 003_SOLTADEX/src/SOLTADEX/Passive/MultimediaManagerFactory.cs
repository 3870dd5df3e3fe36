using App.Multimedia;

namespace SOLTADEX.Passive
{
    public static class MultimediaManagerFactory
    {
        /// <summary>
        /// Built once per AppDomain by the static initializer, before any member of this class is
        /// first used; readonly keeps this reference fixed from then on.
        /// </summary>
        private static readonly MultimediaManager multimediaManager = new MultimediaManager();

        public static IMultimediaManager GetSingleton()
        {
            return null;
        }

        public static IMultimediaManager GetSingleton(bool createNew)
        {
            return null;
        }

        /// <summary>
        /// Creates the soltadex service4 web.
        /// </summary>
        /// <returns>SOLTADEX.Service4Web.ISoltadexService4Web.</returns>
        public static SOLTADEX.Service4Web.ISoltadexService4Web CreateSoltadexService4Web()
        {
            return null;
        }
    }
}
