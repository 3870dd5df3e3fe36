using System.Collections.Generic;

namespace SOLTADEX.Contract
{
    /// <summary>
    /// Puts numbered items back in order. After Reset, index 0 has been taken and 1 is expected
    /// next: Add hands back an item that comes in its turn and keeps one that comes early, and
    /// GetNext then hands back each kept item whose turn has come. An item that comes after its
    /// turn has passed is dropped.
    /// </summary>
    internal class ReorderCache<T> where T : class
    {
        private SortedDictionary<int, T> early = new SortedDictionary<int, T>();
        private int expected = 1;

        public void Reset()
        {
            lock (this.early)
            {
                this.early.Clear();
                this.expected = 1;
            }
        }

        public T Add(T item, int index)
        {
            lock (this.early)
            {
                if (index == this.expected)
                {
                    this.expected++;
                    return item;
                }
                if (index > this.expected)
                {
                    this.early[index] = item;
                }
                return null;
            }
        }

        public T GetNext()
        {
            lock (this.early)
            {
                T item;
                if (!this.early.TryGetValue(this.expected, out item))
                {
                    return null;
                }
                this.early.Remove(this.expected);
                this.expected++;
                return item;
            }
        }
    }
}
