/*
 * Tracks account names with a count per name, so a name stays recorded until it has been removed
 * as many times as it was added. userCounts holds the counts, and userList is a key list rebuilt
 * after each AddUser or ClearUsers call and whenever a removal drops a name. The current user
 * passed to the constructor is left out by GetOtherUserCount and FindOtherUser.
 */
using System;
using System.Collections.Generic;
using ESBasic.ObjectManagement.Managers;

namespace Sessions.Users
{
    /// <summary>
    /// 按引用计数记录用户账号。
    /// </summary>
    internal class UserSessionTracker
    {
        private ObjectManager<string, int> userCounts = new ObjectManager<string, int>();

        private List<string> userList = new List<string>();
        private string currentUser;

        public UserSessionTracker(string curUser)
        {
            this.currentUser = curUser;
        }

        // 返回当前记录的所有账号
        public List<string> GetOnlineUsers()
        {
            // Returns the field itself, which AddUser, RemoveUser and ClearUsers replace with a
            // new key list.
            return this.userList;
        }

        // 返回记录的账号数
        public int GetOnlineUserCount()
        {
            return this.userList.Count;
        }

        // 返回除自己以外的账号数
        public int GetOtherUserCount()
        {
            // A name appears once in the list whatever its count, so recording the current user
            // removes exactly one. For example, {me, bob} gives 1.
            if (this.userCounts.Contains(this.currentUser))
            {
                return this.userList.Count - 1;
            }
            return this.userList.Count;
        }

        // 返回第一个不是自己的账号，没有则返回null
        public string FindOtherUser()
        {
            // Follows list order and returns null when the list is empty or holds only the current
            // user.
            foreach (string a in this.userList)
            {
                if (this.currentUser != a)
                {
                    return a;
                }
            }
            return null;
        }

        // 加入账号a，计数加一
        public void AddUser(string a)
        {
            int num = this.userCounts.Get(a);
            num++;
            // The incremented count is written back with Add, and the key list is then rebuilt.
            this.userCounts.Add(a, num);
            this.userList = this.userCounts.GetKeyList();
        }

        // 账号a计数减一，减到0时移除
        public void RemoveUser(string a)
        {
            // A name with count 2 drops to 1 and stays listed. At count 1 it drops to 0, its entry
            // is removed and the list is rebuilt.
            int num = this.userCounts.Get(a);
            num--;
            if (num <= 0)
            {
                this.userCounts.Remove(a);
                this.userList = this.userCounts.GetKeyList();
            }
            else
            {
                // Only the count changes here; the key set is the same, so userList is not
                // rebuilt.
                this.userCounts.Add(a, num);
            }
        }

        // 没有任何账号时为true
        public bool IsEmpty()
        {
            return this.userCounts.Count == 0;
        }

        // 清空所有账号
        public void ClearUsers()
        {
            this.userCounts.Clear();
            this.userList = this.userCounts.GetKeyList();
        }

        // 判断自己是否已经在记录中
        public bool ContainsCurrentUser()
        {
            return this.userCounts.Contains(this.currentUser);
        }

        // 判断账号a是否已经在记录中
        public bool ContainsUser(string a)
        {
            return this.userCounts.Contains(a);
        }
    }
}
