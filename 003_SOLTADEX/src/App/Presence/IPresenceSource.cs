/*
 * Exposes friend presence through string-ID events on connect and on going offline, plus lists of
 * online friends and of one user's friends.
 */
using System;
using System.Collections.Generic;

namespace App.Presence
{
    using ESBasic;

    internal interface IPresenceSource
    {
        event CbGeneric<String> FriendConnected;
        event CbGeneric<String> FriendOffline;

        /// <summary>
        /// Get all alive users.
        /// </summary>
        /// <returns></returns>
        List<String> GetOnlineFriends();
        List<String> GetFriendsOf(string userID);

    }
}
