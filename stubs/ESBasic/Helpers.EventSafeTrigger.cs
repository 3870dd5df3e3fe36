// A replacement for the outside utility library ESBasic, which can't be had: written from its callers in this tree.
using System;
using System.Threading.Tasks;
using ESBasic.Loggers;

namespace ESBasic.Helpers
{
    /// <summary>Raises an event handler by handler, so that one that throws is logged and the others still run.</summary>
    public class EventSafeTrigger
    {
        private IAgileLogger agileLogger;
        private string sourceType;

        public EventSafeTrigger(IAgileLogger logger, string sourceType)
        {
            this.agileLogger = logger ?? new EmptyAgileLogger();
            this.sourceType = sourceType;
        }

        public IAgileLogger AgileLogger
        {
            get { return this.agileLogger; }
            set { this.agileLogger = value ?? new EmptyAgileLogger(); }
        }

        private void Raise(string eventPath, Delegate handler, Action<Delegate> invoke)
        {
            if (handler == null)
            {
                return;
            }
            foreach (Delegate single in handler.GetInvocationList())
            {
                try
                {
                    invoke(single);
                }
                catch (Exception ee)
                {
                    this.agileLogger.Log(ee, this.sourceType + "." + eventPath, ErrorLevel.Standard);
                }
            }
        }

        public void Action(string eventPath, CbGeneric handler)
        {
            this.Raise(eventPath, handler, d => ((CbGeneric)d)());
        }

        public void ActionAsyn(string eventPath, CbGeneric handler)
        {
            Task.Run(() => this.Action(eventPath, handler));
        }

        public void Action<T1>(string eventPath, CbGeneric<T1> handler, T1 a1)
        {
            this.Raise(eventPath, handler, d => ((CbGeneric<T1>)d)(a1));
        }

        public void ActionAsyn<T1>(string eventPath, CbGeneric<T1> handler, T1 a1)
        {
            Task.Run(() => this.Action<T1>(eventPath, handler, a1));
        }

        public void Action<T1, T2>(string eventPath, CbGeneric<T1, T2> handler, T1 a1, T2 a2)
        {
            this.Raise(eventPath, handler, d => ((CbGeneric<T1, T2>)d)(a1, a2));
        }

        public void ActionAsyn<T1, T2>(string eventPath, CbGeneric<T1, T2> handler, T1 a1, T2 a2)
        {
            Task.Run(() => this.Action<T1, T2>(eventPath, handler, a1, a2));
        }

        public void Action<T1, T2, T3>(string eventPath, CbGeneric<T1, T2, T3> handler, T1 a1, T2 a2, T3 a3)
        {
            this.Raise(eventPath, handler, d => ((CbGeneric<T1, T2, T3>)d)(a1, a2, a3));
        }

        public void ActionAsyn<T1, T2, T3>(string eventPath, CbGeneric<T1, T2, T3> handler, T1 a1, T2 a2, T3 a3)
        {
            Task.Run(() => this.Action<T1, T2, T3>(eventPath, handler, a1, a2, a3));
        }

        public void Action<T1, T2, T3, T4>(string eventPath, CbGeneric<T1, T2, T3, T4> handler, T1 a1, T2 a2, T3 a3, T4 a4)
        {
            this.Raise(eventPath, handler, d => ((CbGeneric<T1, T2, T3, T4>)d)(a1, a2, a3, a4));
        }

        public void ActionAsyn<T1, T2, T3, T4>(string eventPath, CbGeneric<T1, T2, T3, T4> handler, T1 a1, T2 a2, T3 a3, T4 a4)
        {
            Task.Run(() => this.Action<T1, T2, T3, T4>(eventPath, handler, a1, a2, a3, a4));
        }

        public void Action<T1, T2, T3, T4, T5>(string eventPath, CbGeneric<T1, T2, T3, T4, T5> handler, T1 a1, T2 a2, T3 a3, T4 a4, T5 a5)
        {
            this.Raise(eventPath, handler, d => ((CbGeneric<T1, T2, T3, T4, T5>)d)(a1, a2, a3, a4, a5));
        }

        public void ActionAsyn<T1, T2, T3, T4, T5>(string eventPath, CbGeneric<T1, T2, T3, T4, T5> handler, T1 a1, T2 a2, T3 a3, T4 a4, T5 a5)
        {
            Task.Run(() => this.Action<T1, T2, T3, T4, T5>(eventPath, handler, a1, a2, a3, a4, a5));
        }
    }

    /// <summary>Raises an event on a worker thread through an EventSafeTrigger, so that a handler that throws is logged.</summary>
    public static class EventHelper
    {
        public static void SpringEventSafelyAsyn(IAgileLogger logger, string eventPath, CbGeneric handler)
        {
            new EventSafeTrigger(logger, "").ActionAsyn(eventPath, handler);
        }

        public static void SpringEventSafelyAsyn<T>(IAgileLogger logger, string eventPath, Delegate handler, T arg)
        {
            new EventSafeTrigger(logger, "").ActionAsyn<T>(eventPath, (CbGeneric<T>)handler, arg);
        }
    }
}
