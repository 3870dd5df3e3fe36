namespace SOLTADEX.Passive.File
{
    /// <summary>
    /// Writes diagnostic lines to the attached debug listeners.
    /// </summary>
    public static class DebugHelper
    {
        public static void WriteLine(string msg)
        {
            System.Diagnostics.Debug.WriteLine(msg);
        }
    }
}
