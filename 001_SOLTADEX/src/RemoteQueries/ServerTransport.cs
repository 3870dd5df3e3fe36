namespace zjSn5aE9I9hMi6xtPEc
{
    using System;
    using System.Collections;
    using System.Xml;

    /// <summary>
    /// The call to the licence web service. No licence service is reached from here: every
    /// query fails, so a check that asks it finds no licence.
    /// </summary>
    internal static class ServerTransport
    {
        internal static XmlDocument uOX8y80FFC(string sponsor, string method, Hashtable parameters)
        {
            throw new InvalidOperationException("No licence service is reachable from this machine.");
        }
    }
}
