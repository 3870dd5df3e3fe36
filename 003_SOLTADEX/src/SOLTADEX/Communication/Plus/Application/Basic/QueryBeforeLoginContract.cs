/*
 * Defines a pre-login request with an integer query type and text content, and a reply that
 * carries one response string.
 */
namespace SOLTADEX.Communication.Plus.Application.Basic
{
    /// <summary>
    /// 登录前查询
    /// </summary>
    public class QueryBeforeLoginContract
    {
        public int QueryType { get; set; }

        public string Content { get; set; }
    }

    /// <summary>
    /// 返回登录前的查询
    /// </summary>
    public class ResQueryBeforeLoginContract
    {
        public string Response { get; set; }
    }
}
