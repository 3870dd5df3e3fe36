// A replacement for the outside utility library ESBasic, which can't be had: written from its callers in this tree.
using System;
using System.Collections.Generic;

namespace ESBasic.Collections
{
    /// <summary>A thread-safe set of distinct items, kept in order.</summary>
    public class SortedArray<T>
    {
        private readonly object locker = new object();
        private readonly List<T> items = new List<T>();

        public SortedArray() { }

        public SortedArray(IEnumerable<T> collection)
        {
            this.Add(collection);
        }

        public int Count
        {
            get { lock (this.locker) { return this.items.Count; } }
        }

        public T this[int index]
        {
            get { lock (this.locker) { return this.items[index]; } }
        }

        /// <summary>Adds the item unless it is there already.</summary>
        public void Add(T item)
        {
            lock (this.locker)
            {
                int index = this.items.BinarySearch(item);
                if (index < 0)
                {
                    this.items.Insert(~index, item);
                }
            }
        }

        public void Add(IEnumerable<T> collection)
        {
            if (collection == null)
            {
                return;
            }
            foreach (T item in collection)
            {
                this.Add(item);
            }
        }

        public void Remove(T item)
        {
            lock (this.locker)
            {
                int index = this.items.BinarySearch(item);
                if (index >= 0)
                {
                    this.items.RemoveAt(index);
                }
            }
        }

        public bool Contains(T item)
        {
            lock (this.locker)
            {
                return this.items.BinarySearch(item) >= 0;
            }
        }

        public List<T> GetAll()
        {
            lock (this.locker)
            {
                return new List<T>(this.items);
            }
        }

        /// <summary>A copy of the items, which later changes of the array leave as it is.</summary>
        public List<T> GetAllReadonly()
        {
            return this.GetAll();
        }

        public T[] ToArray()
        {
            lock (this.locker)
            {
                return this.items.ToArray();
            }
        }

        public void Clear()
        {
            lock (this.locker)
            {
                this.items.Clear();
            }
        }
    }

    /// <summary>A thread-safe map kept in key order.</summary>
    public class SortedArray<TKey, TValue>
    {
        private readonly object locker = new object();
        private readonly SortedDictionary<TKey, TValue> dictionary = new SortedDictionary<TKey, TValue>();

        public int Count
        {
            get { lock (this.locker) { return this.dictionary.Count; } }
        }

        public TValue this[TKey key]
        {
            get { return this.Get(key); }
            set { this.Add(key, value); }
        }

        /// <summary>Adds, or replaces the value under the key.</summary>
        public void Add(TKey key, TValue value)
        {
            lock (this.locker)
            {
                this.dictionary[key] = value;
            }
        }

        /// <summary>Adds, or replaces the value under the key, under the lock.</summary>
        public void AddSafely(TKey key, TValue value)
        {
            this.Add(key, value);
        }

        public bool TryGet(TKey key, out TValue value)
        {
            lock (this.locker)
            {
                return this.dictionary.TryGetValue(key, out value);
            }
        }

        public void RemoveByKey(TKey key)
        {
            lock (this.locker)
            {
                this.dictionary.Remove(key);
            }
        }

        public void Remove(TKey key)
        {
            this.RemoveByKey(key);
        }

        /// <summary>The value under the key, or the default value.</summary>
        public TValue Get(TKey key)
        {
            lock (this.locker)
            {
                TValue value;
                return this.dictionary.TryGetValue(key, out value) ? value : default(TValue);
            }
        }

        public bool ContainsKey(TKey key)
        {
            lock (this.locker)
            {
                return this.dictionary.ContainsKey(key);
            }
        }

        public List<TKey> GetAllKeyList()
        {
            lock (this.locker)
            {
                return new List<TKey>(this.dictionary.Keys);
            }
        }

        public List<TValue> GetAllValueList()
        {
            lock (this.locker)
            {
                return new List<TValue>(this.dictionary.Values);
            }
        }

        public void Clear()
        {
            lock (this.locker)
            {
                this.dictionary.Clear();
            }
        }
    }

    /// <summary>A set of int keys that need not be next to each other.</summary>
    public class DispersiveKeyScope
    {
        private readonly HashSet<int> keys = new HashSet<int>();

        public void Add(int key)
        {
            lock (this.keys)
            {
                this.keys.Add(key);
            }
        }

        public bool Contains(int key)
        {
            lock (this.keys)
            {
                return this.keys.Contains(key);
            }
        }
    }

    /// <summary>A closed range of int keys.</summary>
    public class KeyScope
    {
        public int Min;
        public int Max;

        public KeyScope(int min, int max)
        {
            this.Min = min;
            this.Max = max;
        }

        /// <summary>True when the two ranges share a key.</summary>
        public bool Intersect(KeyScope other)
        {
            return this.Min <= other.Max && other.Min <= this.Max;
        }
    }
}
