/*
 * Answers integer-coded info requests whose codes come from SOLTADEXInfoTypes. Initialize must
 * supply the type codes, configuration, session manager and platform service before any other
 * call. HandleSessionBuilt binds the sender to the destination user named in a serialized
 * SessionBuiltContract. HandleRequest returns one of three byte arrays: the serialized
 * configuration, the current authorization, or the main server endpoint encoded as UTF-8. Accepts
 * reports whether a code belongs to the info-type set.
 */
using System.Text;
using ESBasic.Security;
using SOLTADEX;
using SOLTADEX.Contracts;
using SOLTADEX.Platform;

namespace ServerRequests
{
  internal class ServerRequestHandler : RequestHandlerBase, IServerRequestFilter
  {
    private SOLTADEXInfoTypes infoTypes;
    private SessionManager sessionManager;
    private IPlatformService platformService;
    private SOLTADEXConfiguration configuration = null;

    public void Initialize(SOLTADEXInfoTypes infoTypes, SOLTADEXConfiguration configuration, SessionManager sessionManager, IPlatformService platformService)
    {
      this.infoTypes = infoTypes;
      this.configuration = configuration;
      this.sessionManager = sessionManager;
      this.platformService = platformService;
    }

        public void HandleSessionBuilt(string a, int b, byte[] t)
        {
            // Any other code is ignored without error.
            if (b == this.infoTypes.SessionBuilt)
            {
                SessionBuiltContract sessionBuiltContract = ContractSerializer.Instance().Deserialize<SessionBuiltContract>(t, 0);
                this.sessionManager.BindSession(a, sessionBuiltContract.DestUserID);
            }
        }

        public byte[] HandleRequest(string a, int b, byte[] t)
        {
            if (b == this.infoTypes.GetConfiguration)
            {
                SOLTADEXConfigurationContract configurationContract = new SOLTADEXConfigurationContract(this.configuration);
                // Code is the MD5 string of the first argument, so each caller gets a value
                // derived from its own identifier.
                configurationContract.Code = SecurityHelper.MD5String(a);
                return ContractSerializer.Instance().Serialize<SOLTADEXConfigurationContract>(configurationContract);
            }
            else if (b == this.infoTypes.GetAuthorization)
            {
                AuthorizationContract authorizationContract = new AuthorizationContract(UserContext.CurrentAuthorization());
                return ContractSerializer.Instance().Serialize<AuthorizationContract>(authorizationContract);
            }
            else if (b == this.infoTypes.QueryMainServerIPE)
            {
                // The request body is read as UTF-8 text and passed to the platform lookup.
                System.String ipe = Encoding.UTF8.GetString(t);
                string input = this.platformService.QueryMainServerIpe(ipe);
                // When the lookup finds nothing, this returns null instead of an empty array.
                if (input == null) return null;
                return Encoding.UTF8.GetBytes(input);
            }

            // Codes matched by no branch, including SessionBuilt, produce a null reply.
            return null;
        }

        public bool Accepts(int a)
        {
            return this.infoTypes.Contains(a);
        }
    }
}
