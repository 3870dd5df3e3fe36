namespace Licensing
{
    /// <summary>
    /// The licence's answer on whether clients may exchange data directly (P2P). No licence can be
    /// had here, so it always refuses.
    /// </summary>
    internal static class LicenseChecker
    {
        public static bool GetDataSynResult()
        {
            return false;
        }
    }
}
