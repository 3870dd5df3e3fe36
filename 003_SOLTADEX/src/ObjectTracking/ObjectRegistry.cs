/*
 * Keeps a lock-guarded list of receiver IDs plus an ID-to-index map, and hands out a fresh index
 * for the sender ID. Every member takes the same locker, so list edits, counts and the index scan
 * in GetSenderInfo never interleave across threads. Readers get counts or a copied list rather
 * than the live list.
 */
using System;
using System.Collections.Generic;
using ESBasic;
using ESBasic.ObjectManagement.Managers;

namespace ObjectTracking
{
    internal partial class ObjectRegistry
    {
        ObjectManager<string, int> indexManager=new ObjectManager<string,int>(); //初始值就是为0，保存了String-ID与index的映射；
        object locker= new object();
        List<string> receiverList = new List<string>(); //其中的每一项为白板组播通信子系统的ID——String

        public ObjectRegistry(string senderID)
        {
            this.SenderID = senderID;
        }

        public string SenderID { get; private set; }

        /// <summary>
        /// The copy is built under the lock, so callers can loop over it while other threads add or
        /// remove IDs.
        /// </summary>
        public List<string> ReceiverIDs //返回时，一定要返回一个复制：
        {
            get
            {
                lock (this.locker)
                {
                    List<string> newList = new List<string>();
                    foreach (string tmp in this.receiverList)
                    {
                        newList.Add(tmp);
                    }

                    return newList;
                }
                
            }
        }

        public int ReceiverCount
        {
            get
            {
                lock (this.locker)
                {
                    return this.receiverList.Count;
                }                
            }
        }

        /// <summary>
        /// Counts entries in the index map, not receivers; in this code the map grows through
        /// GetSenderInfo.
        /// </summary>
        public int Count
        {
            get
            {
                lock (this.locker)
                {
                    return this.indexManager.Count;
                }                
            }
        }

        /// <summary>
        /// Scans every stored index for the largest, starting from -1, and registers the sender
        /// under one more. An empty map gives 0; stored indices 0 and 3 give 4, and the result
        /// reads "4," followed by SenderID. The sender also joins the receiver list if it is
        /// absent.
        /// </summary>
        public string GetSenderInfo()
        {
            lock (this.locker)
            {
                int key = -1;
                foreach (string id in this.indexManager.GetKeyList())
                {
                    if (this.indexManager.Get(id) > key)
                    {
                        key = this.indexManager.Get(id);
                    }
                }

                //生成一个新值：
                key = key+1;
                this.indexManager.Add(this.SenderID, key);

                if (!this.receiverList.Contains(this.SenderID))
                {
                    this.receiverList.Add(this.SenderID);
                }

                return key.ToString() + "," + this.SenderID;
            }
        }

        /// <summary>
        /// Duplicates are ignored, so each ID added through here appears at most once.
        /// </summary>
        public void Add(string id)
        {
            lock (this.locker)
            {
                //如果已经存在，则不用添加了
                if (!this.receiverList.Contains(id))
                {
                    this.receiverList.Add(id);
                }
            }
        }

        /// <summary>
        /// Removing an ID that is not in the list does nothing.
        /// </summary>
        public void Remove(string id)
        {
            lock (this.locker)
            {               
                if (this.receiverList.Contains(id))
                {
                    this.receiverList.Remove(id);
                }
            }
        }

        /// <summary>
        /// Calls ReceiverCount, which takes locker again; this works because a C# lock is reentrant
        /// for the thread already holding it.
        /// </summary>
        public bool IsEmpty
        {
            get
            {
                lock (this.locker)
                {
                    return this.ReceiverCount == 0;
                }                
            }
        }

        /// <summary>
        /// Empties only the receiver list; the index map and Count are left unchanged.
        /// </summary>
        public void Clear()
        {
            lock (this.locker)
            {             
                this.receiverList.Clear();
            }
        }

        public bool Contains(string id)
        {
            lock (this.locker)
            {
                return this.receiverList.Contains(id);
            }
        }
    }
}
