/*
 * Base for a room whose message keys are public int properties written relative to StartKey.
 * Initialize turns each relative value into an absolute key by adding StartKey and keeps the
 * largest as MaxKeyValue, so Contains can test the inclusive range [StartKey, MaxKeyValue].
 * StartKey must be set before Initialize, and Initialize runs once, because each call adds
 * StartKey again.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace SOLTADEX.Communication.Plus.Core
{
    /// <summary>
    /// 服务端和客户端的消息类型的范围定义。
    /// </summary>
    public abstract class BaseMessageTypeRoom : IMessageRoom
    {
        #region 属性
		/// <summary>
		/// 起始点。
		/// </summary>
		public int StartKey { get { return startKey; } set { startKey = value; } }
        private int startKey;

        /// <summary>
        /// 最大值。
        /// </summary>
        public int MaxKeyValue { get { return maxKeyValue; } }

        private int maxKeyValue;
        #endregion

        #region 公共方法

        /// <summary>
        /// 初始化系统中的Key值。
        /// </summary>
        public virtual void Initialize()
        {
            // A room with no key properties ends with the one-value range [StartKey, StartKey].
            maxKeyValue = startKey;
            Type st = GetType();
            var ps = st.GetProperties(BindingFlags.Instance | BindingFlags.Public);

            foreach (PropertyInfo property in ps)
            {
                // Only writable public int properties count as keys; StartKey is the range's origin,
                // not a key.
                if (property.CanWrite && property.PropertyType == typeof(int) && property.Name != "MaxKeyValue" && property.Name != "StartKey")
                {
                    // With StartKey 1000, a property holding 5 becomes 1005, and MaxKeyValue rises
                    // to 1005 unless a larger key already set it.
                    int theKeyValue = (int)property.GetValue(this, null) + startKey;
                    if (theKeyValue > maxKeyValue)
                    {
                        maxKeyValue = theKeyValue;
                    }
                    property.SetValue(this, theKeyValue, null);
                }
            }
        }

        /// <summary>
        /// 指定的Key是否在范围内。
        /// </summary>
        public virtual bool Contains(int messageType)
        {
            // Both bounds are inclusive, so StartKey and MaxKeyValue themselves count as inside
            // the range.
            return (startKey <= messageType && messageType <= maxKeyValue);
        }

        /// <summary>
        /// 要给服务端推送的消息类型列表。
        /// </summary>
        public virtual IList<int> PushKeyList { get { return new List<int>(); } }
        #endregion
    }
}
