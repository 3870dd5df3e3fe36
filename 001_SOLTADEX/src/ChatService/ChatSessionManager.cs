/*
 * Tracks which users are subscribed to each owner's stream, separately for audio and for video,
 * and raises joined and left callbacks when that membership changes. SubscribeUser and
 * UnsubscribeUser edit one owner's sorted subscriber set under the lock for that chat type, read a
 * snapshot, and invoke handlers after the lock is released. Once BindConnection has hooked the
 * connection's disconnect event, a dropped user is removed from every owner's set of both types,
 * with one left callback per affected owner. Handler registration uses lock-free compare-and-swap
 * loops.
 */
namespace ChatService
{
    using ESBasic;
    using ESBasic.Collections;
    using ESBasic.ObjectManagement.Managers;
    using SOLTADEX.Communication.Basic.Server;
    using SOLTADEX.Contracts;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Runtime.CompilerServices;
    using System.Threading;

    internal class ChatSessionManager
    {
        private ChatConnection connection;
        /// <summary>
        /// Maps an owner ID to the sorted IDs of users subscribed to that owner's audio; an owner's
        /// entry is dropped once its set empties, so after each locked edit every key present has
        /// at least one subscriber.
        /// </summary>
        private SafeDictionary<string, SortedArray<string>> audioSubscribers;
        private SafeDictionary<string, SortedArray<string>> videoSubscribers;
        /// <summary>
        /// Each chat type has its own lock, so audio and video edits never block each other; the
        /// lock is picked by the same Audio-versus-anything-else test as the dictionary.
        /// </summary>
        private object audioLocker;
        private object videoLocker;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private CbGeneric<string, string, List<string>, ChatType> userJoinedHandler;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private CbGeneric<string, string, List<string>, ChatType> userLeftHandler;

