/*
 * Holds the settings of a contacts request: a flag asking for online contacts only, and a tag
 * string that is stored but never read here.
 */
namespace SOLTADEX.Communication.Plus.Application.Contacts
{
    public class ReqContactsContract
    {
        private bool justOnline;
        private string tag;
        /// <summary>
        /// 只请求在线好友
        /// </summary>
        public bool JustOnline
        {
            get { return justOnline; }
            set { justOnline = value; }
        }

        public string Tag
        {
            get { return tag; }
            set { tag = value; }
        }
    }
}
