using System.Collections.Generic;
using SOLTADEX.Communication.Plus.Application.Basic;
using SOLTADEX.Communication.Plus.Application.CustomizeInfo;
using SOLTADEX.Communication.Plus.Application.DynamicGroup;
using SOLTADEX.Communication.Plus.Application.FileTransfering;
using SOLTADEX.Communication.Plus.Application.Friends;
using SOLTADEX.Communication.Plus.Application.Group;
using SOLTADEX.Communication.Plus.Application.P2PSession;
using SOLTADEX.Communication.Plus.Core;
using SOLTADEX.Contracts;
using SOLTADEX.Paint;
using Xunit;

namespace SOLTADEX.Tests
{
    public class MessageTypesTests
    {
        [Fact]
        public void InformationTypes_AreDistinctFromTheStartKey_AndKnowTheirOwn()
        {
            SOLTADEXInfoTypes infoTypes = new SOLTADEXInfoTypes(1000);
            Assert.Equal(1000, infoTypes.AudioFrameData);
            Assert.Equal(1001, infoTypes.AudioFrameData2);
            HashSet<int> codes = new HashSet<int>();
            foreach (System.Reflection.PropertyInfo property in typeof(SOLTADEXInfoTypes).GetProperties())
            {
                Assert.True(codes.Add((int)property.GetValue(infoTypes, null)));
            }
            Assert.True(infoTypes.Contains(infoTypes.AudioMessage));
            Assert.False(infoTypes.Contains(999));

            WBBroadcastTypes broadcastTypes = new WBBroadcastTypes(2000);
            Assert.True(broadcastTypes.Contains(2000) && broadcastTypes.Contains(2023));
            Assert.False(broadcastTypes.Contains(2024));
            Assert.False(broadcastTypes.Contains(infoTypes.AudioMessage));
        }

        [Fact]
        public void MessageTypeRooms_AfterInitialize_HoldTheirOwnTypesInRangesThatDoNotOverlap()
        {
            BasicMessageTypeRoom basic = new BasicMessageTypeRoom();
            CustomizeMessageTypeRoom customize = new CustomizeMessageTypeRoom();
            List<BaseMessageTypeRoom> rooms = new List<BaseMessageTypeRoom> { basic, customize, new FileMessageTypeRoom(), new P2PSessionMessageTypeRoom(), new FriendsMessageTypeRoom(), new GroupMessageTypeRoom(), new DynamicGroupMessageTypeRoom() };
            foreach (BaseMessageTypeRoom room in rooms)
            {
                room.Initialize();
            }

            Assert.Equal(100, customize.StartKey);
            Assert.Equal(101, customize.InformationBySend);
            Assert.True(customize.Contains(customize.InformationBySend) && customize.Contains(customize.GetClientTimeResponse));
            Assert.False(customize.Contains(basic.Logon));
            Assert.True(basic.Contains(basic.Logon) && basic.Contains(basic.PingAck));
            for (int i = 0; i < rooms.Count; i++)
            {
                for (int j = i + 1; j < rooms.Count; j++)
                {
                    Assert.True(rooms[i].MaxKeyValue < rooms[j].StartKey || rooms[j].MaxKeyValue < rooms[i].StartKey);
                }
            }
        }
    }
}
