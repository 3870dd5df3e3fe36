using SOLTADEX.Communication.Basic;
namespace SOLTADEX.Communication.Plus.Application.Basic
{
    /// <summary> 登录的结果。</summary>
    public enum LogonResult
    {
        /// <summary> 登陆成功。</summary>
        Succeed = 0,
        
        /// <summary> 登錄失败</summary>
        Failed = 1,
        
        /// <summary> 登陆失败，原因是已经登录了。</summary>
        HadLoggedOn = 2,
        
        /// <summary> 登陆失败，原因是版本不匹配。</summary>
        VersionMismatched = 3
    }      
}
