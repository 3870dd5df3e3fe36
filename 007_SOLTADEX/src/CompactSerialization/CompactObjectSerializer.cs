/*
 * Turns objects of custom types into bytes made from their readable and writable properties, reads
 * them back, and builds member text for a type. GetTypeQuicker builds and caches, for each type, a
 * property accessor and the eligible properties sorted by name. WriteCustom, ReadCustom and
 * AppendMemberCode all walk that same sorted list, which keeps the write order, read order and
 * computed offsets in step. The cache is shared by every call on an instance and is guarded by a
 * lock. A static instance is created when the class is first used, and SetInstance can replace it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using ESBasic;
using ESBasic.Helpers;
using ESBasic.Emit.ForEntity;
using ESBasic.Serialization;
using Annotations;
using Infrastructure;
using App.Localization;
using CompactSerializerCore;

namespace CompactSerialization
{
    class CompactObjectSerializer : ObjectSerialization.SerializerBase
    {
        /// <summary>
        /// Per-type cache, filled on the first request for a type and read on later ones; no shown
        /// code removes entries.
        /// </summary>
        Dictionary<Type, TypeQuicker> typeQuickerDictionary = new Dictionary<Type, TypeQuicker>();
        static SerializerCore instance;

        static CompactObjectSerializer()
        {
            instance = new CompactObjectSerializer();
        }

        public static SerializerCore Instance()
        {
            return instance;
        }

        /// <summary>
        /// Replaces what Instance returns for all later callers; the instance built by the static
        /// constructor is only the starting value.
        /// </summary>
        public static void SetInstance(SerializerCore serializer)
        {
            instance = serializer;
        }

        private TypeQuicker GetTypeQuicker(Type type)
        {
            // The check and the add share one lock, so two threads cannot both miss and then call
            // Add for the same key, which would throw on the duplicate.
            lock (typeQuickerDictionary)
            {
                if (!typeQuickerDictionary.ContainsKey(type))
                {
                    IPropertyQuicker propertyQuicker = PropertyQuickerFactory.CreatePropertyQuicker(type);
                    List<PropertyInfo> properties = new List<PropertyInfo>();
                    PropertyInfo[] allProperties = type.GetProperties();
                    foreach (PropertyInfo item in allProperties)
                    {
                        // A property is kept only if it has both a getter and a setter and carries
                        // neither attribute; passing true also counts attributes inherited from
                        // base declarations.
                        if (item.CanRead && item.CanWrite && item.GetCustomAttributes(typeof(GuardedMemberAttribute), true).Length == 0 && item.GetCustomAttributes(typeof(NotSerializedCompactlyAttribute), true).Length == 0)
                        {
                            properties.Add(item);
                        }
                    }
                    // Sorting by name gives a fixed order that does not depend on reflection
                    // order, and reading depends on matching the writer's order. For example,
                    // properties Name, Id and Age are handled as Age, Id, Name.
                    properties.Sort((x, y) => x.Name.CompareTo(y.Name));
                    TypeQuicker typeQuicker = new TypeQuicker(propertyQuicker, properties.ToArray());
                    typeQuickerDictionary.Add(type, typeQuicker);
                    return typeQuicker;
                }
                else
                {
                    TypeQuicker cached = typeQuickerDictionary[type];
                    return cached;
                }
            }
        }

        protected override void WriteCustom(Type type, object obj, MemoryStream stream)
        {
            if (obj == null)
            {
                // Null is written as a length of -1 with no body; ReadCustom checks for this
                // value.
                byte[] lengthBytes = ByteConverter.ToBytes(-1);
                stream.Write(lengthBytes, 0, lengthBytes.Length);
                return;
            }
            TypeQuicker typeQuicker = GetTypeQuicker(type);
            // The body goes into its own stream first because its size must be known before the
            // length prefix can be written.
            MemoryStream bodyStream = new MemoryStream();
            for (int i = 0; i < typeQuicker.GetProperties().Length; i++)
            {
                object value = typeQuicker.GetPropertyQuicker().GetValue(obj, typeQuicker.GetProperties()[i].Name);
                WriteValue(bodyStream, typeQuicker.GetProperties()[i].PropertyType, value);
            }
            byte[] body = bodyStream.ToArray();
            // The prefix takes 4 bytes before the body. A 10-byte body gives a 14-byte result,
            // with the length in bytes 0 to 3 and the body in bytes 4 to 13.
            byte[] result = new byte[body.Length + 4];
            byte[] bodyLengthBytes = ByteConverter.ToBytes(body.Length);
            body.CopyTo(result, 4);
            bodyLengthBytes.CopyTo(result, 0);
            stream.Write(result, 0, result.Length);
        }

        protected override object ReadCustom(Type type, byte[] buffer, ref int offset)
        {
            // The length only separates null (-1) from a present object. The body is then consumed
            // one property at a time in sorted order, and each read moves offset forward.
            int length = ByteConverter.Parse<int>(buffer, ref offset);
            object obj = null;
            if (length > -1)
            {
                // This needs a constructor that takes no arguments. A type with no eligible
                // properties comes back as a freshly built object.
                obj = Activator.CreateInstance(type);
                TypeQuicker typeQuicker = GetTypeQuicker(type);
                for (int i = 0; i < typeQuicker.GetProperties().Length; i++)
                {
                    object value = ReadValue(typeQuicker.GetProperties()[i].PropertyType, buffer, ref offset);
                    SetPropertyValue(type, typeQuicker.GetPropertyQuicker(), obj, typeQuicker.GetProperties()[i].Name, value);
                }
            }
            return obj;
        }

        private void SetPropertyValue(Type type, IPropertyQuicker propertyQuicker, object obj, string propertyName, object value)
        {
            // Value types take the ReflectionHelper path; all other types use the cached accessor.
            if (type.IsValueType)
            {
                ReflectionHelper.SetProperty(obj, propertyName, value);
            }
            else
            {
                propertyQuicker.SetValue(obj, propertyName, value);
            }
        }

        /// <summary>
        /// Appends text for one member and advances length, the running fixed byte offset. Text for
        /// members that follow a variable-sized member also includes tailBuilder, so their offset
        /// is the fixed number plus the tail. Nested custom types are handled recursively.
        /// </summary>
        public void AppendMemberCode(string name, Type type, ref int length, StringBuilder tailBuilder, StringBuilder codeBuilder)
        {
            if (ByteConverter.SupportType(type))
            {
                // A default instance is encoded only to learn the type's byte width.
                object defaultValue = Activator.CreateInstance(type);
                byte[] defaultBytes = ByteConverter.ToBytes(type, defaultValue);
                codeBuilder.Append(string.Format(ResourceStringLoader.LoadResourceString(550), name));
                codeBuilder.Append(string.Format(ResourceStringLoader.LoadResourceString(592), TypeHelper.GetClassSimpleName(type)));
                codeBuilder.Append(string.Format(ResourceStringLoader.LoadResourceString(624), length.ToString() + tailBuilder.ToString()));
                codeBuilder.Append(string.Format(ResourceStringLoader.LoadResourceString(668), defaultBytes.Length));
                codeBuilder.Append(ResourceStringLoader.LoadResourceString(704));
                // If length is 8 and the default encoding is 4 bytes, the next member starts at
                // 12.
                length = length + defaultBytes.Length;
                return;
            }

            if (type == typeof(string))
            {
                codeBuilder.Append(string.Format(ResourceStringLoader.LoadResourceString(550), name + ResourceStringLoader.LoadResourceString(710)));
                codeBuilder.Append(string.Format(ResourceStringLoader.LoadResourceString(592), ResourceStringLoader.LoadResourceString(720)));
                codeBuilder.Append(string.Format(ResourceStringLoader.LoadResourceString(624), length.ToString() + tailBuilder.ToString()));
                codeBuilder.Append(string.Format(ResourceStringLoader.LoadResourceString(668), 4));
                codeBuilder.Append(ResourceStringLoader.LoadResourceString(704));
                // Only the 4-byte size slot is fixed. The content after it has no fixed width, so
                // it is not added to length.
                length = length + 4;
                codeBuilder.Append(string.Format(ResourceStringLoader.LoadResourceString(550), name));
                codeBuilder.Append(string.Format(ResourceStringLoader.LoadResourceString(592), TypeHelper.GetClassSimpleName(type)));
                codeBuilder.Append(string.Format(ResourceStringLoader.LoadResourceString(624), length.ToString() + tailBuilder.ToString()));
                codeBuilder.Append(string.Format(ResourceStringLoader.LoadResourceString(668), name + ResourceStringLoader.LoadResourceString(710)));
                codeBuilder.Append(ResourceStringLoader.LoadResourceString(704));
                // Later members get this name's term in their offset text, which covers the
                // variable-sized content written here.
                tailBuilder.Append(string.Format(ResourceStringLoader.LoadResourceString(730), name));
                return;
            }

            if (type == typeof(byte[]))
            {
                codeBuilder.Append(string.Format(ResourceStringLoader.LoadResourceString(550), name + ResourceStringLoader.LoadResourceString(710)));
                codeBuilder.Append(string.Format(ResourceStringLoader.LoadResourceString(592), ResourceStringLoader.LoadResourceString(720)));
                codeBuilder.Append(string.Format(ResourceStringLoader.LoadResourceString(624), length.ToString() + tailBuilder.ToString()));
                codeBuilder.Append(string.Format(ResourceStringLoader.LoadResourceString(668), 4));
                codeBuilder.Append(ResourceStringLoader.LoadResourceString(704));
                length = length + 4;
                codeBuilder.Append(string.Format(ResourceStringLoader.LoadResourceString(550), name));
                codeBuilder.Append(string.Format(ResourceStringLoader.LoadResourceString(592), TypeHelper.GetClassSimpleName(type)));
                codeBuilder.Append(string.Format(ResourceStringLoader.LoadResourceString(624), length.ToString() + tailBuilder.ToString()));
                codeBuilder.Append(string.Format(ResourceStringLoader.LoadResourceString(668), name + ResourceStringLoader.LoadResourceString(710)));
                codeBuilder.Append(ResourceStringLoader.LoadResourceString(704));
                tailBuilder.Append(string.Format(ResourceStringLoader.LoadResourceString(730), name));
                return;
            }

            // Lists, dictionaries, other generic types and arrays append nothing and leave length
            // unchanged, so they add nothing to later offsets.
            if (type.IsGenericType && (type.GetGenericTypeDefinition() == typeof(IList<>) || type.GetGenericTypeDefinition() == typeof(List<>)))
            {
                return;
            }

            if (type.IsGenericType && (type.GetGenericTypeDefinition() == typeof(IDictionary<,>) || type.GetGenericTypeDefinition() == typeof(Dictionary<,>)))
            {
                return;
            }

            if (type.IsGenericType || type.IsArray)
            {
                return;
            }

            // A nested custom type first gets a 4-byte slot, which matches the prefix written by
            // WriteCustom. Its own properties then follow in sorted order and share the same
            // length and tail.
            string className = TypeHelper.GetClassSimpleName(type);
            codeBuilder.Append(string.Format(ResourceStringLoader.LoadResourceString(550), className + ResourceStringLoader.LoadResourceString(710)));
            codeBuilder.Append(string.Format(ResourceStringLoader.LoadResourceString(592), ResourceStringLoader.LoadResourceString(720)));
            codeBuilder.Append(string.Format(ResourceStringLoader.LoadResourceString(624), length.ToString() + tailBuilder.ToString()));
            codeBuilder.Append(string.Format(ResourceStringLoader.LoadResourceString(668), 4));
            codeBuilder.Append(ResourceStringLoader.LoadResourceString(704));
            length = length + 4;
            TypeQuicker typeQuicker = GetTypeQuicker(type);
            for (int i = 0; i < typeQuicker.GetProperties().Length; i++)
            {
                AppendMemberCode(typeQuicker.GetProperties()[i].Name, typeQuicker.GetProperties()[i].PropertyType, ref length, tailBuilder, codeBuilder);
            }
        }
    }
}
