namespace SOLTADEX.Communication.Basic.Engine.ContractStyle.Stream
{
    /// <summary>
    /// 具有二进制序列化功能的通信合同基类.请求合同和响应合同都可直接继承自这个类.
    /// </summary>
    [System.Serializable]
    public abstract class BaseSerializeContract : System.ICloneable
    {
        /// <summary>
        /// 将合同序列化为二进制流
        /// </summary>
        public byte[] ToStream()
        {
            return ESBasic.Helpers.SerializeHelper.SerializeObject(this);
        }

        /// <summary>
        /// Creates a new object that is a copy of the current instance.
        /// </summary>
        /// <returns>
        /// A new object that is a copy of this instance.
        /// </returns>
        public object Clone()
        {
            return this.MemberwiseClone();
        }

        internal static T DeserializeFrom<T>(MessagePacket packet)
        {
            try
            {
                return (T)ESBasic.Helpers.SerializeHelper.DeserializeBytes(packet.Body.Data, packet.Body.Offset, packet.GetHeader().GetBodyLength());
            }
            catch (System.Exception)
            {
                return default(T);
            }
        }
    }
}
