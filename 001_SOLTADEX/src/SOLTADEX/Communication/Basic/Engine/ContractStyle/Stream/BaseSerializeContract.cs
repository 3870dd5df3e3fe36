/*
 * Base for contracts that serialize themselves whole to bytes through SerializeHelper and are
 * rebuilt from the body of a FramePacket. Clone returns a shallow copy.
 */
using System;

namespace SOLTADEX.Communication.Basic.Engine.ContractStyle.Stream
{
    /// <summary>
    /// 传输契约的基类
    /// </summary>
    [Serializable]
    public abstract class BaseSerializeContract : ICloneable
    {
        /// <summary>
        /// 转换为字节数组
        /// </summary>
        /// <returns></returns>
        public byte[] ToStream()
        {
            return ESBasic.Helpers.SerializeHelper.SerializeObject(this);
        }

        /// <summary>
        /// 返回自身的拷贝
        /// </summary>
        /// <returns></returns>
        public object Clone()
        {
            // Memberwise copy, so fields of reference type are shared with the original.
            return MemberwiseClone();
        }

        /// <summary>
        /// 将字节缓冲还原为某契约
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="packet"></param>
        /// <returns></returns>
        internal static T RestoreFromBuffer<T>(O94cTGvi7VgUPEG6nGC.FramePacket packet)
        {
            try
            {
                // Deserializes Body.Data from Body.Offset for the length given by the packet
                // header. Any failure, including a cast to the wrong T, returns default(T), which
                // is null for reference types.
                return (T)ESBasic.Helpers.SerializeHelper.DeserializeBytes(packet.Body.Data,
                    packet.Body.Offset, packet.CVvxr12pLUJ().SV3x6lZqkrN());
            }
            catch (Exception)
            {
                return default(T);
            }
        }
    }
}
