namespace Templating
{
    using App.Localization;
    using System;
    using System.Collections.Generic;
    using System.Runtime.CompilerServices;
    using System.Security.Cryptography;
    using System.Text;
    
    internal class ReportBuilder
    {
        #region Private Fields

        /// <summary>
        /// List of handshake informations
        /// </summary>
        private Dictionary<string, string> handshakeInfos;

        #endregion Private Fields
        #region Public Properties

        /// <summary>
        /// Get the value of "Sec-WebSocket-Accept" to reply to client.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [SpecialName]
        public string ComputeNonce()
        {
            // The client's key is joined to a fixed suffix, hashed with SHA-1, and the result is
            // encoded in Base64. A missing key goes in as an empty string.
            return Convert.ToBase64String(SHA1.Create().ComputeHash(Encoding.ASCII.GetBytes(Lookup(ResourceStringLoader.LoadResourceString(51338)) + ResourceStringLoader.LoadResourceString(51376))));
        }

        #endregion Public Properties
        #region Public Methods

        /// <summary>
        /// Get a value by the indicated key.
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string Lookup(string key)
        {
            string str;
            while (true)
            {
                if (this.handshakeInfos.ContainsKey(key))
                {
                    // A missing key gives an empty string instead of throwing, so the values built
                    // from it still format without error.
                    str = this.handshakeInfos[key].ToString();
                    break;
                }
                str = string.Empty;
                break;
            }
            return str;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [SpecialName]
        public string BuildSummary()
        {
            // The parts are appended in a fixed order. The accept value is computed fresh from the
            // client's key, while the other values are copied from the stored handshake entries.
            StringBuilder builder = new StringBuilder();
            builder.Append(ResourceStringLoader.LoadResourceString(51452));
            builder.AppendFormat(ResourceStringLoader.LoadResourceString(51544), this.Lookup(ResourceStringLoader.LoadResourceString(51576)));
            builder.AppendFormat(ResourceStringLoader.LoadResourceString(51594), this.Lookup(ResourceStringLoader.LoadResourceString(51632)));
            builder.AppendFormat(ResourceStringLoader.LoadResourceString(51656), this.ComputeNonce());
            builder.AppendFormat(ResourceStringLoader.LoadResourceString(51714), this.Lookup(ResourceStringLoader.LoadResourceString(51322)));
            builder.AppendFormat(ResourceStringLoader.LoadResourceString(51764), this.Lookup(ResourceStringLoader.LoadResourceString(51818)));
            // This closing text is appended last, after all the fields, and ends the reply.
            builder.Append(ResourceStringLoader.LoadResourceString(51298));
            string str = builder.ToString();
            
            return str;
        }

        #endregion Public Methods
    }
}
