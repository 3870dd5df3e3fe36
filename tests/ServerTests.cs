using SOLTADEX.Server;
using Xunit;

namespace SOLTADEX.Tests
{
    public class ServerTests
    {
        [Fact]
        public void DefaultUserVerifier_AppliesTheIDLengthLimitAndTheAuthorizedUser()
        {
            DefaultUserVerifier verifier = new DefaultUserVerifier();
            try
            {
                GlobalUtil.SetMaxLengthOfUserID(4);
                GlobalUtil.SetAuthorizedUser(null, null);
                Assert.True(verifier.VerifyUser("aa01", "x"));
                Assert.False(verifier.VerifyUser("aa012", "x"));
                Assert.False(verifier.VerifyUser("", "x"));

                GlobalUtil.SetAuthorizedUser("aa01", "pw");
                Assert.True(verifier.VerifyUser("aa01", "pw"));
                Assert.False(verifier.VerifyUser("aa01", "wrong"));
                Assert.False(verifier.VerifyUser("bb02", "pw"));
            }
            finally
            {
                GlobalUtil.SetAuthorizedUser(null, null);
                GlobalUtil.SetMaxLengthOfUserID(20);
            }
        }
    }
}
