/*
 * Builds a lookup from integer message keys to readable names taken from room objects, after first
 * checking that no two rooms' key ranges overlap. RebuildKeyIndex does this in three steps: it
 * compares ranges pairwise, maps each room's writable public int property values to
 * "ClassName_PropertyName", and registers every room's push keys when a dispatcher is set.
 * GetKeyName falls back to the key's decimal text. SetRooms and SetKeyCollector only replace
 * inputs, so their effect appears after the next RebuildKeyIndex call.
 */
using System;
using System.Collections.Generic;

class MessageKeyRegistry : KeyFormatterBase
{
    private System.Collections.Generic.IDictionary<int, string> keyNames;

    private List<IMessageRoom> rooms;

    private MessageRelay.MessageDispatcher
            messageDispatcher;

    public MessageKeyRegistry(
            System.Collections.Generic.IEnumerable<IMessageRoom> roomList,
            MessageRelay.MessageDispatcher dispatcher)
    {
                    keyNames = new System.Collections.Generic.Dictionary<
                                    int, string>();
        rooms = new List<IMessageRoom>();
        messageDispatcher = null;

        // Copies the supplied rooms into a new list, replacing the empty one created just above.
        rooms = new List<IMessageRoom>(roomList);
        messageDispatcher = dispatcher;
    }

    public void SetRooms(List<IMessageRoom> roomList)
    {
        // Null becomes an empty list, so a later RebuildKeyIndex loops over nothing instead of
        // failing on rooms.Count; a non-null list is stored as the caller's own reference.
        rooms = roomList ?? new List<IMessageRoom>();
    }

    public void SetKeyCollector(MessageRelay.MessageDispatcher dispatcher)
    {
        messageDispatcher = dispatcher;
    }

    public void RebuildKeyIndex()
    {
        // 检查Key是否重复。
        for (int i = 0; i < rooms.Count; ++i)
        {
            IMessageRoom room = rooms[i];
            ESBasic.Collections.KeyScope myScope = new ESBasic.Collections.KeyScope(room.StartKey
                            , room.MaxKeyValue);

            // Each pair is compared once because j starts after i; with three rooms the checks are
            // (0,1), (0,2) and (1,2), and the first overlap throws before any names are indexed.
            for (int j = i + 1; j < rooms.Count; j++)
            {
                IMessageRoom otherRange = rooms[j];

                if (
                        myScope.Intersect(new ESBasic.Collections.KeyScope(otherRange.StartKey
                                        , otherRange.MaxKeyValue)))
                {
                    throw new Exception(string.Format("类型{0}与类型{1}的定义范围出现重叠，"
                            + "请检查定义。", room.GetType(), otherRange.GetType()));
                }
            }
        }

        // 整合字典
        foreach (IMessageRoom room in rooms)
        {
            Type st = room.GetType();
            string className = ESBasic.Helpers.TypeHelper.GetClassSimpleName(st);
            System.Reflection.PropertyInfo[] ps = st
                            .GetProperties(System.Reflection.BindingFlags.Instance
                            | System.Reflection.BindingFlags.Public);
            foreach (System.Reflection.PropertyInfo property in ps)
            {
                // Uses the same filter as BaseMessageTypeRoom.Initialize, so the indexed keys are
                // exactly the properties that Initialize shifted by StartKey.
                if (!property.CanWrite || property.PropertyType != typeof(int)
                        || property.Name == "MaxKeyValue" || property.Name == "StartKey")
                {
                    continue;
                }
                int key = (int)property.GetValue(room, null);
                string name = string.Format("{0}_{1}", className, property.Name);
                lock(keyNames)
                {
                    // Removing before adding lets a later room or property overwrite an earlier
                    // name for the same key, where Add alone would throw on the duplicate.
                    keyNames.Remove(key);
                    keyNames.Add(key, name);
                }
			}
        }

        if (messageDispatcher != null)
        {
            foreach (IMessageRoom room in rooms)
            {
                foreach (int messageType in room.PushKeyList)
                {
                    messageDispatcher.RegisterMessageType(messageType);
                }
            }
        }
    }

    public string GetKeyName(int messageType)
    {
        // For an unknown key the caller still gets readable text; for example, 1005 with no entry
        // returns "1005".
        if (!keyNames.ContainsKey(messageType))
        {
            return messageType.ToString();
        }

        return keyNames[messageType];
    }

    public void AddKeyName(int messageType, string name)
    {
        // Adds only when the key is absent, so an existing name is kept; the loop runs at most
        // once because ContainsKey is true after Add.
        while (!keyNames.ContainsKey(messageType))
        {
            keyNames.Add(messageType, name);
        }
    }
}
