using System.Reflection;

namespace SOLTADEX.Communication.Plus.Application.CustomizeInfo
{
    /// <summary>
    /// 自定义信息的类型定义的基类：子类的每个公共的int属性是一种信息类型的值。
    /// </summary>
    public abstract class BaseInformationTypes
    {
        /// <summary>
        /// 指定的值是否为其中的一种信息类型。
        /// </summary>
        public virtual bool Contains(int informationType)
        {
            foreach (PropertyInfo property in this.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public))
            {
                if (property.PropertyType == typeof(int) && property.CanRead && (int)property.GetValue(this, null) == informationType)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
