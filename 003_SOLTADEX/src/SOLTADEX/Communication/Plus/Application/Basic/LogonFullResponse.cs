 

/*
 * Extends the logon response with three flags: peer-to-peer enabled, use as peer-to-peer server,
 * and group relations enabled. All three can be set after construction.
 */
namespace SOLTADEX.Communication.Plus.Application.Basic
{
    public class LogonFullResponse : LogonResponse
    {
        public LogonFullResponse()
        { }

        /// <summary>
        /// The result and failure cause go to the base constructor. The group flag comes before the
        /// server flag here, so callers must keep that order.
        /// </summary>
        public LogonFullResponse(LogonResult result, string _failureCause, bool _P2P, bool _groupRelationEnabled,bool _useAsP2PServer)
            : base(result, _failureCause)
        {
            this.P2PEnabled = _P2P;
            this.UseAsP2PServer = _useAsP2PServer;
            this.GroupRelationEnabled = _groupRelationEnabled;
        }

        public bool P2PEnabled { get; set; }

        public bool UseAsP2PServer { get; set; }

        public bool GroupRelationEnabled { get; set; }
         
    }
}
