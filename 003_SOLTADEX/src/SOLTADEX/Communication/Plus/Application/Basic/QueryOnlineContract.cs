/*
 * Names the user whose online status is requested. The empty constructor leaves UserID null until
 * it is assigned.
 */
namespace SOLTADEX.Communication.Plus.Application.Basic
{
    /// <summary>
    /// 查询在线状态
    /// </summary>
    public class QueryOnlineContract
    {
        public QueryOnlineContract() { }
        public QueryOnlineContract(string targetUserID)
        {
            this.UserID = targetUserID;
        }
        /// <summary>
        /// 需要查询的用户ID
        /// </summary>
        public string UserID { get; set; }
    }

  
}
