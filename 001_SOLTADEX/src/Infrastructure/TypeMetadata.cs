using System.Reflection;
using ESBasic.Emit.ForEntity;

namespace Infrastructure
{
    /// <summary>
    /// The properties of a type that the serializer writes, in writing order, with the quicker that reads and sets them.
    /// </summary>
    internal class TypeMetadata
    {
        private IPropertyQuicker propertyQuicker;
        private PropertyInfo[] properties;

        public TypeMetadata(IPropertyQuicker propertyQuicker, PropertyInfo[] properties)
        {
            this.propertyQuicker = propertyQuicker;
            this.properties = properties;
        }

        public IPropertyQuicker GetPropertyQuicker()
        {
            return this.propertyQuicker;
        }

        public PropertyInfo[] GetProperties()
        {
            return this.properties;
        }
    }
}
