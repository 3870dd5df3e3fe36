namespace SOLTADEX.Communication.Plus.Application.Basic
{
    /// <summary>
    /// 请求登录
    /// </summary>
    public class ReqLogonContract
    {
        public ReqLogonContract()
        {
        }

        public ReqLogonContract(string password, string userID, string systemToken)
        {
            this.Password = password;
            this.UserID = userID;
            this.SystemToken = systemToken;
        }

        public string Password { get; set; }

        public string UserID { get; set; }

        public string SystemToken { get; set; }
    }
}
