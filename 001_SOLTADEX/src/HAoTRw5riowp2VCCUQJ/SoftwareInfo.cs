namespace HAoTRw5riowp2VCCUQJ
{
    /// <summary>
    /// A plain pair of ints; the default value has X and Y both zero.
    /// </summary>
    internal struct SoftwareInfo
    {
        internal int X;
        internal int Y;
    }
}
