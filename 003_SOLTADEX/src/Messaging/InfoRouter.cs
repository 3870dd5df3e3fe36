/*
 * Routes paint information for a single information type, fixed at construction, and keeps a table
 * that maps group IDs to paint broadcasters. Register and RemoveRoute edit that table, and
 * CanHandle accepts only information whose type equals the stored one.
 */
using ESBasic.ObjectManagement.Managers;
using PaintWorkspace;
using GroupChannels;

namespace Messaging
{
    internal class InfoRouter : Core2.ClientBase, Contracts2.IInformationHandler
    {
        /// <summary>
        /// 信息类型
        /// </summary>
        private int informationType;
        /// <summary>
        /// 组ID与广播器的对应关系
        /// </summary>
        private SafeDictionary<string, PaintBroadcaster> dict;

        public InfoRouter(int _informationType)
        {
            this.informationType = _informationType;
            this.dict = new SafeDictionary<string, PaintBroadcaster>();
        }

        public void Attach(ChannelState channel)
        {
        }

        public void Register(string groupID, PaintBroadcaster broadcaster)
        {
            // The indexer assignment means registering the same group ID again replaces its
            // earlier broadcaster instead of adding a second entry.
            this.dict[groupID] = broadcaster;
        }

        public void RemoveRoute(string groupID)
        {
            this.dict.Remove(groupID);
        }

        public bool CanHandle(int informationType)
        {
            return this.informationType == informationType;
        }

        public void HandleInformation(string sourceUserID, int informationType, byte[] info)
        {
        }

        public byte[] HandleQuery(string sourceUserID, int informationType, byte[] info)
        {
            // Every query gets null back, whatever its source, type or payload.
            return null;
        }
    }
}
