using SOLTADEX.Boost.MultiChat;
using Xunit;

namespace SOLTADEX.Tests
{
    public class MultiChatTests
    {
        [Fact]
        public void DefaultMemberNameGetter_NamesAMemberByItsID()
        {
            IMemberNameGetter getter = new DefaultMemberNameGetter();
            Assert.Equal("aa01", getter.GetMemberName("aa01"));
            Assert.Null(getter.GetMemberName(null));
        }
    }
}
