/*
 * Keeps a reference-counted set of IDs: each AddKey raises a count, each RemoveKey lowers it, and
 * an ID drops out only when its count reaches zero. The local client's ID may be among them, and
 * some queries count or skip it. _idList is a key snapshot taken from the dictionary again after
 * every change to the key set.
 */
using System;
using System.Collections.Generic;

using ESBasic;
using ESBasic.ObjectManagement.Managers;

namespace KeyTracking
{
    /// <summary>
    /// 带引用计数的ID列表（去掉重复的），可能包含本机ID
    /// </summary>
    class KeyRegistry
    {
        SafeDictionary<string, int> _referenceDict;   //<guestID, referenceCount>
        string _uniqueClientID;  //本机ID
        List<string> _idList; //所有由_referenceDict管理的IDs

        /// <summary>
        /// 所有ID的列表，可能包括自身
        /// </summary>
        public List<string> GetKeyList()
        {
            return _idList;
        }

        public int GetKeyCount()
        {
            return _idList.Count;
        }

        /// <summary>
        /// 减去自身之后的数量
        /// </summary>
        public int FindCurrentIndex()
        {
            // Leaves out the local ID when present, so a list of self, A and B gives 2.
            return this.ContainsCurrentKey() ? (_idList.Count - 1) : _idList.Count;
        }

        public KeyRegistry(string uniqueClientID)
        {
            _referenceDict = new SafeDictionary<string, int>();
            _uniqueClientID = uniqueClientID;
            _idList = _referenceDict.GetKeyList();
        }

        /// <summary>
        /// 返回第一个不是自身的ID，没有则返回null
        /// </summary>
        public string FindFirstOtherKey()
        {
            foreach (string id in _idList)
            {
                // Ordinary string equality is used, so the first differing ID in list order wins.
                if (_uniqueClientID != id)
                {
                    return id;
                }
            }

            return null;
        }

        /// <summary>
        /// 推入ID，引用计数加1
        /// </summary>
        public void AddKey(string guestID)
        {
            int refCount = _referenceDict.Get(guestID);
            refCount++;
            // Add stores the new count under the ID, and the list is refreshed because the ID may
            // be new.
            _referenceDict.Add(guestID, refCount);
            _idList = _referenceDict.GetKeyList();
        }

        /// <summary>
        /// 引用计数减1，删除引用计数为0的ID
        /// </summary>
        public void RemoveKey(string guestID)
        {
            int refCount = _referenceDict.Get(guestID);
            refCount--;
            // Adding A twice gives 2, one removal leaves 1 and keeps A, and a second removal
            // reaches 0 and deletes A.
            if (refCount <= 0)  //REMOVE
            {
                _referenceDict.Remove(guestID);
                _idList = _referenceDict.GetKeyList();  //更新！
            }
            else  //替换
            {
                // The key set is unchanged here, so _idList is left as it is.
                _referenceDict.Add(guestID, refCount);
            }
        }  

        public void Clear()
        {
            _referenceDict.Clear();
            // The list is taken again so callers holding the old reference do not see the cleared
            // keys through this object.
            _idList = _referenceDict.GetKeyList();
        }

        public bool IsEmpty()
        {
            return _referenceDict.Count == 0;
        }

        /// <summary>
        /// 包含自身ID吗?
        /// </summary>
        public bool ContainsCurrentKey()
        {
            return _referenceDict.Contains(_uniqueClientID);
        }

        /// <summary>
        /// 包含某个ID吗?
        /// </summary>
        public bool ContainsKey(string guestID)
        {
            return _referenceDict.Contains(guestID);
        }
    }
}
