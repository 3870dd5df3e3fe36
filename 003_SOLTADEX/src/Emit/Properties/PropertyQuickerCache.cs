/*
 * Pairs an IPropertyQuicker with a PropertyInfo array so the two can be stored and fetched
 * together. Both come from the two-argument constructor or the setters and are returned as the
 * same references, without checks.
 */
using ESBasic.Emit.ForEntity;
using System.Reflection;

namespace Emit.Properties
{
    internal sealed class PropertyQuickerCache
    {
        /// <summary>表示简化方式操作实体类属性的属性操作器</summary>
        private IPropertyQuicker propertyQuicker;
        private PropertyInfo[] properties;

        /// <summary>
        /// Leaves both fields null until the setters run.
        /// </summary>
        public PropertyQuickerCache()
        {
        }

        public PropertyQuickerCache(IPropertyQuicker quicker, PropertyInfo[] ary)
        {
            this.propertyQuicker = quicker;
            this.properties = ary;
        }

        // 返回属性操作器
        public IPropertyQuicker GetPropertyQuicker()
        {
            return this.propertyQuicker;
        }

        // 设置属性操作器
        public void SetPropertyQuicker(IPropertyQuicker a)
        {
            this.propertyQuicker = a;
        }

        // 返回属性集合
        public PropertyInfo[] GetProperties()
        {
            return this.properties;
        }

        // 设置属性集合
        public void SetProperties(PropertyInfo[] a)
        {
            this.properties = a;
        }

    }

}
