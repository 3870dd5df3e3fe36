// A replacement for the outside utility library ESBasic, which can't be had: written from its callers in this tree.
using System;
using System.Collections.Generic;
using System.Threading;

namespace ESBasic.Threading.Engines
{
    /// <summary>Runs DoDetect on its own thread every DetectSpanInSecs seconds until stopped or until DoDetect returns false.</summary>
    public abstract class BaseCycleEngine
    {
        private volatile bool isRunning;
        private Thread thread;
        private readonly ManualResetEvent stopEvent = new ManualResetEvent(false);
        private int detectSpanInSecs = 1;

        /// <summary>Seconds between two rounds; 0 runs the rounds one after the other.</summary>
        public int DetectSpanInSecs
        {
            get { return this.detectSpanInSecs; }
            set { this.detectSpanInSecs = value; }
        }

        public bool IsRunning
        {
            get { return this.isRunning; }
        }

        /// <summary>One round; false ends the engine.</summary>
        protected abstract bool DoDetect();

        public virtual void Start()
        {
            if (this.isRunning)
            {
                return;
            }
            this.isRunning = true;
            this.stopEvent.Reset();
            this.thread = new Thread(this.Run);
            this.thread.IsBackground = true;
            this.thread.Start();
        }

        private void Run()
        {
            while (this.isRunning)
            {
                if (!this.DoDetect())
                {
                    break;
                }
                if (this.stopEvent.WaitOne(this.detectSpanInSecs * 1000))
                {
                    break;
                }
            }
            this.isRunning = false;
        }

        /// <summary>Stops and waits for the round in progress to end.</summary>
        public virtual void Stop()
        {
            this.StopAsyn();
            Thread running = this.thread;
            if (running != null && running != Thread.CurrentThread)
            {
                running.Join();
            }
        }

        /// <summary>Stops without waiting.</summary>
        public void StopAsyn()
        {
            this.isRunning = false;
            this.stopEvent.Set();
        }
    }

    public interface IEngineActor
    {
        /// <summary>One round of work; false ends the engine.</summary>
        bool EngineAction();
    }

    /// <summary>A cycle engine whose rounds are an actor's EngineAction.</summary>
    public class AgileCycleEngine : BaseCycleEngine
    {
        private IEngineActor engineActor;
        private string name;

        public AgileCycleEngine(IEngineActor actor) : this(null, actor) { }

        public AgileCycleEngine(string name, IEngineActor actor)
        {
            this.name = name;
            this.engineActor = actor;
        }

        public string Name
        {
            get { return this.name; }
        }

        public IEngineActor EngineActor
        {
            get { return this.engineActor; }
            set { this.engineActor = value; }
        }

        protected override bool DoDetect()
        {
            return this.engineActor != null && this.engineActor.EngineAction();
        }
    }

    public interface IWorkProcesser<T>
    {
        void Process(T work);
    }

    /// <summary>Hands queued works to WorkerThreadCount threads, which pass each to the WorkProcesser.</summary>
    public class WorkerEngine<T>
    {
        private readonly Queue<T> works = new Queue<T>();
        private readonly object locker = new object();
        private readonly List<Thread> threads = new List<Thread>();
        private volatile bool running;
        private int maxWaitWorkCount = int.MaxValue;

        public int WorkerThreadCount { get; set; } = 1;

        public IWorkProcesser<T> WorkProcesser { get; set; }

        /// <summary>The most works that may wait; AddWork drops the oldest beyond it.</summary>
        public int MaxWaitWorkCount
        {
            get { return this.maxWaitWorkCount; }
        }

        /// <summary>The works waiting now.</summary>
        public int WorkCount
        {
            get { lock (this.locker) { return this.works.Count; } }
        }

        public void Initialize(int maxWaitWorkCount)
        {
            this.maxWaitWorkCount = maxWaitWorkCount;
        }

        public void Start()
        {
            this.running = true;
            for (int i = 0; i < Math.Max(1, this.WorkerThreadCount); i++)
            {
                Thread thread = new Thread(this.Work);
                thread.IsBackground = true;
                this.threads.Add(thread);
                thread.Start();
            }
        }

        public void Stop()
        {
            this.running = false;
            lock (this.locker)
            {
                Monitor.PulseAll(this.locker);
            }
            this.threads.Clear();
        }

        public void AddWork(T work)
        {
            lock (this.locker)
            {
                if (this.works.Count >= this.maxWaitWorkCount)
                {
                    this.works.Dequeue();
                }
                this.works.Enqueue(work);
                Monitor.Pulse(this.locker);
            }
        }

        private void Work()
        {
            while (this.running)
            {
                T work;
                lock (this.locker)
                {
                    while (this.works.Count == 0 && this.running)
                    {
                        Monitor.Wait(this.locker);
                    }
                    if (!this.running)
                    {
                        return;
                    }
                    work = this.works.Dequeue();
                }
                this.WorkProcesser.Process(work);
            }
        }
    }
}
