// A replacement for the outside utility library ESBasic, which can't be had: written from its callers in this tree.
using System;
using System.Collections.Generic;
using System.Threading;

namespace ESBasic.ObjectManagement
{
    public interface ICreator<T>
    {
        T Create();
    }

    /// <summary>Hands out increasing numbers, one after the last it gave or was started from.</summary>
    public class DefaultCreator : ICreator<int>
    {
        private int last;

        public DefaultCreator() : this(0) { }

        /// <summary>Starts from the current time's seconds of the day when asked, so IDs of two runs differ.</summary>
        public DefaultCreator(bool startFromTime) : this(startFromTime ? (int)System.DateTime.Now.TimeOfDay.TotalSeconds * 1000 : 0) { }

        public DefaultCreator(int startAfter)
        {
            this.last = startAfter;
        }

        public int Create()
        {
            return Interlocked.Increment(ref this.last);
        }
    }

    public interface ICircleQueue<T>
    {
        void Enqueue(T item);
        T Dequeue();
        int Count { get; }
    }

    /// <summary>A queue of a fixed size: when full, adding drops the oldest item.</summary>
    public class CircleQueue<T> : ICircleQueue<T>
    {
        private readonly object locker = new object();
        private readonly Queue<T> queue = new Queue<T>();
        private int size;

        public CircleQueue(int size)
        {
            this.size = size;
        }

        public int Size
        {
            get { return this.size; }
        }

        public int Count
        {
            get { lock (this.locker) { return this.queue.Count; } }
        }

        public bool Full
        {
            get { lock (this.locker) { return this.queue.Count >= this.size; } }
        }

        public void ChangeSize(int newSize)
        {
            lock (this.locker)
            {
                this.size = newSize;
                while (this.queue.Count > this.size)
                {
                    this.queue.Dequeue();
                }
            }
        }

        public void Enqueue(T item)
        {
            lock (this.locker)
            {
                if (this.size > 0 && this.queue.Count >= this.size)
                {
                    this.queue.Dequeue();
                }
                this.queue.Enqueue(item);
            }
        }

        /// <summary>The oldest item, or the default value when empty.</summary>
        public T Dequeue()
        {
            lock (this.locker)
            {
                return this.queue.Count == 0 ? default(T) : this.queue.Dequeue();
            }
        }

        /// <summary>Takes the oldest item; false (and the default value) when empty.</summary>
        public bool Dequeue(out T item)
        {
            lock (this.locker)
            {
                if (this.queue.Count == 0)
                {
                    item = default(T);
                    return false;
                }
                item = this.queue.Dequeue();
                return true;
            }
        }

        /// <summary>The items, oldest first, left in the queue.</summary>
        public List<T> GetAll()
        {
            lock (this.locker)
            {
                return new List<T>(this.queue);
            }
        }

        public void Clear()
        {
            lock (this.locker)
            {
                this.queue.Clear();
            }
        }
    }

    /// <summary>A queue that takes items in batches and gives them back in batches of the size asked.</summary>
    public class BatchQueue<T>
    {
        private readonly object locker = new object();
        private readonly List<T> items = new List<T>();

        public int Count
        {
            get { lock (this.locker) { return this.items.Count; } }
        }

        public void Enqueue(T item)
        {
            lock (this.locker)
            {
                this.items.Add(item);
            }
        }

        public void Enqueue(IEnumerable<T> batch)
        {
            lock (this.locker)
            {
                this.items.AddRange(batch);
            }
        }

