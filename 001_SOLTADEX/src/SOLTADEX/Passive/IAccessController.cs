namespace SOLTADEX.Passive
{
    /// <summary>
    /// 访问控制器。
    /// </summary>
    public interface IAccessController
    {
        /// <summary> 是否允许访问。</summary>
        bool AllowAccess(string guestID, MultimediaDeviceType type);
    }   
}
