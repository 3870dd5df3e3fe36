using System;
using System.Collections.Generic;
using PushServices;
using RoomRegistry;
using Xunit;

namespace SOLTADEX.Tests
{
    public class RoomKeyRegistryTests
    {
        private class Room : IMessageRoom
        {
            public Room(int startKey, int maxKeyValue, params int[] pushKeys)
            {
                this.StartKey = startKey;
                this.MaxKeyValue = maxKeyValue;
                this.PushKeyList = pushKeys;
            }

            public int StartKey { get; private set; }

            public int MaxKeyValue { get; private set; }

            public IList<int> PushKeyList { get; private set; }
        }

        private class PushTarget : IPushKeyTarget
        {
            public List<int> Keys = new List<int>();

            public void RegisterPushKey(int key)
            {
                this.Keys.Add(key);
            }
        }

        [Fact]
        public void PushKeys_HandsEveryRoomsPushKeysToTheTarget_AndRefusesOverlappingRooms()
        {
            PushTarget target = new PushTarget();
            RoomKeyRegistry registry = new RoomKeyRegistry(new IMessageRoom[] { new Room(0, 9, 3), new Room(10, 19, 12, 15) }, target);
            registry.PushKeys();
            Assert.Equal(new List<int> { 3, 12, 15 }, target.Keys);
            Assert.Equal("42", registry.GetKeyName(42));
            registry.AddKeyName(42, "a");
            registry.AddKeyName(42, "b");
            Assert.Equal("a", registry.GetKeyName(42));

            registry.Rooms = new List<IMessageRoom> { new Room(0, 10), new Room(10, 19) };
            Assert.Throws<Exception>(() => registry.PushKeys());
        }
    }
}
