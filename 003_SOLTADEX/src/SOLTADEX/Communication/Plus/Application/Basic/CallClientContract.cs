/*
 * Carries a single integer instance identifier, either set by the constructor or left at zero and
 * assigned later.
 */
namespace SOLTADEX.Communication.Plus.Application.Basic
{
    /// <summary>
    /// 呼叫客户端
    /// </summary>
    public class CallClientContract
    {
        public CallClientContract()
        { }
        public CallClientContract(int id)
        {
            this.InstanceID = id;
        }

        public int InstanceID { get; set; }

    }
}
