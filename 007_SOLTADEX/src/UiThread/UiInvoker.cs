using System;

namespace UiThread
{
    /// <summary>
    /// Queues an action on the UI's main thread and returns at once.
    /// </summary>
    internal static class UiInvoker
    {
        public static void VwhykdpdBu(Action action)
        {
            CPF.Threading.Dispatcher.MainThread.BeginInvoke(action);
        }
    }
}
