/*
 * Holds the per-type pair that CompactPropertySerializer caches: the property array and the
 * accessor that reads and writes those properties by name. The getters return the stored array and
 * accessor themselves, so sorting the returned array reorders the stored one.
 */
using System.Reflection;
using ESBasic.Emit.ForEntity;

namespace PropertyMapping
{
    /// <summary>
    /// 类型的属性信息及属性访问器。
    /// </summary>
    internal sealed class PropertyEntry
    {
        private IPropertyQuicker propertyQuicker;
        private PropertyInfo[] propertyInfos;

        /// <summary>
        /// Both fields stay null until the setters are called, so the getters return null before
        /// then.
        /// </summary>
        public PropertyEntry()
        {
        }

        public PropertyEntry(IPropertyQuicker quicker, PropertyInfo[] infos)
        {
            this.propertyQuicker = quicker;
            this.propertyInfos = infos;
        }

        /// <summary>
        /// 获取属性访问器。
        /// </summary>
        public IPropertyQuicker GetQuicker()
        {
            return this.propertyQuicker;
        }

        /// <summary>
        /// 设置属性访问器。
        /// </summary>
        public void SetQuicker(IPropertyQuicker quicker)
        {
            this.propertyQuicker = quicker;
        }

        /// <summary>
        /// 获取属性信息。
        /// </summary>
        public PropertyInfo[] GetProperties()
        {
            return this.propertyInfos;
        }

        /// <summary>
        /// 设置属性信息。
        /// </summary>
        public void SetProperties(PropertyInfo[] infos)
        {
            this.propertyInfos = infos;
        }
    }
}
