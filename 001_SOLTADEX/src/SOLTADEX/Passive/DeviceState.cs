namespace SOLTADEX.Passive
{
    /// <summary>
    /// 终端设备的当前状态。
    /// </summary>
    public enum DeviceState
    {
        /// <summary> 正常。 </summary>
        Normal = 0,

        /// <summary> 设备不存在。</summary>
        NotExist = 1,

        /// <summary> 设备正在被占用。 </summary>
        InUsing = 2,

        /// <summary> 设备非法。 </summary>
        Invalid = 3
    }
}
