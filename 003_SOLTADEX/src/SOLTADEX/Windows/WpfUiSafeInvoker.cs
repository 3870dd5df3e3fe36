/*
 * Runs delegates on the WPF application's UI thread from any thread. Each ActionOnUI overload
 * checks whether the caller is already on the dispatcher's thread. If so, it calls the delegate
 * directly; if not, it marshals the delegate there with a blocking Dispatcher.Invoke, so the
 * caller continues only after the delegate has run. BeginActionOnUI instead queues the delegate at
 * Background priority and returns at once. All of them silently do nothing when there is no
 * current Application or the delegate is null.
 */
using System;
using System.Windows;
using System.Windows.Threading;

namespace SOLTADEX.Windows
{
    /// <summary>不受其他控件绑定失效影响，保障 WpfUi 线程安全</summary>
    public class WpfUiSafeInvoker
    {
        /// <summary>线程安全</summary>
        /// <param name="_action"></param>
        public static void ActionOnUI(Action _action)
        {
            // Without a running Application there is no dispatcher to use, so the call is dropped
            // rather than run on the current thread.
            if (Application.Current == null || _action == null)
            {
                return;
            }
            // CheckAccess is true on the dispatcher's own thread, where the delegate runs inline
            // without any queuing.
            if (!Application.Current.Dispatcher.CheckAccess())
            {
                // Invoke waits for the UI thread, so it blocks for good if that thread is itself
                // waiting on the caller; an exception from the delegate surfaces here, in the
                // calling thread.
                Application.Current.Dispatcher.Invoke(new Action(() => { _action(); }));
            }
            else
            {
                _action();
            }
        }

        /// <summary>线程安全异步</summary>
        /// <param name="_action"></param>
        public static void BeginActionOnUI(Action _action)
        {
            if (Application.Current == null || _action == null)
            {
                return;
            }

            // The catch covers only the queuing; an exception thrown by the delegate happens later
            // on the UI thread and is not caught here.
            try
            {
                // Background priority lets pending input and rendering go first, and the returned
                // operation is discarded, so the caller cannot wait on or cancel the queued work.
                Application.Current?.Dispatcher?.BeginInvoke(DispatcherPriority.Background, _action);
            }
            catch { }
        }

        /// <summary>线程安全，带1个参数</summary>
        /// <typeparam name="TArg"></typeparam>
        /// <param name="_action"></param>
        /// <param name="_arg"></param>
        public static void ActionOnUI<TArg>(Action<TArg> _action, TArg _arg)
        {
            if (Application.Current == null || _action == null)
            {
                return;
            }
            if (!Application.Current.Dispatcher.CheckAccess())
            {
                // Same pattern as the parameterless overload; the arguments travel through the
                // closure, so the delegate receives exactly the values passed in.
                Application.Current.Dispatcher.Invoke(new Action(() => { _action(_arg); }));
            }
            else
            {
                _action(_arg);
            }
        }

        /// <summary>线程安全，带2个参数</summary>
        /// <typeparam name="TArg"></typeparam>
        /// <typeparam name="TArg1"></typeparam>
        /// <param name="_action"></param>
        /// <param name="_arg"></param>
        /// <param name="_arg1"></param>
        public static void ActionOnUI<TArg, TArg1>(Action<TArg, TArg1> _action, TArg _arg, TArg1 _arg1)
        {
            if (Application.Current == null || _action == null)
            {
                return;
            }
            if (!Application.Current.Dispatcher.CheckAccess())
            {
                Application.Current.Dispatcher.Invoke(new Action(() => { _action(_arg, _arg1); }));
            }
            else
            {
                _action(_arg, _arg1);
            }
        }

        /// <summary>线程安全，带3个参数</summary>
        /// <typeparam name="TArg"></typeparam>
        /// <typeparam name="TArg1"></typeparam>
        /// <typeparam name="TArg2"></typeparam>
        /// <param name="_action"></param>
        /// <param name="_arg"></param>
        /// <param name="_arg1"></param>
        /// <param name="_arg2"></param>
        public static void ActionOnUI<TArg, TArg1, TArg2>(Action<TArg, TArg1, TArg2> _action, TArg _arg, TArg1 _arg1, TArg2 _arg2)
        {
            if (Application.Current == null || _action == null)
            {
                return;
            }
            if (!Application.Current.Dispatcher.CheckAccess())
            {
                Application.Current.Dispatcher.Invoke(new Action(() => { _action(_arg, _arg1, _arg2); }));
            }
            else
            {
                _action(_arg, _arg1, _arg2);
            }
        }

        /// <summary>线程安全，带4个参数</summary>
        /// <typeparam name="TArg"></typeparam>
        /// <typeparam name="TArg1"></typeparam>
        /// <typeparam name="TArg2"></typeparam>
        /// <typeparam name="TArg3"></typeparam>
        /// <param name="_action"></param>
        /// <param name="_arg"></param>
        /// <param name="_arg1"></param>
        /// <param name="_arg2"></param>
        /// <param name="_arg3"></param>
        public static void ActionOnUI<TArg, TArg1, TArg2, TArg3>(Action<TArg, TArg1, TArg2, TArg3> _action, TArg _arg, TArg1 _arg1, TArg2 _arg2, TArg3 _arg3)
        {
            if (Application.Current == null || _action == null)
            {
                return;
            }
            if (!Application.Current.Dispatcher.CheckAccess())
            {
                Application.Current.Dispatcher.Invoke(new Action(() => { _action(_arg, _arg1, _arg2, _arg3); }));
            }
            else
            {
                _action(_arg, _arg1, _arg2, _arg3);
            }
        }
    }
}
