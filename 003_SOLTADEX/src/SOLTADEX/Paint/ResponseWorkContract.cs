/*
 * Reply message that carries a group ID together with its Work object. Because of the Serializable
 * attribute, serialization copies both fields, so Work must also be serializable.
 */
using System;

namespace SOLTADEX.Paint
{
    /// <summary>
    /// 响应更新组内工件流程契约
    /// </summary>
    [Serializable]
    public class ResponseWorkContract
    {
        /// <summary>
        /// 组ID
        /// </summary>
        private string groupID;
        public string GroupID
        {
            get { return groupID; }
            set { groupID = value; }
        }

        /// <summary>
        /// 工段
        /// </summary>
        private Work work;

        public Work Work
        {
            get { return work; }
            set { work = value; }
        }

        /// <summary>
        /// The parameterless constructor leaves both GroupID and Work null until their properties
        /// are set.
        /// </summary>
        public ResponseWorkContract()
        {
        }

        public ResponseWorkContract(string group, Work _work)
        {
            this.groupID = group;
            this.work = _work;
        }

    }
}
