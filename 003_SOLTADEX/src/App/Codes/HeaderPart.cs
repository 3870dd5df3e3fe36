namespace App.Codes
{
    /// <summary>
    /// 每个XMO服务器端上绑定的的CB业务系列
    /// </summary>
    internal enum HeaderPart
    {
        /// <summary>
        /// 即时聊天
        /// </summary>
        Request,

        /// <summary>
        /// Values are implicit, Request 0 and Response 1, so reordering the members changes their
        /// numbers.
        /// </summary>
        Response

    }
}
