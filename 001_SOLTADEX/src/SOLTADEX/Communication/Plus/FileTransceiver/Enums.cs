namespace SOLTADEX.Communication.Plus.FileTransceiver
{
    /// <summary>
    /// total and transfered are byte counts; the fraction done is transfered / total.
    /// </summary>
    public delegate void CbFileSendedProgress(string projectID, ulong total, ulong transfered);

    public delegate void CbFileTransCompleted(string projectID);

    public delegate void CbFileTransDisruptted(string projectID, FileTransDisrupttedType disrupttedType, string cause);

    /// <summary> 表示项目传输的中断原因。</summary>
    public enum FileTransDisrupttedType
    {
        /// <summary> 对方拒绝接收此文件。</summary>
        RejectAccepting = 0,

        /// <summary> 自己主动中断。</summary>
        ActiveCancel = 1,
        
        /// <summary> 对方主动中断。</summary>
        DestCancel = 2,

        /// <summary> 对方下线</summary>
        DestOffline = 3,

        /// <summary> 可靠的P2P通道关闭 </summary>
        ReliableP2PChannelClosed = 4,

        /// <summary> 自己下线</summary>
        SelfOffline = 5,

        /// <summary> 内部致命错误。</summary>
        InnerError = 6,

        /// <summary> 对方内部致命错误。</summary>
        DestInnerError = 7,

        /// <summary> 网速太慢 </summary>
        NetworkSpeedSlow = 8,

        /// <summary>
        /// No comment says what this value means; the name is the only guide.
        /// </summary>
        ReadFileBlocked = 9,

        SendThreadNotStarted = 10,

        /// <summary> 发送第一个包超时 </summary>
        Timeout4FirstPackage = 11
    }

    /// <summary>
    /// Tells the receiver how to read each package while a folder is being sent.
    /// </summary>
    public enum PackageType
    {
        /// <summary> 传输的是文件本身。</summary>
        FileTransferingPackage = 0,

        /// <summary> 传输文件夹，发送当前文件夹下一个文件。</summary>
        FoldTransferingNextFile = 1,

        /// <summary> 传输文件夹，发送当前文件夹下的一个新的子文件夹。</summary>
        NewChildFolder = 2,

        /// <summary> 传输文件夹已完成。</summary>
        Finished = 3
    }
}
