/*
 * Pairs an owner user ID string with a guest user ID string; the constructor takes the owner
 * first, and the parameterless one leaves both null.
 */
namespace SOLTADEX.Contracts
{
    using SOLTADEX.Communication.Plus.Application;

    public class SessionBuiltContract2
    {
        public SessionBuiltContract2()
        {
        }

        public SessionBuiltContract2(string _ownerUserID, string _guestUserID)
        {
            this.OwnerUserID = _ownerUserID;
            this.GuestUserID = _guestUserID;
        }

        public string GuestUserID { get; set; }

        public string OwnerUserID { get; set; }
    }
}
