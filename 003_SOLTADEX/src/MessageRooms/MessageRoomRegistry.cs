/*
 * Builds a lookup from integer message codes to readable names by reflecting over a list of
 * message type rooms, and can also pass each room's push keys to a key processor. Rooms and the
 * processor come from the constructor or the setters, and RegisterRooms must run before GetKeyName
 * returns anything other than the code as text. RegisterRooms first rejects rooms whose key ranges
 * overlap, then fills keyNames from each room's int properties, then routes push keys. AddKeyName
 * can add names afterwards without replacing existing ones.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using T3O1RZdbOD8IBEL4F0W;
using ESBasic.Helpers;
using ESBasic.Collections;


namespace MessageRooms
{
    /// <summary>
    /// MessageType解释器。
    /// </summary>
    internal class MessageRoomRegistry: SeXLkNdPePsiBa6Hrdd.MessageNameResolver
    {
        public MessageRoomRegistry()
        {
        }

        public MessageRoomRegistry(IEnumerable<T3O1RZdbOD8IBEL4F0W.MessageTypeRoom> messageTypeRooms, qqwNXSiImedid934lxP.KeyProcessor processer)
        {
            // The rooms are copied into a new list, so later changes to the caller's collection do
            // not affect registration.
            this.messageTypeRooms = new List<T3O1RZdbOD8IBEL4F0W.MessageTypeRoom>(messageTypeRooms);
            this.keyProcessor = processer;
        }

        /// <summary>
        /// A null value becomes an empty list, so the loops in RegisterRooms still run without
        /// error.
        /// </summary>
        public List<T3O1RZdbOD8IBEL4F0W.MessageTypeRoom> MessageTypeRooms { set { this.messageTypeRooms = value ?? new List<T3O1RZdbOD8IBEL4F0W.MessageTypeRoom>(); } }

        public qqwNXSiImedid934lxP.KeyProcessor KeyProcessor { set { this.keyProcessor = value; } }

        public void RegisterRooms()
        {
            //check duplcation            
            for (int index = 0; index < this.messageTypeRooms.Count - 1; index++)
            {
                // Each pair of rooms is compared once; with three rooms the pairs checked are
                // (0,1), (0,2) and (1,2).
                MessageTypeRoom roomOne = this.messageTypeRooms[index];
                ESBasic.Collections.KeyScope scope1 = new KeyScope(roomOne.StartKey, roomOne.MaxKeyValue);                
                for (int j = index + 1; j < this.messageTypeRooms.Count; j++)
                {
                    MessageTypeRoom roomTwo = this.messageTypeRooms[j];
                    KeyScope scope2 = new KeyScope(roomTwo.StartKey, roomTwo.MaxKeyValue);                    
                    if (scope1.Intersect(scope2))
                    {
                        // Registration stops here, before any names are added, when the key ranges
                        // of two rooms intersect.
                        throw new Exception(string.Format("Mapping Exception: intersecion between: {0} and {1}", roomOne.GetType(), roomTwo.GetType()));
                    }
                }  
            }

            //register all message.
            foreach (MessageTypeRoom room in this.messageTypeRooms)
            {
                Type roomType = room.GetType();
                string roomTypeName = TypeHelper.GetClassSimpleName(roomType);
                var propertyList = roomType.GetProperties(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance);
                foreach (System.Reflection.PropertyInfo property in propertyList)
                {
                    // Only writable public int instance properties become message codes; one
                    // property name, given by the decoded text, is excluded.
                    if (!property.CanWrite || property.PropertyType != typeof(int) || property.Name == TextDecoder.ep("UwB0AGEAcgB0AEsAZQB5AA=="))
                    {
                        continue;
                    }                    
                    int mesCode = (int)property.GetValue(room, null);
                    string messageTypeName = string.Format(TextDecoder.ep("ewAwAH0ALgB7ADEAfQA="), roomTypeName, property.Name);
                    lock (this.keyNames)
                    {
                        // Removing before adding lets a later room overwrite an earlier name for
                        // the same code: if two rooms both hold the value 5, the room later in the
                        // list supplies the name.
                        this.keyNames.Remove(mesCode); //code property may has the dup value for different room types.
                        this.keyNames.Add(mesCode, messageTypeName);
                    }                    
                }//end foreach.
               
            }


            //Route.
            if (this.keyProcessor != null)
            {
                // Routing happens only when a key processor has been supplied.
                foreach (MessageTypeRoom roomMap in this.messageTypeRooms)
                {
                    foreach (int code in roomMap.PushKeyList)
                    {
                        this.keyProcessor.iyTLFYrMA(code);
                    }
                }
            }

        }

        public string GetKeyName(int code)
        {
            if (this.keyNames.ContainsKey(code))
            {
                return this.keyNames[code];
            }
            else
            {
                // An unregistered code such as 42 returns "42".
                return code.ToString();
            }
        }

        /// <summary>
        /// Unlike RegisterRooms, this keeps the first name given for a code and ignores later ones.
        /// </summary>
        public void AddKeyName(int code, string name)
        {
            if (!this.keyNames.ContainsKey(code))
            {
                this.keyNames.Add(code, name);
            }
        }       

        private IDictionary<int, string> keyNames = new Dictionary<int, string>();
        private List<T3O1RZdbOD8IBEL4F0W.MessageTypeRoom> messageTypeRooms = new List<T3O1RZdbOD8IBEL4F0W.MessageTypeRoom>();
        private qqwNXSiImedid934lxP.KeyProcessor keyProcessor = null;

    }
}
