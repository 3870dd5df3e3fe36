namespace AccessControl
{
    /// <summary>
    /// The trial gate of 007's connectors (SOLTADEX/Passive/BaseConnectorComponent.cs). It opens
    /// nothing: IsRestricted, which the bridge sets, only keeps a restricted run restricted.
    /// </summary>
    internal static class AccessGate
    {
        public static bool IsRestricted { get; set; }
    }
}
