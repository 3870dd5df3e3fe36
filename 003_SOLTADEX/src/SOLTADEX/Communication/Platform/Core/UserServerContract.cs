using ESBasic;
using ESBasic.Helpers;
using System;
using SOLTADEX.Communication.Plus;
using SOLTADEX.Communication.Platform.Core;


namespace SOLTADEX.Communication.Platform.Core
{
    /// <summary>
    /// 用户端与服务端的约定Contract对象
    /// </summary>
    public class UserServerContract
    {
        /// <summary>
        /// 用户ID
        /// </summary>
        public String UserID { get; set; }

        /// <summary>
        /// 服务端名称
        /// </summary>
        public String ServerID { get; set; }
    }
}
