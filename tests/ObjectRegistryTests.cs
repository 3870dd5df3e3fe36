using ObjectTracking;
using Xunit;

namespace SOLTADEX.Tests
{
    public class ObjectRegistryTests
    {
        [Fact]
        public void GetSenderInfo_HandsOutRisingIndexesAndAddsTheSenderAsReceiver()
        {
            ObjectRegistry registry = new ObjectRegistry("abc");
            Assert.Equal("0,abc", registry.GetSenderInfo());
            Assert.Equal("1,abc", registry.GetSenderInfo());
            Assert.True(registry.Contains("abc"));

            registry.Add("def");
            registry.Add("def");
            Assert.Equal(2, registry.ReceiverCount);
            registry.Clear();
            Assert.True(registry.IsEmpty);
            Assert.Equal("2,abc", registry.GetSenderInfo());
        }
    }
}
