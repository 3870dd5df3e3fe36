/*
 * Raises events as friends connect or go offline, and lists online friends or a given user's
 * friends.
 */
namespace App.Friends;

using ESBasic;

internal interface IFriendPresence
{
    event CbGeneric<string> FriendConnected;

    event CbGeneric<string> FriendOffline;

    System.Collections.Generic.List<string> GetOnlineFriends();

    System.Collections.Generic.List<string> GetFriendsOf(string userId);
}
