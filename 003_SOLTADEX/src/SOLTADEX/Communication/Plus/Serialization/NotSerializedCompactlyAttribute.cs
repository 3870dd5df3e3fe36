using System;

namespace SOLTADEX.Communication.Plus.Serialization
{
    /// <summary>
    /// 标记属性（字段）不支持紧凑使用。
    /// </summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class NotSerializedCompactlyAttribute : Attribute
    {
    }
}
