using System;
using SOLTADEX.Passive.File;

namespace SOLTADEX.Helpers
{
    /// <summary>
    /// Ends an exception the caller chose not to pass on: it goes to the debug listeners only.
    /// </summary>
    internal static class ExceptionHelper
    {
        public static void DisposeException(Exception e)
        {
            DebugHelper.WriteLine(e.ToString());
        }
    }
}
