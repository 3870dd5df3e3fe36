/*
 * Returns true for any manager and timeout, without waiting.
 */
using SOLTADEX.Passive.MicroMessages;
using ESBasic.Loggers;

namespace SOLTADEX.Passive
{   
    public static class MultimediaManagerHelper
    {
        public static bool WaitUtilAvailable(IMultimediaManager manager, int timeoutSpanInSecs)
        {
            return true;
        }
    }
}
