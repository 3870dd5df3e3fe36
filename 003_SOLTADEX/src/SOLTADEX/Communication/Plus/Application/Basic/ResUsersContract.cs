/*
 * Carries a list of user strings. The constructor stores the caller's list reference itself, so
 * later changes to that list show here.
 */
using System.Collections.Generic;

namespace SOLTADEX.Communication.Plus.Application.Basic
{
    /// <summary>
    /// 返回在线用户
    /// </summary>
    public class ResUsersContract
    {
        public ResUsersContract()
        { }
        public ResUsersContract(List<string> users)
        {
            this.UserList = users;
        }
        public List<string> UserList { get; set; }
    }
}
