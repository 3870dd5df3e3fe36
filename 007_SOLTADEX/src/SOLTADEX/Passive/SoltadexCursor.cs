namespace SOLTADEX.Passive
{
    /// <summary>
    /// The mouse cursors a paint panel shows; each panel maps them to its platform's cursors.
    /// </summary>
    public enum SoltadexCursor
    {
        Default = 0,
        Cross = 1,
        Hand = 2,
        No = 3,
        Copy = 4,
        /// <summary>
        /// Moving a view.
        /// </summary>
        SizeAll = 5,
        SizeNS = 6,
        SizeWE = 7,
        SizeNWSE = 8,
        SizeNESW = 9,
        NotAllowed = No
    }
}
