/*
 * Stores a three-argument callback with its arguments and queues it to run later on the main
 * thread's dispatcher. Any exception the callback throws is caught there and its message shown in
 * a message box.
 */
using System;
using System.Runtime.CompilerServices;

using CPF.Controls;
using CPF.Threading;

namespace MainThreadDispatch
{
	internal class DispatchedCall<TFirst, TSecond, TThird>
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public DispatchedCall(Action<TFirst, TSecond, TThird> action, TFirst first, TSecond second, TThird third)
		{
			this.first = first;
			this.second = second;
			this.third = third;
			this.callback = action;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Run()
		{
			// Run returns without waiting for the callback.
			Dispatcher.MainThread.BeginInvoke(new Action(this.Execute));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void Execute()
		{
			try
			{
				this.callback(this.first, this.second, this.third);
			}
			catch (Exception ex)
			{
				// Shown with no caption and no owner window.
				MessageBox.Show(ex.Message, (string)null, (Window)null);
			}
		}

		private TFirst first;

		private TSecond second;

		private TThird third;

		private Action<TFirst, TSecond, TThird> callback;
	}
}
