using System.Collections.Generic;
using SOLTADEX.Contracts;
using SOLTADEX.Paint.Messages;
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
            Assert.True(broadcastTypes.Contains(2000) && broadcastTypes.Contains(2021));
            Assert.False(broadcastTypes.Contains(2022));
            Assert.False(broadcastTypes.Contains(infoTypes.AudioMessage));
        }
    }
}
