/*
 * Two read-write flags: whether friend notification is enabled and whether its thread is used.
 */
namespace App.Friends
{
    /// <summary>
    /// 每当连接上线时，推Notify消息通知当前连接的其它此程序集EntryID的所有机器.
    /// </summary>
    internal interface IFriendNotifier
    {
        bool FriendNotifyEnabled { set; get; }

        bool UseFriendNotifyThread { set; get; }

    }
}