        public ChatSessionManager()
        {
            this.audioSubscribers = new SafeDictionary<string, SortedArray<string>>();
            this.videoSubscribers = new SafeDictionary<string, SortedArray<string>>();
            this.audioLocker = new object();
            this.videoLocker = new object();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddUserJoinedHandler(CbGeneric<string, string, List<string>, ChatType> handler)
        {
            // Lock-free add: read the delegate, build a combined one and swap it in only if the
            // field still holds what was read; if another thread changed it meanwhile,
            // CompareExchange returns that newer value and the loop retries against it, so no
            // concurrent registration is lost.
            CbGeneric<string, string, List<string>, ChatType> current = this.userJoinedHandler;
            CbGeneric<string, string, List<string>, ChatType> comparand;
            do
            {
                comparand = current;
                CbGeneric<string, string, List<string>, ChatType> combined = (CbGeneric<string, string, List<string>, ChatType>) Delegate.Combine(comparand, handler);
                current = Interlocked.CompareExchange<CbGeneric<string, string, List<string>, ChatType>>(ref this.userJoinedHandler, combined, comparand);
            }
            while ((object) current != (object) comparand);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void RemoveUserJoinedHandler(CbGeneric<string, string, List<string>, ChatType> handler)
        {
            // Same compare-and-swap retry as the add method; Delegate.Remove drops the last
            // matching occurrence of the handler and yields the unchanged list if the handler is
            // not present.
            CbGeneric<string, string, List<string>, ChatType> current = this.userJoinedHandler;
            CbGeneric<string, string, List<string>, ChatType> comparand;
            do
            {
                comparand = current;
                CbGeneric<string, string, List<string>, ChatType> combined = (CbGeneric<string, string, List<string>, ChatType>) Delegate.Remove(comparand, handler);
                current = Interlocked.CompareExchange<CbGeneric<string, string, List<string>, ChatType>>(ref this.userJoinedHandler, combined, comparand);
            }
            while ((object) current != (object) comparand);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddUserLeftHandler(CbGeneric<string, string, List<string>, ChatType> handler)
        {
            // Same retry pattern as the joined-handler registration, applied to the left callback.
            CbGeneric<string, string, List<string>, ChatType> current = this.userLeftHandler;
            CbGeneric<string, string, List<string>, ChatType> comparand;
            do
            {
                comparand = current;
                CbGeneric<string, string, List<string>, ChatType> combined = (CbGeneric<string, string, List<string>, ChatType>) Delegate.Combine(comparand, handler);
                current = Interlocked.CompareExchange<CbGeneric<string, string, List<string>, ChatType>>(ref this.userLeftHandler, combined, comparand);
            }
            while ((object) current != (object) comparand);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void RemoveUserLeftHandler(CbGeneric<string, string, List<string>, ChatType> handler)
        {
            CbGeneric<string, string, List<string>, ChatType> current = this.userLeftHandler;
            CbGeneric<string, string, List<string>, ChatType> comparand;
            do
            {
                comparand = current;
                CbGeneric<string, string, List<string>, ChatType> combined = (CbGeneric<string, string, List<string>, ChatType>) Delegate.Remove(comparand, handler);
                current = Interlocked.CompareExchange<CbGeneric<string, string, List<string>, ChatType>>(ref this.userLeftHandler, combined, comparand);
            }
            while ((object) current != (object) comparand);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void BindConnection(ChatConnection chatConnection)
        {
            // Subscriptions are only cleaned up on disconnect after this call has hooked the
            // session management's SomeOneDisconnected event.
            this.connection = chatConnection;
            this.connection.GetSessionManagement().SomeOneDisconnected += new CbGeneric<UserModel.UserInfo, DisconnectedType>(this.OnSomeOneDisconnected);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnSomeOneDisconnected(UserModel.UserInfo peer, DisconnectedType detail)
        {
            // Audio and video are cleared one after the other under their own locks, so each type
            // produces its own set of left callbacks.
            this.RemoveUserFromAll(peer.UserID, ChatType.Audio);
            this.RemoveUserFromAll(peer.UserID, ChatType.Video);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void RemoveUserFromAll(string userID, ChatType chatType)
        {
            // Collects owner ID to post-removal list so the callbacks can be raised after the lock
            // is released.
            Dictionary<string, List<string>> dictionary = new Dictionary<string, List<string>>();
            object locker = (chatType == ChatType.Audio) ? this.audioLocker : this.videoLocker;
            lock (locker)
            {
                SafeDictionary<string, SortedArray<string>> subscribers = (chatType == ChatType.Audio) ? this.audioSubscribers : this.videoSubscribers;
                foreach (string ownerID in subscribers.GetKeyList())
                {
                    SortedArray<string> array = subscribers.Get(ownerID);
                    if (!array.Contains(userID))
                    {
                        continue;
                    }
                    array.Remove(userID);
                    // An owner whose last subscriber left loses its entry but is still reported,
                    // with an empty list.
                    if (array.Count == 0)
                    {
                        subscribers.Remove(ownerID);
                    }
                    dictionary.Add(ownerID, array.GetAllReadonly());
                }
            }
            // Handlers run outside the lock, so a slow handler does not hold up other subscription
            // changes of this type.
            if (this.userLeftHandler != null)
            {
                foreach (KeyValuePair<string, List<string>> current in dictionary)
                {
                    this.userLeftHandler(current.Key, userID, current.Value, chatType);
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public List<string> SubscribeUser(string userID, string ownerID, ChatType chatType)
        {
            // A null ID yields an empty list and no callback instead of creating a dictionary
            // entry.
            if ((userID == null) || (ownerID == null))
            {
                return new List<string>();
            }
            bool flag = false;
            List<string> list = null;
            // Any chat type other than Audio uses the video lock and dictionary.
            object locker = (chatType == ChatType.Audio) ? this.audioLocker : this.videoLocker;
            lock (locker)
            {
                SafeDictionary<string, SortedArray<string>> subscribers = (chatType == ChatType.Audio) ? this.audioSubscribers : this.videoSubscribers;
                SortedArray<string> array = subscribers.Get(ownerID);
                if (array == null)
                {
                    array = new SortedArray<string>();
                    subscribers.Add(ownerID, array);
                }
                // Example: audio owner o1 has [u1]; subscribing u2 adds it, returns [u1, u2] and
                // fires joined(o1, u2, [u1, u2], Audio); repeating the call finds u2 present,
                // fires nothing and returns [u1, u2] again.
                flag = array.Contains(userID);
                if (!flag)
                {
                    array.Add(userID);
                }
                list = array.GetAllReadonly();
            }
            // Reading the field once into a local means the null check and the call use the same
            // delegate even if handlers are added or removed concurrently.
            CbGeneric<string, string, List<string>, ChatType> joinedHandler = this.userJoinedHandler;
            if (!flag && (joinedHandler != null))
            {
                joinedHandler(ownerID, userID, list, chatType);
            }
            return list;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void UnsubscribeUser(string userID, string ownerID, ChatType chatType)
        {
            if ((userID == null) || (ownerID == null))
            {
                return;
            }
            // removed stays false when the user was not subscribed, and then no callback is
            // raised.
            bool removed = false;
            List<string> list = null;
            object locker = (chatType == ChatType.Audio) ? this.audioLocker : this.videoLocker;
            lock (locker)
            {
                SafeDictionary<string, SortedArray<string>> subscribers = (chatType == ChatType.Audio) ? this.audioSubscribers : this.videoSubscribers;
                SortedArray<string> array = subscribers.Get(ownerID);
                if (array == null)
                {
                    // Returning here also releases the lock; an owner with no entry has no
                    // subscribers to remove.
                    return;
                }
                removed = array.Contains(userID);
                if (removed)
                {
                    array.Remove(userID);
                    // The list is read before an emptied owner entry is deleted, so the last user
                    // to leave is reported with an empty list.
                    list = array.GetAllReadonly();
                    if (array.Count == 0)
                    {
                        subscribers.Remove(ownerID);
                    }
                }
            }
            if (!removed)
            {
                return;
            }
            if (this.userLeftHandler != null)
            {
                this.userLeftHandler(ownerID, userID, list, chatType);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public List<string> GetSubscribers(ChatType chatType, string ownerID)
        {
            // Returns null, not an empty list, when the owner has no subscribers of this type,
            // because emptied entries are removed; callers need to check for null.
            SafeDictionary<string, SortedArray<string>> subscribers = (chatType == ChatType.Audio) ? this.audioSubscribers : this.videoSubscribers;
            SortedArray<string> array = subscribers.Get(ownerID);
            if (array == null)
            {
                return null;
            }
            return array.GetAllReadonly();
        }
    }
}
