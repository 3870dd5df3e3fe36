/*
 * Serializes classes property by property, in name order. Each value goes back through the base
 * DoSerialize, and reading uses DoDeserialize in the same order. Only settable properties without
 * NotSerializedCompactly are used. Each type's property list and accessor are built once and kept
 * in a locked dictionary, so writing and reading share one order. A static Default instance can be
 * replaced through SetDefault. GetFromat separately builds a text description of a type's layout:
 * a format string plus a parenthesised offset list. It recurses into nested types and moves one
 * running offset forward.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Collections.Generic;
using ESBasic.Emit.ForEntity;
using PropertyMapping;

using SOLTADEX.Communication.Plus.Helpers;
using SOLTADEX.Communication.Plus.Serialization;

namespace SOLTADEX.Communication.Plus.Serialization
{
    /// <summary>
    /// 基于类属性序列化的紧凑串行化器。
    /// </summary>
    public partial class CompactPropertySerializer : BaseCompactSerializer
    {
        /// <summary>
        /// 类型-属性信息的缓存字典。
        /// </summary>
        private Dictionary<Type, PropertyEntry> typePropertyInfoCache = new Dictionary<Type, PropertyEntry>();

        /// <summary>
        /// 获取默认实例。
        /// </summary>
        public static ICompactSerializer Default
        {
            get { return defaultInstance; }
        }

        /// <summary>
        /// 默认实例。
        /// </summary>
        private static ICompactSerializer defaultInstance = new CompactPropertySerializer();

        /// <summary>
        /// 设置默认串行化器。
        /// </summary>
        /// <param name="serializer"></param>
        public static void SetDefault(ICompactSerializer serializer)
        {
            defaultInstance = serializer;
        }

        /// <summary>
        /// The entry is built the first time a type is requested and reused after that. The lock
        /// covers both the check and the add, so two threads cannot add the same type.
        /// </summary>
        private PropertyEntry GetTypeEntry(Type type)
        {
            lock (typePropertyInfoCache)
            {
                if (!typePropertyInfoCache.ContainsKey(type))
                {
                    PropertyEntry newEntry = new PropertyEntry();
                    // Inherited attributes are also checked. Sorting is done in place on the
                    // stored array using culture-sensitive string comparison, and that fixed order
                    // is what makes the bytes readable later.
                    newEntry.SetProperties(ReflectionHelper.GetSettablePropertyInfos(type, p => p.GetCustomAttributes(typeof(NotSerializedCompactlyAttribute), true).Length == 0));
                    //按名称对属性进行排序
                    Array.Sort(newEntry.GetProperties(), (a, b) => a.Name.CompareTo(b.Name));

                    newEntry.SetQuicker(ReflectionHelper.CreateInstanceCreateAndVisitPropertyQuicker(type, null));

                    typePropertyInfoCache.Add(type, newEntry);
                }

                return typePropertyInfoCache[type];
            }
        }

        /// <summary>
        /// 序列化一个复杂类型时，必须重写此方法。
        /// </summary>
        /// <param name="type"></param>
        /// <param name="obj"></param>
        /// <param name="stream"></param>
        protected override void DoSerializeComplicatedType(Type type, object obj, MemoryStream stream)
        {
            // No names, counts or markers are written, so the bytes make sense only to a reader
            // with the same sorted property list. A nested complex value comes back into this
            // method through DoSerialize.
            PropertyEntry entry = this.GetTypeEntry(type);
            foreach (var pro in entry.GetProperties())
            {
                Type propertyType = pro.PropertyType;
                object value = entry.GetQuicker().GetPropertyValue(obj, pro.Name);
                DoSerialize(stream, propertyType, value);
            }
        }

        /// <summary>
        /// 反序列化一个复杂类型时，子类必须重写此方法。
        /// </summary>
        /// <param name="type"></param>
        /// <param name="buff"></param>
        /// <param name="offset"></param>
        /// <returns></returns>
        protected override object DoDeserializeComplicatedType(Type type, byte[] buff, ref int offset)
        {
            PropertyEntry entry = this.GetTypeEntry(type);
            // The type needs a parameterless constructor. The new object is filled in the same
            // name order used when writing, and each nested read moves offset forward.
            object obj = Activator.CreateInstance(type);

            foreach (var pro in entry.GetProperties())
            {
                Type propertyType = pro.PropertyType;
                object value = this.DoDeserialize(propertyType, buff, ref offset);
                this.SetPropertyValue(propertyType, entry.GetQuicker(), obj, pro.Name, value);
            }

            return obj;
        }

        /// <summary>
        /// 设置对象的属性值。
        /// </summary>
        /// <param name="propertyType">属性类型</param>
        /// <param name="quicker">属性访问器</param>
        /// <param name="obj">目标对象</param>
        /// <param name="propertyName">属性名称</param>
        /// <param name="value">属性值</param>
        private void SetPropertyValue(Type propertyType, IPropertyQuicker quicker, object obj, string propertyName, object value)
        {
            quicker.SetPropertyValue(obj, propertyName, value);
        }

        /// <summary>
        /// 获取类型的格式化信息。
        /// 例如：
        /// (1)EventMessage{Name:string@4^1;NotifySetID:int@256^2;Event:Event;IsUnInstallingEvent:bool@512^4;Message:string@16^8}(2)
        /// (1)表示格式化枚举模式。
        /// (2)需要写入的总字节数
        /// string@*^1 表示字符串，偏移量为*, 第一个要写入的是这个字符串的长度。
        /// Event@*^2 表示Event类型嵌套，偏移量为*，需要递归处理。
        /// </summary>
        /// <param name="fieldName">域名</param>
        /// <param name="type">类型</param>
        /// <param name="startOffet">开始偏移量</param>
        /// <param name="offsetBuilder">偏移量信息。</param>
        /// <param name="formats">格式化信息。</param>
        public void GetFromat(String fieldName, Type type, ref int startOffet, StringBuilder offsetBuilder, StringBuilder formats)
        {
            string typeName = type.Name;
            // A simple type passed in directly only appends to formats and leaves offsetBuilder
            // alone. A string records "^1" and does not move the offset. Other simple types move
            // it by their size: a size of 4 at offset 16 leaves startOffet at 20.
            if (Common.IsSimpleType(type))
            {
                if (typeName == "String")
                {
                    formats.Append(fieldName + ":string@" + startOffet + "^" + "1" + ";");
                }
                else
                {
                    int byteSize = Common.GetSimpleTypeSize(type);
                    formats.Append(fieldName + ":" + type.Name + "@" + startOffet + "^" + byteSize + ";");
                    startOffet = startOffet + byteSize;
                }

                return;
            }

            //将复杂类型的名称写入formats
            int beginFormatPos = formats.Length; //复杂类型格式化信息开始位置。
            // beginFormatPos is written out at the end as "(n)". beginOffset is the base for this
            // type's total byte count.
            int beginOffset = startOffet; //复杂类型自身的开始偏移量。
            formats.Append(typeName + "{");
            // Only the outermost complex type opens the offset list with "(". Nested calls keep
            // writing into the same list.
            if (offsetBuilder.Length <= 0)
            {
                offsetBuilder.Append("(" + startOffet);
            }
            else
            {
                offsetBuilder.Append(startOffet);
            }

            // The total size is inserted at this position later, after the properties are walked,
            // so "(16," becomes "(16^24,".
            int offsetSep = offsetBuilder.Length; //存储分隔符的位置，例如(16,16,32)
            offsetBuilder.Append(",");

            PropertyEntry entry = this.GetTypeEntry(type);
            foreach (var pro in entry.GetProperties())
            {
                Type propertyType = pro.PropertyType;
                int byteSize = 0;
                string subName = this.GetTypeStringFormatName(propertyType); //面向格式化字符串的简化名称
                string offsetInfo = fieldName + "." + subName + "@" + startOffet + "^";
                int pos = offsetBuilder.Length; //用于写Size
                // Inside a complex type, a string property still records "^1" but reserves 4 bytes
                // for its length. Other simple properties record and reserve their own size.
                if (Common.IsSimpleType(propertyType))
                {
                    if (subName == "string")
                    {
                        offsetInfo += "1"; //表示写string长度
                        byteSize = 4; //表示给该字符串的长度分配的字节数。
                    }
                    else
                    {
                        byteSize = Common.GetSimpleTypeSize(propertyType);
                        offsetInfo += byteSize;
                    }
                }
                offsetInfo += ";";

                // For simple properties, formats gets only the dotted name and type name, while
                // the offset and size go into offsetBuilder.
                if (Common.IsSimpleType(propertyType))
                {
                    offsetBuilder.Append(offsetInfo);
                    formats.Append(fieldName + "." + this.GetTypeStringFormatName(pro.PropertyType) + ";");
                    startOffet += byteSize;
                }
                else
                {
                    //首先记录实际类型的位置，然后再将该属性的实际格式化写入！
                    String newOffsetInfo = "@" + formats.Length + "^2";
                    // The nested entry records the current length of formats, which is where the
                    // recursive call starts writing that type's text, and tags it "^2".
                    offsetBuilder.Append(startOffet + newOffsetInfo + ";");

                    // The recursion shares startOffet, so the nested type's bytes also move the
                    // parent's offset forward.
                    GetFromat(fieldName + "." + subName, pro.PropertyType, ref startOffet, offsetBuilder, formats);
                }
            }

            int offsetSepChild = offsetBuilder.Length; //存储子类型分隔符的位置，例如(16,16,32)
            offsetBuilder.Append(",");

            // When FindSubType returns true, "^2" is inserted before the comma and appended after
            // it. Otherwise "^4" is used the same way and ")" closes the list. The later position
            // is filled first, so the insert at offsetSep afterwards does not shift
            // offsetSepChild.
            if (this.FindSubType(type, offsetBuilder))
            {
                offsetBuilder.Insert(offsetSepChild, "^2").Append("^2");
            }
            else
            {
                offsetBuilder.Insert(offsetSepChild, "^4").Append("^4").Append(")");
            }

            // Uses this type's own starting offset as the base and inserts the byte
            // count from it to here, e.g. a base of 16 and a final startOffet of 40 gives "^24".
            offsetBuilder.Insert(offsetSep, "^" + (startOffet - beginOffset));
            // A type whose text began at formats length 0 ends with "}(0)".
            formats.Append("}" + "(" + beginFormatPos + ")");
        }
    }
}
