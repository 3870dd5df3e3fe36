using SOLTADEX.Communication.Basic.Server;

namespace App.Security
{
    /// <summary>
    /// 仅仅用于测试，完成第一个VerifyUser的接口，
    /// </summary>
    internal class AuthenticationHandler : IAuthenticator
    {
        public bool VerifyUser(string loginName, string loginPass, string serialNo, out string returnMsg)
        {
            returnMsg = "本服务器校验模块暂时未实现validateLogin模块！";
            return true;
        }

        public string GetSessionKey(SOLTADEX.Communication.Basic.AgileIPE ipe, int userName, string password)
        {
            return null;
        }

        public AuthenticationHandler()
        {
        }
    }
}
