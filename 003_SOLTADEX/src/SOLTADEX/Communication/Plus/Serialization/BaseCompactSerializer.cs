using System;
using System.IO;
using ESBasic.Emit.Runtimes;
using ESBasic.Emit.ForEntity;
using ESBasic;


namespace SOLTADEX.Communication.Plus.Serialization
{
    /// <summary>
    /// 紧凑串行化器的基类。
    /// </summary>
    public abstract class BaseCompactSerializer : ICompactSerializer
    {
        /// <summary>
        /// 序列化指定的对象。
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="obj"></param>
        /// <returns></returns>
        public byte[] Serialize<T>(T obj)
        {
            return this.Serialize(typeof(T), obj);
        }

        /// <summary>
        /// 序列化指定的对象。
        /// </summary>
        /// <param name="type"></param>
        /// <param name="obj"></param>
        /// <returns></returns>
        public byte[] Serialize(Type type, object obj)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                DoSerialize(ms, type, obj);
                // ToArray copies only the written length, not the stream's spare capacity.
                return ms.ToArray();
            }
        }

        /// <summary>
        /// 串行化一个对象的递归函数。
        /// </summary>
        /// <param name="stream"></param>
        /// <param name="type"></param>
        /// <param name="obj"></param>
        protected void DoSerialize(MemoryStream stream, Type type, object obj)
        {
            if (Common.IsSimpleType(type))
            {
                Common.ToBytes(stream, obj);
            }
            else if (type.IsEnum)
            {
                // Enums are always written as a 4-byte int through a conversion, which assumes the
                // value fits in an int.
                Common.ToBytes(stream, Convert.ToInt32(obj));
            }
            else
            {
                //如果是其他特殊类型，进行特殊序列化
                if (!CustomizeExtenseSerialize(stream, type, obj))
                {
                    this.DoSerializeComplicatedType(type, obj, stream);
                }
            }
        }

        /// <summary>
        /// 自定义扩充的可序列化类型。
        /// </summary>
        /// <param name="stream"></param>
        /// <param name="type"></param>
        /// <param name="obj"></param>
        /// <returns></returns>
        protected virtual bool CustomizeExtenseSerialize(MemoryStream stream, Type type, object obj)
        {
            return false;
        }

        /// <summary>
        /// 序列化一个复杂类型时，子类必须重写此方法。
        /// </summary>
        /// <param name="type"></param>
        /// <param name="obj"></param>
        /// <param name="stream"></param>
        protected abstract void DoSerializeComplicatedType(Type type, object obj, MemoryStream stream);

        /// <summary>
        /// 反序列化指定类型的对象。
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="buff"></param>
        /// <param name="startIndex"></param>
        /// <returns></returns>
        public T Deserialize<T>(byte[] buff, int startIndex) where T : new()
        {
            int offset = startIndex;
            // offset starts at startIndex and advances through nested reads; the caller gets no
            // final position back.
            object rtnObj = DoDeserialize(typeof(T), buff, ref offset);
            return (T)rtnObj;
        }

        /// <summary>
        /// 反序列化指定类型的对象。
        /// </summary>
        /// <param name="type"></param>
        /// <param name="buff"></param>
        /// <param name="offset"></param>
        /// <returns></returns>
		protected object DoDeserialize(Type type, byte[] buff, ref int offset)
        {
            if (Common.IsSimpleType(type))
            {
                return Common.ToSimpleObj(type, buff, ref offset);
            }
            else if (type.IsEnum)
            {
                int value = Common.ToInt(buff, ref offset);
                Array enumValues = Enum.GetValues(type);
                // Values at or past the count of members that are not defined members are clamped
                // to the last defined member's value.
                if (enumValues.Length > 0 && value >= enumValues.Length && !Enum.IsDefined(type, Enum.ToObject(type, value)))
                {
                    value = Convert.ToInt32(enumValues.GetValue(enumValues.Length - 1));
                }

                // The value is returned as a boxed int and not an enum instance.
                return value;
            }
            else
            {
                //进行特殊化的反序列化
                object specialObj;
                // Must consume exactly the bytes its matching serialize hook wrote, or every later
                // field is misread.
                if (CustomizeExtenseDeserialize(type, buff, ref offset, out specialObj))
                {
                    return specialObj;
                }

                return this.DoDeserializeComplicatedType(type, buff, ref offset);
            }
        }

        /// <summary>
        /// 自定义扩充的可反序列化类型。
        /// </summary>
        /// <param name="type"></param>
        /// <param name="buff"></param>
        /// <param name="offset"></param>
        /// <param name="obj"></param>
        /// <returns></returns>
        protected virtual bool CustomizeExtenseDeserialize(Type type, byte[] buff, ref int offset, out object obj)
        {
            obj = null;
            return false;
        }

        /// <summary>
        /// 反序列化一个复杂类型时，子类必须重写此方法。
        /// </summary>
        /// <param name="type"></param>
        /// <param name="buff"></param>
        /// <param name="offset"></param>
        /// <returns></returns>
        protected abstract object DoDeserializeComplicatedType(Type type, byte[] buff, ref int offset);


    }
}
