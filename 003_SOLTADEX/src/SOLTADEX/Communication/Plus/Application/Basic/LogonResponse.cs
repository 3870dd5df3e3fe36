namespace SOLTADEX.Communication.Plus.Application.Basic
{
    /// <summary>
    /// 登录的结果，及失败的原因。
    /// </summary>
    public class LogonResponse
    {
        public LogonResponse()
        { }

        public LogonResponse(LogonResult result, string _failureCause)
        {
            this.LogonResult = result;
            this.FailureCause = _failureCause;
        }

        public LogonResult LogonResult { get; set; }

        public string FailureCause { get; set; }
    }
}
