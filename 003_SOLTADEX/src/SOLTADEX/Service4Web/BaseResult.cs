/*
 * Carries an integer result code, a failure cause and an owner ID.
 */
namespace SOLTADEX.Service4Web
{
    public class BaseResult : IBaseContract
    {
        public int ResultCode;

        public string FailCause;

        public string OwnerID;
    }
}
