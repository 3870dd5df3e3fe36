/*
 * Sends a named remote call through ServerTransport.uOX8y80FFC and converts its XML reply.
 * QueryServer matches method against five embedded names and copies the positional args into a
 * Hashtable under embedded parameter names. It parses the reply's InnerText as a bool or DateTime,
 * or returns null where the reply is ignored. Any exception and any unmatched method also yield
 * null, so a failed call looks the same as one that returns nothing.
 */
using System;
using System.Collections;
using System.Xml;
using Resources;
using zjSn5aE9I9hMi6xtPEc;

namespace RemoteQueries
{
    internal class ServerQueryClient
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static object QueryServer(string sponsor, string method, object[] args)
        {
            try
            {
                // This branch needs at least seven args; fewer raises IndexOutOfRangeException,
                // which the catch turns into null.
                if (method == ResourceDecoder.ReadEmbeddedString(21488))
                {
                    Hashtable parameters = new Hashtable();
                    parameters.Add(ResourceDecoder.ReadEmbeddedString(22510), args[0]);
                    parameters.Add(ResourceDecoder.ReadEmbeddedString(22534), args[1]);
                    parameters.Add(ResourceDecoder.ReadEmbeddedString(22556), args[2]);
                    parameters.Add(ResourceDecoder.ReadEmbeddedString(22574), args[3]);
                    parameters.Add(ResourceDecoder.ReadEmbeddedString(22590), args[4]);
                    parameters.Add(ResourceDecoder.ReadEmbeddedString(22600), args[5]);
                    parameters.Add(ResourceDecoder.ReadEmbeddedString(22608), args[6]);
                    XmlDocument result = ServerTransport.uOX8y80FFC(sponsor, method, parameters);
                    // bool.Parse accepts only true or false, ignoring case and surrounding
                    // whitespace; any other reply throws and ends in null.
                    return bool.Parse(result.InnerText);
                }

                if (method == ResourceDecoder.ReadEmbeddedString(20974))
                {
                    Hashtable parameters = new Hashtable();
                    XmlDocument result = ServerTransport.uOX8y80FFC(sponsor, method, parameters);
                    // DateTime.Parse reads the reply using the current culture's formats.
                    return DateTime.Parse(result.InnerText);
                }

                if (method == ResourceDecoder.ReadEmbeddedString(20928))
                {
                    Hashtable parameters = new Hashtable();
                    parameters.Add(ResourceDecoder.ReadEmbeddedString(22534), args[0]);
                    parameters.Add(ResourceDecoder.ReadEmbeddedString(22574), args[1]);
                    XmlDocument result = ServerTransport.uOX8y80FFC(sponsor, method, parameters);
                    return bool.Parse(result.InnerText);
                }

                if (method == ResourceDecoder.ReadEmbeddedString(21244))
                {
                    Hashtable parameters = new Hashtable();
                    parameters.Add(ResourceDecoder.ReadEmbeddedString(22534), args[0]);
                    parameters.Add(ResourceDecoder.ReadEmbeddedString(22574), args[1]);
                    // The key filled from args[0] in the first branch is filled from args[2] here,
                    // so argument order differs per method.
                    parameters.Add(ResourceDecoder.ReadEmbeddedString(22510), args[2]);
                    // The reply is discarded; the null result is the same whether or not the
                    // transport throws.
                    ServerTransport.uOX8y80FFC(sponsor, method, parameters);
                    return null;
                }

                if (method == ResourceDecoder.ReadEmbeddedString(21456))
                {
                    Hashtable parameters = new Hashtable();
                    parameters.Add(ResourceDecoder.ReadEmbeddedString(22534), args[0]);
                    parameters.Add(ResourceDecoder.ReadEmbeddedString(22574), args[1]);
                    parameters.Add(ResourceDecoder.ReadEmbeddedString(22510), args[2]);
                    parameters.Add(ResourceDecoder.ReadEmbeddedString(22626), args[3]);
                    parameters.Add(ResourceDecoder.ReadEmbeddedString(22646), args[4]);
                    ServerTransport.uOX8y80FFC(sponsor, method, parameters);
                    return null;
                }
            }
            catch (Exception)
            {
            }

            return null;
        }
    }
}
