/*
 * Holds a group's online and offline member IDs as two separate lists. GroupmatesContract adds
 * only constructors: the empty one leaves both lists null, the other stores the given lists by
 * reference without copying them.
 */
using System.Collections.Generic;

namespace SOLTADEX.Communication.Plus.Application.Group
{
    public class Groupmates
    {
        private List<string> onlineGroupmates;

        public List<string> OnlineGroupmates
        {
            get { return onlineGroupmates; }
            set { onlineGroupmates = value; }
        }

        private List<string> offlineGroupmates;

        public List<string> OfflineGroupmates
        {
            get { return offlineGroupmates; }
            set { offlineGroupmates = value; }
        }
    }

    public class GroupmatesContract : Groupmates
    {
        public GroupmatesContract()
        {
        }

        public GroupmatesContract(List<string> online,List<string> offline)
        {
            this.OnlineGroupmates = online;
            this.OfflineGroupmates = offline;
        }
    }
}
