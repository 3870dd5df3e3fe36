/*
 * Keeps a map from message type numbers to readable names, built from a set of rooms, and
 * registers the rooms' push keys with a target. The constructor only stores the rooms. Until
 * PushKeys runs, GetKeyName returns just the number for room keys. PushKeys first rejects rooms
 * whose key ranges overlap. It then reads each room's qualifying public int properties by
 * reflection and names them after the room type and property, and finally registers push keys if a
 * target is set. AddKeyName adds names without replacing ones already present.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using App.Localization;
using ESBasic.Helpers;
using MessageTypeNaming;
using PushServices;

namespace RoomRegistry
{
    internal class RoomKeyRegistry : IMessageTypeFactory
    {
        private IDictionary<int, string> messageTypeNames;  //消息类型对消息名称的映射
        private List<IMessageRoom> roomList;
        private IPushKeyTarget pushTarget;

        public RoomKeyRegistry(IEnumerable<IMessageRoom> rooms, IPushKeyTarget server)
        {
            messageTypeNames = new Dictionary<int, string>();
            roomList = new List<IMessageRoom>();
            pushTarget = null;
            // Copies the sequence into a new list, so later changes to the caller's collection are
            // not seen; a null sequence makes the List constructor throw.
            roomList = new List<IMessageRoom>(rooms);
            pushTarget = server;
        }

        public List<IMessageRoom> Rooms
        {
            // A null value becomes an empty list, so a later PushKeys records and registers
            // nothing.
            set { roomList = value ?? (new List<IMessageRoom>()); }
        }

        public IPushKeyTarget PushTarget
        {
            set { pushTarget = value; }
        }

        //两两判断各个区间有没有交集，如果有就说明定义冲突
        public void PushKeys()
        {
            // Each pair of rooms is compared once, since j starts after i; the first overlap
            // throws before any names are recorded or keys pushed.
            for (int i = 0; i < roomList.Count; i++)
            {
                var room = roomList[i];
                var range = new ESBasic.Collections.KeyScope(room.StartKey, room.MaxKeyValue);
                for (int j = i + 1; j < roomList.Count; j++)
                {//后面这些与之相比较，看有没有交集
                    var otherRoom = roomList[j];
                    if (range.Intersect(new ESBasic.Collections.KeyScope(otherRoom.StartKey, otherRoom.MaxKeyValue)))
                    {
                        throw new Exception(string.Format(ResourceStringLoader.LoadResourceString(33156), room.GetType(), otherRoom.GetType()));
                    }
                }
            }

            foreach (var v in roomList)
            {
                Type type = v.GetType();
                string typeName = TypeHelper.GetClassSimpleName(type);
                PropertyInfo[] props = type.GetProperties(BindingFlags.Public | BindingFlags.Instance);
                foreach (var prop in props)
                {//这些属性必须可写，而且是整数，而且名称必须不是固定为那几个。
                    bool isLegal = prop.CanWrite && (prop.PropertyType == typeof(int) && prop.Name != ResourceStringLoader.LoadResourceString(33136));
                    if (!isLegal)
                    {
                        continue;
                    }
                    // The property's current value is taken as the message type number.
                    int msgID = (int)prop.GetValue(v, null);
                    string msgName = string.Format(ResourceStringLoader.LoadResourceString(33256), typeName, prop.Name);
                    lock (messageTypeNames)
                    {
                        // Removing first lets a later room or property with the same number
                        // replace the earlier name instead of making Add throw on a duplicate key.
                        messageTypeNames.Remove(msgID);
                        messageTypeNames.Add(msgID, msgName);
                    }
                }//wend:属性
            }

            // Push keys are registered only when a target is set; every key of every room is
            // passed on as listed.
            if (pushTarget != null)
            {
                foreach (var v in roomList)
                {
                    foreach (int key in v.PushKeyList)
                    {
                        pushTarget.RegisterPushKey(key);
                    }
                }
            }
        }

        #region IMessageTypeFactory 成员

        public string GetKeyName(int messageType)
        {
            string _name;
            // Unknown types fall back to their decimal text, e.g. 42 gives "42".
            if (!messageTypeNames.ContainsKey(messageType))
            {
                _name = messageType.ToString();
            }
            else
            {
                _name = messageTypeNames[messageType];
            }

            return _name;
        }
        #endregion

        public void AddKeyName(int key, string value)
        {
            // The break makes this run at most once: a key already present keeps its name and the
            // new value is ignored.
            while (!messageTypeNames.ContainsKey(key))
            {
                messageTypeNames.Add(key, value);
                break;
            }
        }
    }
}
