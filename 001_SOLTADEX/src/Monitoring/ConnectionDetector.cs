/*
 * Tracks client sessions keyed by remote endpoint and finds sessions that have sat idle too long.
 * Adding, removing or clearing sessions updates the session manager first and then raises the
 * count-changed callback with the new count. StartDetection runs the base cycle engine once per
 * second only when the idle timeout is positive, and always starts the heartbeat monitor;
 * StopEngine stops both. Idle sessions are not removed here: they are passed to the session-closed
 * callback, and its subscribers act on them.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Runtime.CompilerServices;
using System.Threading;
using ESBasic;
using ESBasic.ObjectManagement.Managers;
using ESBasic.Threading.Engines;
using Licensing.Heartbeat;

namespace Monitoring
{
	internal sealed class ConnectionDetector : BaseCycleEngine
	{
		private HeartbeatMonitor heartbeatMonitor;

		private IObjectManager<IPEndPoint, ClientSession> sessionManager;

		private CbSimpleInt countChanged;

		private CbGeneric<ClientSession> sessionClosed;

		private int idleTimeout;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void AddCountChanged(CbSimpleInt handler)
		{
			CbSimpleInt cbSimpleInt = this.countChanged;
			CbSimpleInt cbSimpleInt2;
			// Lock-free subscribe: the combined delegate is published only if the field still
			// holds the snapshot it was built from, and otherwise the loop retries with the value
			// another thread stored.
			do
			{
				cbSimpleInt2 = cbSimpleInt;
				CbSimpleInt cbSimpleInt3 = (CbSimpleInt)Delegate.Combine(cbSimpleInt2, handler);
				cbSimpleInt = Interlocked.CompareExchange<CbSimpleInt>(ref this.countChanged, cbSimpleInt3, cbSimpleInt2);
			}
			while (cbSimpleInt != cbSimpleInt2);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void RemoveCountChanged(CbSimpleInt handler)
		{
			CbSimpleInt cbSimpleInt = this.countChanged;
			CbSimpleInt cbSimpleInt2;
			// Same compare-and-retry loop as the add methods, with Delegate.Remove in place of
			// Combine.
			do
			{
				cbSimpleInt2 = cbSimpleInt;
				CbSimpleInt cbSimpleInt3 = (CbSimpleInt)Delegate.Remove(cbSimpleInt2, handler);
				cbSimpleInt = Interlocked.CompareExchange<CbSimpleInt>(ref this.countChanged, cbSimpleInt3, cbSimpleInt2);
			}
			while (cbSimpleInt != cbSimpleInt2);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void AddSessionClosed(CbGeneric<ClientSession> handler)
		{
			CbGeneric<ClientSession> cbGeneric = this.sessionClosed;
			CbGeneric<ClientSession> cbGeneric2;
			do
			{
				cbGeneric2 = cbGeneric;
				CbGeneric<ClientSession> cbGeneric3 = (CbGeneric<ClientSession>)Delegate.Combine(cbGeneric2, handler);
				cbGeneric = Interlocked.CompareExchange<CbGeneric<ClientSession>>(ref this.sessionClosed, cbGeneric3, cbGeneric2);
			}
			while (cbGeneric != cbGeneric2);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void RemoveSessionClosed(CbGeneric<ClientSession> handler)
		{
			CbGeneric<ClientSession> cbGeneric = this.sessionClosed;
			CbGeneric<ClientSession> cbGeneric2;
			do
			{
				cbGeneric2 = cbGeneric;
				CbGeneric<ClientSession> cbGeneric3 = (CbGeneric<ClientSession>)Delegate.Remove(cbGeneric2, handler);
				cbGeneric = Interlocked.CompareExchange<CbGeneric<ClientSession>>(ref this.sessionClosed, cbGeneric3, cbGeneric2);
			}
			while (cbGeneric != cbGeneric2);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public int GetIdleTimeout()
		{
			return this.idleTimeout;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void SetIdleTimeout(int value)
		{
			this.idleTimeout = value;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void StartDetection()
		{
			// A timeout of zero or less turns idle checking off: the cycle engine is not started,
			// but the heartbeat monitor still is.
			if (this.idleTimeout > 0)
			{
				base.DetectSpanInSecs = 1;
				base.Start();
			}
			this.heartbeatMonitor.Start();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override bool DoDetect()
		{
			this.CheckIdleSessions();
			return true;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void CheckIdleSessions()
		{
			// Idle sessions are gathered first and reported only after the scan, so callbacks do
			// not run while the manager's sessions are being enumerated.
			IList<ClientSession> list = new List<ClientSession>();
			DateTime now = DateTime.Now;
			foreach (ClientSession session in this.sessionManager.GetAll())
			{
				if (session.IsClosed())
				{
					continue;
				}
				// Example: with idleTimeout 30, a session last active 30 or more seconds before
				// now is collected, while one active 29 seconds ago is not.
				if (now - session.GetLastActiveTime() >= TimeSpan.FromSeconds((double)this.idleTimeout))
				{
					list.Add(session);
				}
			}
			foreach (ClientSession value in list)
			{
				// The callback is invoked without a null check, so a session-closed handler has to
				// be registered before any idle session is found; the same holds for countChanged
				// in the add, remove and clear methods.
				this.sessionClosed(value);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public int AddSession(ClientSession session)
		{
			this.sessionManager.Add(session.GetRemoteEndPoint(), session);
			this.countChanged(this.GetSessionCount());
			// Runs after the add, so the new session counts toward the limit. Example: unlicensed,
			// with the session last active on the 10th of the month, the limit is 41 and the 42nd
			// session is flagged rejected, yet it stays in the manager.
			if (!this.heartbeatMonitor.GetIsLicensed() && this.sessionManager.Count > session.GetLastActiveTime().Day + 31)
			{
				session.SetRejected(true);
			}
			return this.sessionManager.Count;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public IList<IPEndPoint> GetSessionKeys()
		{
			return this.sessionManager.GetKeyList();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void CloseAllSessions()
		{
			// Each stream is closed and disposed before the manager is cleared, and the callback
			// then reports the count left after clearing.
			foreach (ClientSession session in this.sessionManager.GetAll())
			{
				session.GetStream().Close();
				session.GetStream().Dispose();
			}
			this.sessionManager.Clear();
			this.countChanged(this.GetSessionCount());
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void RemoveSession(IPEndPoint endPoint)
		{
			this.sessionManager.Remove(endPoint);
			this.countChanged(this.GetSessionCount());
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public int GetSessionCount()
		{
			return this.sessionManager.Count;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public ClientSession GetSession(IPEndPoint endPoint)
		{
			return this.sessionManager.Get(endPoint);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void StopEngine()
		{
			base.Stop();
			this.heartbeatMonitor.Stop();
		}
	}
}
