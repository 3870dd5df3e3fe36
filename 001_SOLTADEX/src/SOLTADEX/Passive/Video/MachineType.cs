/*
 * Terminal kinds with explicit values, which differ from ClientType, where DotNET is 1 and Android
 * is 2.
 */
namespace SOLTADEX.Passive.Video
{
    /// <summary>
    /// 终端的类型。
    /// </summary>
    public enum MachineType
    {
        DotNET = 0,
        Android = 1,
        IOS = 2,
        Unknown = 3
    }
}