        /// <summary>The first count items, or null when fewer are queued.</summary>
        public T[] Dequeue(int count)
        {
            lock (this.locker)
            {
                if (this.items.Count < count)
                {
                    return null;
                }
                T[] result = this.items.GetRange(0, count).ToArray();
                this.items.RemoveRange(0, count);
                return result;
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
}

namespace ESBasic.ObjectManagement.Managers
{
    public interface IObjectManager<TPKey, TObject>
    {
        int Count { get; }
        void Add(TPKey key, TObject obj);
        void Remove(TPKey key);
        TObject Get(TPKey key);
        bool Contains(TPKey key);
        List<TObject> GetAll();
        List<TPKey> GetKeyList();
        void Clear();
    }

    /// <summary>A thread-safe map from keys to objects.</summary>
    [Serializable]
    public class ObjectManager<TPKey, TObject> : IObjectManager<TPKey, TObject>
    {
        protected readonly object locker = new object();
        protected Dictionary<TPKey, TObject> objectDictionary = new Dictionary<TPKey, TObject>();

        [field: NonSerialized]
        public event CbGeneric<TObject> ObjectRegistered;
        [field: NonSerialized]
        public event CbGeneric<TObject> ObjectUnregistered;

        public int Count
        {
            get { lock (this.locker) { return this.objectDictionary.Count; } }
        }

        /// <summary>A copy of the map.</summary>
        public Dictionary<TPKey, TObject> ObjectDictionary
        {
            get { lock (this.locker) { return new Dictionary<TPKey, TObject>(this.objectDictionary); } }
        }

        /// <summary>Adds, or replaces the object under the key.</summary>
        public void Add(TPKey key, TObject obj)
        {
            lock (this.locker)
            {
                this.objectDictionary[key] = obj;
            }
            if (this.ObjectRegistered != null)
            {
                this.ObjectRegistered(obj);
            }
        }

        public void Remove(TPKey key)
        {
            TObject obj;
            bool removed;
            lock (this.locker)
            {
                removed = this.objectDictionary.TryGetValue(key, out obj) && this.objectDictionary.Remove(key);
            }
            if (removed && this.ObjectUnregistered != null)
            {
                this.ObjectUnregistered(obj);
            }
        }

        /// <summary>The object under the key, or the default value.</summary>
        public TObject Get(TPKey key)
        {
            lock (this.locker)
            {
                TObject obj;
                return this.objectDictionary.TryGetValue(key, out obj) ? obj : default(TObject);
            }
        }

        public bool TryGet(TPKey key, out TObject obj)
        {
            lock (this.locker)
            {
                return this.objectDictionary.TryGetValue(key, out obj);
            }
        }

        public bool TryGetObject(TPKey key, out TObject obj)
        {
            return this.TryGet(key, out obj);
        }

        /// <summary>Adds a cached object; a second add under the same key replaces the first.</summary>
        public void AddTemporaryObject(TPKey key, TObject obj)
        {
            this.Add(key, obj);
        }

        public bool Contains(TPKey key)
        {
            lock (this.locker)
            {
                return this.objectDictionary.ContainsKey(key);
            }
        }

        /// <summary>Removes every object the predicate holds true for.</summary>
        public void RemoveByPredication(Predicate<TObject> predicate)
        {
            List<TObject> removed = new List<TObject>();
            lock (this.locker)
            {
                foreach (TPKey key in new List<TPKey>(this.objectDictionary.Keys))
                {
                    TObject obj = this.objectDictionary[key];
                    if (predicate(obj))
                    {
                        this.objectDictionary.Remove(key);
                        removed.Add(obj);
                    }
                }
            }
            if (this.ObjectUnregistered != null)
            {
                foreach (TObject obj in removed)
                {
                    this.ObjectUnregistered(obj);
                }
            }
        }

        public List<TObject> GetAllReadonly()
        {
            return this.GetAll();
        }

        public List<TObject> GetAll()
        {
            lock (this.locker)
            {
                return new List<TObject>(this.objectDictionary.Values);
            }
        }

        public List<TPKey> GetKeyList()
        {
            lock (this.locker)
            {
                return new List<TPKey>(this.objectDictionary.Keys);
            }
        }

        public void Clear()
        {
            lock (this.locker)
            {
                this.objectDictionary.Clear();
            }
        }
    }
}

namespace ESBasic.ObjectManagement.Managers
{
    /// <summary>A thread-safe dictionary.</summary>
    [Serializable]
    public class SafeDictionary<TKey, TValue> : ObjectManager<TKey, TValue>
    {
        public bool ContainsKey(TKey key)
        {
            return this.Contains(key);
        }

        public Dictionary<TKey, TValue> ToDictionary()
        {
            return this.ObjectDictionary;
        }
    }
}
