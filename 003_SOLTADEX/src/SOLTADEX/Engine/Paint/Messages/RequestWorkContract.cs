/*
 * Asks for a work by the group ID it belongs to; the request carries nothing else.
 */
using ESBasic;
using SOLTADEX.Communication.Basic;
using SOLTADEX.Communication;

namespace SOLTADEX.Engine.Paint.Messages
{
    /// <summary>
    /// 获取乐谱的请求
    /// </summary>
    public class RequestWorkContract
    {
        public RequestWorkContract()
        { 
        }

        /// <summary>
        /// Stores the group ID unchecked, so null is kept.
        /// </summary>
        public RequestWorkContract(string _groupID)
        {
            this.GroupID = _groupID;
        }

        public string GroupID { get; set; }
    }
}
