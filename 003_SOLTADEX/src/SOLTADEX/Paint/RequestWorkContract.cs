/*
 * Request message that names only the group ID of the group whose work is to be updated.
 */
namespace SOLTADEX.Paint
{
    /// <summary>
    /// 请求更新组内工件流程契约
    /// </summary>
    public class RequestWorkContract
    {
        /// <summary>
        /// 工件组ID
        /// </summary>
        private string groupID;
        /// <summary>
        /// 工件组ID
        /// </summary>
        public string GroupID
        {
            get { return groupID; }
            set { groupID = value; }
        }
        /// <summary>
        /// The parameterless constructor leaves GroupID null until the property is set.
        /// </summary>
        public RequestWorkContract()
        {

        }
        public RequestWorkContract(string _groupID)
        {
            this.groupID = _groupID;
        }

    }
}
