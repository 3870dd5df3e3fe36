/*
 * Answers per-user contact and presence queries by forwarding them to a ContactIndex and a
 * PresenceService, adding no logic of its own; removing a user deletes them from the contact
 * index.
 */
namespace ChatService.Adapters
{
    using ChatService.Storage;
    using DqoahRTDc1L3TI6yqH3;
    using RPLxyGrkqMcIT6mBAtZ;
    using System.Collections.Generic;
    using System.Runtime.CompilerServices;

    internal class OnlineUserProvider : IFileCatalog
    {
        private PresenceService presenceService;
        private ContactIndex contactIndex;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void RemoveUser(string userID)
        {
            this.contactIndex.RemoveUser(userID);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public List<string> GetContacts(string userID)
        {
            // A null category is passed, and the index returns an empty list rather than null for
            // a user it does not know.
            return this.contactIndex.GetContactList(userID, null);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public List<string> GetPresence(string userID)
        {
            return this.presenceService.IJjxf2HDU5Y(userID);
        }
    }
}
