/*
 * Keeps, for each owner ID, a sorted set of contact IDs with no duplicates and no self-contacts.
 * AddContact creates an owner's set on first use, GetContactList reads it, and RemoveUser deletes
 * a user both as an owner and from every other owner's set.
 */
namespace ChatService.Storage
{
    using ESBasic.Collections;
    using System;
    using System.Collections.Generic;
    using System.Runtime.CompilerServices;

    internal class ContactIndex
    {
        private SortedArray<string, SortedArray<string>> contacts = new SortedArray<string, SortedArray<string>>();

        [MethodImpl(MethodImplOptions.NoInlining)]
        public List<string> GetContactList(string ownerID, string category)
        {
            // An unknown owner gets an empty list rather than null.
            if (!this.contacts.ContainsKey(ownerID))
            {
                return new List<string>();
            }
            return this.contacts[ownerID].GetAll();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddContact(string ownerID, string contactID)
        {
            // Null IDs and adding an owner to their own list are ignored.
            if ((ownerID == null) || (contactID == null) || (ownerID == contactID))
            {
                return;
            }
            if (!this.contacts.ContainsKey(ownerID))
            {
                this.contacts.Add(ownerID, new SortedArray<string>());
            }
            if (!this.contacts[ownerID].Contains(contactID))
            {
                this.contacts[ownerID].Add(contactID);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void RemoveUser(string userID)
        {
            if (this.contacts.ContainsKey(userID))
            {
                this.contacts.RemoveByKey(userID);
            }
            // The second pass strips the user from every remaining owner's contacts; for example,
            // removing u2 turns o1's [u1, u2] into [u1].
            foreach (SortedArray<string> current in this.contacts.GetAllValueList())
            {
                current.Remove(userID);
            }
        }
    }
}
