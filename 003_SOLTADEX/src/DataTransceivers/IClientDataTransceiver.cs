namespace DataTransceivers
{
    /// <summary>
    /// ClientDataTransceiver 对象是每个程序集共享的通讯对象；它同时操作
    /// 网络被动引擎和网络主动引擎.
    /// </summary>
    internal interface IClientDataTransceiver
    {
        #region Others

        /// <summary>
        /// GetConnectionCount
        /// </summary>
        /// <returns></returns>
        int GetConnectionCount();
      
        #endregion
    }
}
