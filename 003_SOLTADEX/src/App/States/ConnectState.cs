namespace App.States
{
    internal enum ConnectState
    {
        /// <summary>
        /// 默认连接.
        /// </summary>
        Idle,

        /// <summary>
        /// 每次连接后，连接上监听端口，收到的第一个包确定当前连接是本程序集、其它程序集、逻辑通道的哪一个,通信层交给上层的第一个包即为ClientInformation.
        /// </summary>
        Connecting,

        /// <summary>
        /// Values are implicit, 0 to 2, so member order determines them.
        /// </summary>
        Online
    }
}
