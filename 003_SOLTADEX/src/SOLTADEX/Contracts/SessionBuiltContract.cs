/*
 * Wraps one destination user ID string; the parameterless constructor leaves DestUserID null until
 * it is set.
 */
namespace SOLTADEX.Contracts
{
    using SOLTADEX.Communication.Plus.Application;

    public class SessionBuiltContract
    {
        public SessionBuiltContract()
        {
        }

        public SessionBuiltContract(string _destUserID)
        {
            this.DestUserID = _destUserID;
        }

        public string DestUserID { get; set; }
    }
}
