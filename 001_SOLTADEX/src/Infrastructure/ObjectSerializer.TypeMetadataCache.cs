/*
 * Builds and caches, per type, the list of properties that object serialization reads and writes,
 * together with a property accessor from PropertyQuickerFactory. An entry is created on the first
 * request for a type and kept for the life of the serializer instance, so later calls only do a
 * dictionary lookup.
 */
using System;
using System.Collections.Generic;
using MarkerAttributes;

namespace Infrastructure
{
    partial class ObjectSerializer
    {
        private Dictionary<Type, TypeMetadata> typeMetadatas = new Dictionary<Type, TypeMetadata>();

        private TypeMetadata GetTypeMetadata(Type type)
        {
            // The lock covers both the lookup and the insert, so concurrent first requests for one
            // type build a single entry.
            lock (typeMetadatas)
            {
                if (!typeMetadatas.ContainsKey(type))
                {
                    ESBasic.Emit.ForEntity.IPropertyQuicker propertyQuicker = ESBasic.Emit.ForEntity.PropertyQuickerFactory.CreatePropertyQuicker(type);
                    System.Reflection.PropertyInfo[] properties = type.GetProperties();
                    List<System.Reflection.PropertyInfo> propertyList = new List<System.Reflection.PropertyInfo>();
                    for (int i = 0; i < properties.Length; ++i)
                    {
                        // Only read-write properties qualify, since each value must be read when
                        // writing and set again when reading.
                        if (!properties[i].CanRead || !properties[i].CanWrite)
                        {
                            continue;
                        }
                        if (properties[i].GetCustomAttributes(typeof(CapabilityAttribute), true).Length > 0)//忽略此属性
                        {
                            continue;
                        }
                        if (properties[i].GetCustomAttributes(typeof(ESBasic.Serialization.NotSerializedCompactlyAttribute), true).Length > 0)//忽略此属性
                        {
                            continue;
                        }

                        propertyList.Add(properties[i]);
                    }

                    // Sorting by name gives one fixed order shared by writing, reading and
                    // ExplainType; e.g. properties Name and Age are always handled as Age, then
                    // Name.
                    propertyList.Sort(delegate(System.Reflection.PropertyInfo x, System.Reflection.PropertyInfo y) { return x.Name.CompareTo(y.Name); });
                    TypeMetadata ps = new TypeMetadata(propertyQuicker, propertyList.ToArray());
                    typeMetadatas.Add(type, ps);
                }

                
                return typeMetadatas[type];
            }


        }
    }
}
