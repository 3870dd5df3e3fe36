using System.Reflection;
using ESBasic.Emit.ForEntity;

namespace CompactSerializerCore
{
    /// <summary>
    /// Infrastructure's TypeMetadata under the type name that CompactObjectSerializer uses.
    /// </summary>
    internal class TypeQuicker : Infrastructure.TypeMetadata
    {
        public TypeQuicker(IPropertyQuicker propertyQuicker, PropertyInfo[] properties)
            : base(propertyQuicker, properties)
        {
        }
    }

    /// <summary>
    /// The serializer that CompactObjectSerializer.Instance() hands out.
    /// </summary>
    internal interface SerializerCore : Serialization.ISerializer
    {
    }
}
