namespace SOLTADEX.Service4Web
{
    /// <summary>
    /// 与Web端交互的协议（请求、结果、通知）的基础接口；以JSON格式收发。
    /// </summary>
    public interface IBaseContract
    {
    }
}
