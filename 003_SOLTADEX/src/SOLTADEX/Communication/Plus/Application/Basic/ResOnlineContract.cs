/*
 * Carries one online flag, which is false when the object is built with the empty constructor.
 */
namespace SOLTADEX.Communication.Plus.Application.Basic
{
    /// <summary>
    /// 返回在线状态
    /// </summary>
    public class ResOnlineContract
    {
        public ResOnlineContract()
        { }
        public ResOnlineContract(bool _online)
        {
            this.Online = _online;
        }
        public bool Online { get; set; }
    }
}
