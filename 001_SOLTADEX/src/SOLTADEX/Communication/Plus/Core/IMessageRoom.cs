using System.Collections.Generic;

/// <summary>
/// 一组消息类型的范围：从StartKey到MaxKeyValue。
/// </summary>
public interface IMessageRoom
{
    int StartKey { get; }

    int MaxKeyValue { get; }

    /// <summary>
    /// 要给服务端推送的消息类型列表。
    /// </summary>
    IList<int> PushKeyList { get; }
}
