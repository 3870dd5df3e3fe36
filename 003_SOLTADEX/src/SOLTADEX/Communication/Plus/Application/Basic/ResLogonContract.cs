/*
 * Adds no members of its own. It only forwards the five logon arguments, unchanged and in order,
 * to LogonFullResponse.
 */
namespace SOLTADEX.Communication.Plus.Application.Basic
{
    /// <summary>
    /// 返回登录
    /// </summary>
    public class ResLogonContract : LogonFullResponse
    {
        public ResLogonContract()
        {
        }


        public ResLogonContract(LogonResult result, string failureCause, bool P2P, bool group,bool useAsP2PServer)
            : base(result, failureCause, P2P, group,useAsP2PServer)
        { }
    }
}
