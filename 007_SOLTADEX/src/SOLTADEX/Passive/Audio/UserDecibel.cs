namespace SOLTADEX.Passive.Audio;

/// <summary>
/// 返回用户分贝数据
/// </summary>
public class UserDecibel
{
    /// <summary>
    /// 用户帐号
    /// </summary>
    public string UserID;
    /// <summary>
    /// 分贝值
    /// </summary>
    public int Decibel;
}
