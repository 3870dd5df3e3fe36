using System.Reflection;
using ESBasic.Emit.ForEntity;

namespace CompactSerializerCore
{
    /// <summary>
    /// Infrastructure's TypeMetadata under the names that CompactObjectSerializer calls.
    /// </summary>
    internal class TypeQuicker : Infrastructure.TypeMetadata
    {
        public TypeQuicker(IPropertyQuicker propertyQuicker, PropertyInfo[] properties)
            : base(propertyQuicker, properties)
        {
        }

        public IPropertyQuicker CaYEwjDw2()
        {
            return this.GetPropertyQuicker();
        }

        public PropertyInfo[] prex3wATI()
        {
            return this.GetProperties();
        }
    }

    /// <summary>
    /// The serializer that CompactObjectSerializer.Instance() hands out.
    /// </summary>
    internal interface SerializerCore : Serialization.ISerializer
    {
    }
}
