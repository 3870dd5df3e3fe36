/*
 * Answers a work request by pairing the requested group ID with the Work returned for it. The
 * group ID lets a receiver tell which group the reply belongs to.
 */
using System;
using ESBasic;
using SOLTADEX.Communication.Basic;
using SOLTADEX.Communication.Basic.Engine;
using SOLTADEX.Communication.Basic.Engine.ContractStyle.Stream;
using SOLTADEX.Communication;
using SOLTADEX.Engine.Paint.Application;

namespace SOLTADEX.Engine.Paint.Messages
{
    /// <summary>
    /// 获取乐谱的响应
    /// </summary>
    [Serializable]
    public class ResponseWorkContract : BaseSerializeContract
    {
        public ResponseWorkContract()
        {
        }

        /// <summary>
        /// Both arguments are stored unchecked, so a null Work is kept.
        /// </summary>
        public ResponseWorkContract(string group, Work _work)
        {
            GroupID = group;
            Work = _work;
        }

        public string GroupID { get; set; }

        /// <summary>
        /// 返回的乐谱
        /// </summary>
        public Work Work { get; set; }
    }
}
