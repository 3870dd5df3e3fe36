/*
 * Turns objects into bytes by way of their public properties that can be both read and written,
 * reads them back, and can describe the byte layout as text. GetTypeInfo builds and caches, for
 * each type, the filtered property list sorted by name along with a property accessor.
 * WriteObject, ReadObject and AppendTypeSchema all walk that same list, so values on the wire and
 * rows in the schema follow one name order. An object is written as a length int followed by its
 * property values, and null is written as -1 with no body. A shared default instance is created in
 * the static constructor and can be replaced through SetDefaultInstance.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;

namespace ObjectSerialization
{
    internal class PropertySerializer : aXrZOtDOxabXAQl23P.FormatterBase
    {
        /// <summary>
        /// Holds one entry per type. It is read and filled only while locked on itself, so
        /// concurrent first uses of a type do not build or add the same key twice.
        /// </summary>
        private Dictionary<Type, J7w6PRpunMFty7ZeK2.TypeInfo> typeInfoCache;
        /// <summary>
        /// Set by the static constructor before any static member is used, and replaceable through
        /// SetDefaultInstance.
        /// </summary>
        private static eF10nRS9yBjB6Ehoeg.SerializerBase defaultInstance;

        public static eF10nRS9yBjB6Ehoeg.SerializerBase GetDefaultInstance()
        {
            return defaultInstance;
        }

        public static void SetDefaultInstance(eF10nRS9yBjB6Ehoeg.SerializerBase instance)
        {
            defaultInstance = instance;
        }

        private J7w6PRpunMFty7ZeK2.TypeInfo GetTypeInfo(Type type)
        {
            lock (typeInfoCache)
            {
                if (typeInfoCache.ContainsKey(type))
                {
                    return typeInfoCache[type];
                }

                // The accessor and the property list are stored together, so later reads and
                // writes reuse them instead of reflecting again.
                ESBasic.Emit.ForEntity.IPropertyQuicker quicker = ESBasic.Emit.ForEntity.PropertyQuickerFactory.CreatePropertyQuicker(type);
                List<PropertyInfo> properties = new List<PropertyInfo>();
                PropertyInfo[] allProperties = type.GetProperties();
                for (int i = 0; i < allProperties.Length; i++)
                {
                    PropertyInfo property = allProperties[i];
                    // A property needs both a getter for writing and a setter for reading back, so
                    // any property without both is left out.
                    if (!(property.CanRead && property.CanWrite))
                    {
                        continue;
                    }
                    // Either attribute, declared on the property or inherited, removes the
                    // property from every layout.
                    bool serializable = property.GetCustomAttributes(typeof(App.Markers.MemberFlagAttribute), true).Length == 0
                        && property.GetCustomAttributes(typeof(ESBasic.Serialization.NotSerializedCompactlyAttribute), true).Length == 0;
                    if (serializable)
                    {
                        properties.Add(property);
                    }
                }

                // Sorting by name gives the writer, the reader and the schema one fixed order. For
                // example, properties Name and Age are always handled as Age, then Name.
                properties.Sort((x, y) => x.Name.CompareTo(y.Name));
                J7w6PRpunMFty7ZeK2.TypeInfo info = new J7w6PRpunMFty7ZeK2.TypeInfo(quicker, properties.ToArray());
                typeInfoCache.Add(type, info);
                return info;
            }
        }

        protected override void WriteObject(Type type, object value, MemoryStream stream)
        {
            if (value == null)
            {
                // -1 is the null marker that ReadObject checks for; a real length is never
                // negative.
                byte[] nullMarker = ESBasic.ByteConverter.ToBytes<int>(-1);
                stream.Write(nullMarker, 0, nullMarker.Length);
                return;
            }

            J7w6PRpunMFty7ZeK2.TypeInfo info = GetTypeInfo(type);
            // The values go into a separate stream first, so their total size is known before the
            // prefix is written. A 10-byte body is written as the length 10, followed by those 10
            // bytes.
            MemoryStream body = new MemoryStream();
            for (int i = 0; i < info.GetProperties().Length; i++)
            {
                object propertyValue = info.GetPropertyQuicker().GetValue(value, info.GetProperties()[i].Name);
                WriteValue(body, info.GetProperties()[i].PropertyType, propertyValue);
            }

            byte[] data = body.ToArray();
            byte[] lengthBytes = ESBasic.ByteConverter.ToBytes<int>(data.Length);
            stream.Write(lengthBytes, 0, lengthBytes.Length);
            stream.Write(data, 0, data.Length);
        }

        protected override object ReadObject(Type type, byte[] buffer, ref int offset)
        {
            // The length is used only to tell null from non-null. The properties are then read one
            // after another, each ReadValue call moving offset forward.
            int length = ESBasic.ByteConverter.Parse<int>(buffer, ref offset);
            object instance = null;
            if (length > -1)
            {
                // The type needs a parameterless constructor, because the instance is created
                // before any property is set.
                instance = Activator.CreateInstance(type);
                J7w6PRpunMFty7ZeK2.TypeInfo info = GetTypeInfo(type);
                for (int i = 0; i < info.GetProperties().Length; i++)
                {
                    object propertyValue = ReadValue(info.GetProperties()[i].PropertyType, buffer, ref offset);
                    SetPropertyValue(type, info.GetPropertyQuicker(), instance, info.GetProperties()[i].Name, propertyValue);
                }
            }
            return instance;
        }

        private void SetPropertyValue(Type type, ESBasic.Emit.ForEntity.IPropertyQuicker quicker, object target, string propertyName, object value)
        {
            // The path is chosen by whether the declaring type is a value type: value types go
            // through ReflectionHelper, and all other types use the cached accessor.
            if (type.IsValueType)
            {
                ESBasic.Helpers.ReflectionHelper.SetProperty(target, propertyName, value);
                return;
            }
            quicker.SetValue(target, propertyName, value);
        }

        /// <summary>
        /// Appends rows for a member and its nested properties to schema, recursing in the same
        /// sorted order as WriteObject. Offset is moved forward by each fixed size, and trace
        /// collects the names of variable-length fields that later offsets depend on.
        /// </summary>
        public void AppendTypeSchema(string name, Type type, ref int offset, StringBuilder trace, StringBuilder schema)
        {
            if (ESBasic.ByteConverter.SupportType(type))
            {
                // The size comes from converting a default instance, so a type whose default
                // converts to 4 bytes moves offset by 4.
                object sample = Activator.CreateInstance(type);
                byte[] sampleBytes = ESBasic.ByteConverter.ToBytes(type, sample);
                schema.Append(string.Format(ResourceStrings.StringTable.jocHkRfkPeS(550), (object)name));
                schema.Append(string.Format(ResourceStrings.StringTable.jocHkRfkPeS(592), (object)ESBasic.Helpers.TypeHelper.GetClassSimpleName(type)));
                schema.Append(string.Format(ResourceStrings.StringTable.jocHkRfkPeS(624), (object)(offset.ToString() + trace.ToString())));
                schema.Append(string.Format(ResourceStrings.StringTable.jocHkRfkPeS(668), (object)sampleBytes.Length));
                schema.Append(ResourceStrings.StringTable.jocHkRfkPeS(704));
                offset = offset + sampleBytes.Length;
                return;
            }

            // Two rows are written here: a 4-byte length field, then the content, whose size is
            // named by that length field. Offset moves only by the 4, because the content size is
            // not fixed.
            if (type == typeof(string) || type == typeof(byte[]))
            {
                schema.Append(string.Format(ResourceStrings.StringTable.jocHkRfkPeS(550), (object)(name + ResourceStrings.StringTable.jocHkRfkPeS(710))));
                schema.Append(string.Format(ResourceStrings.StringTable.jocHkRfkPeS(592), (object)ResourceStrings.StringTable.jocHkRfkPeS(720)));
                schema.Append(string.Format(ResourceStrings.StringTable.jocHkRfkPeS(624), (object)(offset.ToString() + trace.ToString())));
                schema.Append(string.Format(ResourceStrings.StringTable.jocHkRfkPeS(668), (object)4));
                schema.Append(ResourceStrings.StringTable.jocHkRfkPeS(704));
                offset = offset + 4;
                schema.Append(string.Format(ResourceStrings.StringTable.jocHkRfkPeS(550), (object)name));
                schema.Append(string.Format(ResourceStrings.StringTable.jocHkRfkPeS(592), (object)ESBasic.Helpers.TypeHelper.GetClassSimpleName(type)));
                schema.Append(string.Format(ResourceStrings.StringTable.jocHkRfkPeS(624), (object)(offset.ToString() + trace.ToString())));
                schema.Append(string.Format(ResourceStrings.StringTable.jocHkRfkPeS(668), (object)(name + ResourceStrings.StringTable.jocHkRfkPeS(710))));
                schema.Append(ResourceStrings.StringTable.jocHkRfkPeS(704));
                // Later offsets are shown as the number plus this suffix, since they shift by the
                // content length.
                trace.Append(string.Format(ResourceStrings.StringTable.jocHkRfkPeS(730), (object)name));
                return;
            }

            // Generic and array types add no rows and leave offset unchanged.
            if (type.IsGenericType || type.IsArray)
            {
                return;
            }

            string typeName = ESBasic.Helpers.TypeHelper.GetClassSimpleName(type);
            schema.Append(string.Format(ResourceStrings.StringTable.jocHkRfkPeS(550), (object)(typeName + ResourceStrings.StringTable.jocHkRfkPeS(710))));
            schema.Append(string.Format(ResourceStrings.StringTable.jocHkRfkPeS(592), (object)ResourceStrings.StringTable.jocHkRfkPeS(720)));
            schema.Append(string.Format(ResourceStrings.StringTable.jocHkRfkPeS(624), (object)(offset.ToString() + trace.ToString())));
            schema.Append(string.Format(ResourceStrings.StringTable.jocHkRfkPeS(668), (object)4));
            schema.Append(ResourceStrings.StringTable.jocHkRfkPeS(704));
            // The 4 bytes counted here match the length prefix that WriteObject puts before a
            // nested object's body.
            offset = offset + 4;

            J7w6PRpunMFty7ZeK2.TypeInfo info = GetTypeInfo(type);
            for (int i = 0; i < info.GetProperties().Length; i++)
            {
                AppendTypeSchema(info.GetProperties()[i].Name, info.GetProperties()[i].PropertyType, ref offset, trace, schema);
            }
        }

        static PropertySerializer()
        {
            defaultInstance = new PropertySerializer();
        }
    }
}
