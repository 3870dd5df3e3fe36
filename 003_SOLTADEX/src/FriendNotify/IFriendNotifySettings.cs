namespace FriendNotify
{
    /// <summary>
    /// Settings for sending notifications to friends.
    /// </summary>
    internal interface IFriendNotifySettings
    {
        /// <summary>
        /// 是否启用了通知
        /// </summary>
        bool FriendNotifyEnabled { get; set; }

        /// <summary>
        /// 是否使用线程
        /// </summary>
        bool UseFriendNotifyThread { get; set; }
    }

}
