/*
 * Serializes and deserializes objects with one of two serializers: SerializeHelper for
 * BaseSerializeContract types and the default ObjectSerializer for everything else.
 */
using System;
using ESBasic.Helpers;
using SOLTADEX.Communication.Basic.Engine.ContractStyle.Stream;
using SOLTADEX.Communication.Plus.Application.CustomizeInfo;

namespace App.Serialization
{
    /// <summary>
    /// 有些类不明原因只能由基类反序列化。
    /// </summary>
    internal static class SerializationHelper
    {
        private static Type typeOfBaseSerializeContract;

        static SerializationHelper()
        {
            typeOfBaseSerializeContract = typeof(BaseSerializeContract);
        }

        public static byte[] Serialize<T>(T obj)
        {
            // Tests the runtime object, so a null obj or any non-contract value goes to the
            // default serializer.
            bool b = obj is BaseSerializeContract;
            if (b == true)
            {
                return SerializeHelper.SerializeObject(obj);
            }
            else 
            {
                return Infrastructure.ObjectSerializer.DefaultSerializer().Serialize<T>(obj);
            }
        }

        public static T Deserialize<T>(byte[] a, int b) where T : new()
        {
            Type t = typeof(T);
            // Tests the static type instead. IsSubclassOf is false for BaseSerializeContract
            // itself, so only derived types take this branch.
            if (t.IsSubclassOf(typeOfBaseSerializeContract))
            {
                 // Reads from offset b to the end of the array; for example, a 10-byte array with
                 // b = 4 gives 6 bytes.
                 return (T)SerializeHelper.DeserializeBytes(a, b, a.Length - b);
            }
            else
            {
                return Infrastructure.ObjectSerializer.DefaultSerializer().Deserialize<T>(a, b);
            }
        }
    }
}
