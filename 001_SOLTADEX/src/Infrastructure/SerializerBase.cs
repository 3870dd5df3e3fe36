using System.Reflection;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Serialization;

namespace Infrastructure
{
    /// <summary>
    /// 紧凑的二进制序列化器的基类。简单类型按ESBasic.ByteConverter的字节写入；string和byte[]写4字节的长度
    /// （null为-1）再写内容（string为UTF-8）；List、数组写4字节的个数（null为-1）再依次写每一项；Dictionary写个数
    /// 再依次写键和值；其它类型交给WriteObject和ReadObject。
    /// </summary>
    internal abstract class SerializerBase : ISerializer
    {
        public byte[] Serialize<T>(T obj)
        {
            return this.Serialize(typeof(T), obj);
        }

        public byte[] Serialize(Type type, object obj)
        {
            MemoryStream ms = new MemoryStream();
            this.WriteValue(ms, type, obj);
            return ms.ToArray();
        }

        public T Deserialize<T>(byte[] buffer, int offset) where T : new()
        {
            return (T)this.ReadValue(typeof(T), buffer, ref offset);
        }

        protected abstract void WriteObject(Type type, object obj, MemoryStream ms);

        protected abstract object ReadObject(Type type, byte[] buffer, ref int startIndex);

        protected void WriteValue(MemoryStream ms, Type type, object value)
        {
            if (ESBasic.ByteConverter.SupportType(type))
            {
                byte[] bytes = ESBasic.ByteConverter.ToBytes(type, value);
                ms.Write(bytes, 0, bytes.Length);
                return;
            }

            if (type == typeof(string) || type == typeof(byte[]))
            {
                byte[] content = value == null ? null : (type == typeof(string) ? Encoding.UTF8.GetBytes((string)value) : (byte[])value);
                this.WriteLength(ms, content == null ? -1 : content.Length);
                if (content != null)
                {
                    ms.Write(content, 0, content.Length);
                }
                return;
            }

            Type itemType = SerializerBase.GetItemType(type);
            if (itemType != null)
            {
                ICollection items = (ICollection)value;
                this.WriteLength(ms, items == null ? -1 : items.Count);
                if (items != null)
                {
                    foreach (object item in items)
                    {
                        this.WriteValue(ms, itemType, item);
                    }
                }
                return;
            }

            Type[] pairTypes = SerializerBase.GetPairTypes(type);
            if (pairTypes != null)
            {
                IDictionary pairs = (IDictionary)value;
                this.WriteLength(ms, pairs == null ? -1 : pairs.Count);
                if (pairs != null)
                {
                    foreach (DictionaryEntry pair in pairs)
                    {
                        this.WriteValue(ms, pairTypes[0], pair.Key);
                        this.WriteValue(ms, pairTypes[1], pair.Value);
                    }
                }
                return;
            }

            // A view or action declared by its interface or abstract base, or a work or page kept
            // in fields (written for the binary formatter: it marks fields NonSerialized), can't be
            // rebuilt property by property: it goes whole, as its own type.
            if (SerializerBase.GoesWhole(type))
            {
                byte[] whole = null;
                if (value != null)
                {
                    MemoryStream stream = new MemoryStream();
                    new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter().Serialize(stream, value);
                    whole = stream.ToArray();
                }
                this.WriteValue(ms, typeof(byte[]), whole);
                return;
            }

            this.WriteObject(type, value, ms);
        }

        protected object ReadValue(Type type, byte[] buffer, ref int startIndex)
        {
            if (ESBasic.ByteConverter.SupportType(type))
            {
                return ESBasic.ByteConverter.Parse(type, buffer, ref startIndex);
            }

            if (type == typeof(string) || type == typeof(byte[]))
            {
                int length = ESBasic.ByteConverter.Parse<int>(buffer, ref startIndex);
                if (length < 0)
                {
                    return null;
                }
                byte[] content = new byte[length];
                Buffer.BlockCopy(buffer, startIndex, content, 0, length);
                startIndex += length;
                return type == typeof(string) ? (object)Encoding.UTF8.GetString(content) : content;
            }

            Type itemType = SerializerBase.GetItemType(type);
            if (itemType != null)
            {
                int count = ESBasic.ByteConverter.Parse<int>(buffer, ref startIndex);
                if (count < 0)
                {
                    return null;
                }
                IList items = type.IsArray ? (IList)Array.CreateInstance(itemType, count) : (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(itemType));
                for (int i = 0; i < count; i++)
                {
                    object item = this.ReadValue(itemType, buffer, ref startIndex);
                    if (type.IsArray)
                    {
                        items[i] = item;
                    }
                    else
                    {
                        items.Add(item);
                    }
                }
                return items;
            }

            Type[] pairTypes = SerializerBase.GetPairTypes(type);
            if (pairTypes != null)
            {
                int count = ESBasic.ByteConverter.Parse<int>(buffer, ref startIndex);
                if (count < 0)
                {
                    return null;
                }
                IDictionary pairs = (IDictionary)Activator.CreateInstance(typeof(Dictionary<,>).MakeGenericType(pairTypes));
                for (int i = 0; i < count; i++)
                {
                    object key = this.ReadValue(pairTypes[0], buffer, ref startIndex);
                    pairs[key] = this.ReadValue(pairTypes[1], buffer, ref startIndex);
                }
                return pairs;
            }

            if (SerializerBase.GoesWhole(type))
            {
                byte[] whole = (byte[])this.ReadValue(typeof(byte[]), buffer, ref startIndex);
                return whole == null ? null : new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter().Deserialize(new MemoryStream(whole));
            }

            return this.ReadObject(type, buffer, ref startIndex);
        }

        private void WriteLength(MemoryStream ms, int length)
        {
            ms.Write(ESBasic.ByteConverter.ToBytes(length), 0, 4);
        }

        private static bool GoesWhole(Type type)
        {
            return type.IsInterface || type.IsAbstract || (type.IsSerializable && !type.IsValueType && Array.Exists(type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic), f => f.IsNotSerialized));
        }

        /// <summary>
        /// The item type of an array, List&lt;T&gt; or IList&lt;T&gt;; null for any other type.
        /// </summary>
        private static Type GetItemType(Type type)
        {
            if (type.IsArray)
            {
                return type.GetElementType();
            }
            if (type.IsGenericType && (type.GetGenericTypeDefinition() == typeof(List<>) || type.GetGenericTypeDefinition() == typeof(IList<>)))
            {
                return type.GetGenericArguments()[0];
            }
            return null;
        }

        /// <summary>
        /// The key and value types of a Dictionary&lt;K,V&gt; or IDictionary&lt;K,V&gt;; null for any other type.
        /// </summary>
        private static Type[] GetPairTypes(Type type)
        {
            if (type.IsGenericType && (type.GetGenericTypeDefinition() == typeof(Dictionary<,>) || type.GetGenericTypeDefinition() == typeof(IDictionary<,>)))
            {
                return type.GetGenericArguments();
            }
            return null;
        }
    }
}
