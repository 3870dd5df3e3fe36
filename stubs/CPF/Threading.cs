// A plain stand-in for the cross-platform UI framework CPF, which can't be had: only what this tree calls, with the least behaviour that lets it run.
using System;

namespace CPF.Threading
{
    /// <summary>The UI thread's dispatcher. There is no message loop here: every action runs at once, on the calling thread.</summary>
    public class Dispatcher
    {
        public static Dispatcher MainThread { get; } = new Dispatcher();

        public void Invoke(Action action)
        {
            action();
        }

        public void BeginInvoke(Action action)
        {
            action();
        }
    }
}
