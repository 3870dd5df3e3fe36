/*
 * Carries the reply to a contacts request as a list of user strings.
 */
using System.Collections.Generic;

namespace SOLTADEX.Communication.Plus.Application.Contacts
{
    public class ResContactsContract
    {
        private List<string> userList;
        public ResContactsContract(List<string> users)
        {
            userList = new List<string>();
            // The empty list is replaced at once, so UserList refers to the caller's own list, or
            // null if null was passed.
            userList = users;
        }
        public List<string> UserList
        {
            get { return userList; }
            set { userList = value; }
        }
    }
}
