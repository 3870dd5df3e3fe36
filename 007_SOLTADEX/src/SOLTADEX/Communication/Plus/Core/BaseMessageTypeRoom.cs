/*
 * Base for a room that owns a contiguous block of message type numbers. Subclasses declare
 * writable public int properties holding offsets. Initialize, run after StartKey is set, turns
 * each offset into an absolute key by adding StartKey and records the largest as MaxKeyValue.
 * Contains then tests membership in that inclusive range.
 */
using App.Localization;
using MessageTypeRooms;
using System;
using System.Collections.Generic;
using System.Reflection;

namespace SOLTADEX.Communication.Plus.Core
{
    public abstract class BaseMessageTypeRoom : IMessageTypeRoom
    {
        private int startKey;
        public int StartKey
        {
            get { return startKey; }
            set { startKey = value; }
        }

        private int maxKeyValue;
        public int MaxKeyValue
        {
            get { return maxKeyValue; }
        }

        public virtual void Initialize()
        {
            // Starting at startKey leaves MaxKeyValue equal to StartKey when no property
            // qualifies.
            maxKeyValue = startKey;
            Type type = this.GetType();
            PropertyInfo[] props = type.GetProperties(BindingFlags.Public | BindingFlags.Instance);//只处理共有实例属性
            foreach (var prop in props)
            {//这些属性必须可写，而且是整数，而且名称必须不是固定为那几个。
                bool isLegal = prop.CanWrite && (prop.PropertyType == typeof(int) && prop.Name != ResourceStringLoader.LoadResourceString(33136));
                if (!isLegal)
                {
                    continue;
                }

                int value = (int)prop.GetValue(this, null);
                // Example: StartKey 1000 and a property value 5 gives 1005; calling Initialize
                // again would read 1005 and store 2005.
                int realKey = value + startKey;
                if (realKey > maxKeyValue)
                {
                    maxKeyValue = realKey;
                }
                prop.SetValue(this, realKey, null);
            }
        }

        public virtual bool Contains(int messageType)
        {
            // Both ends are inclusive, so StartKey and MaxKeyValue themselves count as inside the
            // room.
            bool re = startKey <= messageType && messageType <= maxKeyValue;
            return re;
        }

        public virtual IList<int> PushKeyList
        {
            // A new empty list is returned on each read; subclasses override it to supply keys.
            get { return new List<int>(); }
        }
    }
}
