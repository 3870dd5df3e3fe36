/*
 * Keeps a registry of application servers keyed by name, hands out the least-loaded live server
 * for each logon, and drops servers whose heartbeat has lapsed. EngineAction calls ClearServers,
 * which unregisters each server that IsServerOnline reports as not online. Unregistering goes
 * through RemoveServer, which releases the server's connections through the connection manager.
 * UnregisterServer, RemoveServer and SetServerLoad each lock the server's OrderedClients and act
 * fully only when its Count equals ConnctedClientsCountOnline. Subscribers hear of additions and
 * removals through the ServerRegistered and ServerUnregistered events.
 */
using ESBasic;
using ESBasic.Loggers;
using ESBasic.ObjectManagement.Managers;
using ESBasic.Threading.Engines;
using SOLTADEX.Communication.Basic;
using SOLTADEX.Communication.Platform.Core;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

internal class ServerRegistryEngine : ServerManagerBase, IEngineActor
{
	/// <summary>
	/// Every lookup below indexes this map by name and treats a null result as an unknown server.
	/// </summary>
	protected ObjectManager<string, ApplicationServerInfo> Servers = new ObjectManager<string, ApplicationServerInfo>();
	private object syncLocker = new object();
	private long assignCount;
	private object logonLocker = new object();
	/// <summary>
	/// Lock for lastAssignTime: GetServerToLogon takes it to write the value and GetLastAssignTime
	/// takes it to read it.
	/// </summary>
	protected object Tag = new object();
	private ServerConnectionManager connectionManager;
	private DateTime lastAssignTime;

	public event CbGeneric<ApplicationServerInfo> ServerRegistered;

	public event CbGeneric<string> ServerUnregistered;

	/// <summary>
	/// The logger and detection span go to ServerManagerBase; the connection manager is kept to
	/// release a removed server's connections.
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
	public ServerRegistryEngine(ServerConnectionManager connectionManager, IAgileLogger logger, int detectSpanInSecs) : base(logger, detectSpanInSecs)
	{
		this.connectionManager = connectionManager;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public DateTime GetLastAssignTime()
	{
		object obj = this.Tag;
		checked
		{
			DateTime result;
			lock (obj)
			{
				result = this.lastAssignTime;
			}
			return result;
		}
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public bool EngineAction()
	{
		this.ClearServers();
		return true;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public ServerConfiguration GetServerToLogon()
	{
		ApplicationServerInfo target = null;
		// Skips servers that are not Online, such as Frozen ones, or whose heartbeat is inactive,
		// and keeps the one with the fewest ordered clients. The comparison is strict, so a tie
		// goes to the first one scanned: with counts 3, 1, 1 the first server with 1 wins.
		foreach (ApplicationServerInfo info in this.Servers.GetObjects())
		{
			if (info.ServerState != ApplicationServerState.Online || !info.IsHearbeatActivate())
			{
				continue;
			}
			if (target == null || info.OrderedClients.Count < target.OrderedClients.Count)
			{
				target = info;
			}
		}
		// With no eligible server the result is null and lastAssignTime is left unchanged.
		if (target == null)
		{
			return null;
		}
		lock (this.Tag)
		{
			this.lastAssignTime = DateTime.Now;
		}
		return target.ServerConfiguration;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public void RegisterServer(ApplicationServerInfo serverInfo)
	{
		ServerInfoHelper.Register(serverInfo);
		this.Servers.Add(serverInfo.Name, serverInfo);
		// The handler is copied to a local before the null check, so a subscriber leaving on
		// another thread cannot turn the call into a null call.
		CbGeneric<ApplicationServerInfo> handler = this.ServerRegistered;
		if (handler != null)
		{
			handler(serverInfo);
		}
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public virtual void UnregisterServer(string name)
	{
		// Unknown names are ignored.
		if (this.Servers[name] != null)
		{
			OrderedClients orderedClients = this.Servers[name].OrderedClients;
			DateTime now;
			DateTime lastHeartbeat;
			int removedCount;
			object clickInfo;
			object obj = orderedClients;
			lock (obj)
			{
				// If the counts differ, the server stays registered, the case is logged and no
				// event is raised.
				if (orderedClients.Count != orderedClients.ConnctedClientsCountOnline)
				{
					this.Logger.Log(string.Format("There are some clients @{0} online still.click:now:{1}, heartbeat:{2}. ", this.connectionManager, orderedClients.ConnctedClientsCountOnline, DateTime.Now), "ServerRegistryEngine.UnregisterServer", ErrorLevel.Standard);
					return;
				}
				now = DateTime.Now;
				lastHeartbeat = this.Servers[name].LastHeartbeat;
				// The check above requires Count to equal ConnctedClientsCountOnline, so this
				// value is zero here.
				removedCount = orderedClients.Count - orderedClients.ConnctedClientsCountOnline;
				// These values are read before RemoveServer, because after it the name may no
				// longer resolve to a server.
				clickInfo = ServerInfoHelper.Describe(this.Servers[name]);
			}
			// Runs outside the lock above and checks the counts again under its own lock.
			this.RemoveServer(name);
			CbGeneric<string> handler = this.ServerUnregistered;
			if (handler != null)
			{
				handler(name);
				// The unregistration is logged only when there is a subscriber.
				this.Logger.Log(string.Format("UnregisterServer {0}@{1}  and the connected clients@{2} are removed,click:{4}.  Lost served time:{3}", name, this.connectionManager, removedCount, now.Subtract(lastHeartbeat), clickInfo), "ServerRegistryEngine.UnregisterServer", ErrorLevel.Standard);
			}
		}
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public bool IsServerOnline(string name)
	{
		bool result;
		// Any exception from the lookup or the heartbeat check is logged and reported as offline,
		// so ClearServers gets false rather than an exception.
		try
		{
			if (this.Servers[name] == null)
			{
				result = false;
			}
			else
			{
				result = this.Servers[name].IsHearbeatActivate();
			}
		}
		catch (Exception ex)
		{
			this.Logger.Log(string.Format("IsServerOnline error@{0} for {1}", ex.Message, ex.StackTrace), "ServerRegistryEngine.IsServerOnline", ErrorLevel.Standard);
			result = false;
		}
		return result;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public void FreezeServer(string name)
	{
		// Only a server with an active heartbeat changes state; GetServerToLogon skips Frozen
		// servers until DefreezeServer sets them back to Online.
		if (this.IsServerOnline(name))
		{
			this.Servers[name].ServerState = ApplicationServerState.Frozen;
		}
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public void DefreezeServer(string name)
	{
		if (this.IsServerOnline(name))
		{
			this.Servers[name].ServerState = ApplicationServerState.Online;
		}
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public void RemoveServer(string name)
	{
		if (this.Servers[name] != null)
		{
			OrderedClients orderedClients = this.Servers[name].OrderedClients;
			checked
			{
				object obj = orderedClients;
				lock (obj)
				{
					if (orderedClients.Count == orderedClients.ConnctedClientsCountOnline)
					{
						// Connections are released before the entry leaves the registry, both
						// under the OrderedClients lock.
						this.connectionManager.ReleaseAllConnections(name);
						this.Servers.RemoveByKey(name);
					}
					else
					{
						this.Logger.Log(string.Format("RemoveServer {0}：there are still {1}@{2} online clients,click{4}, heartbeat:{3}.  They must be removed first. ", name, orderedClients.ConnctedClientsCountOnline, this.connectionManager, this.Servers[name].LastHeartbeat, ServerInfoHelper.Describe(this.Servers[name])), "ServerRegistryEngine.RemoveServer", ErrorLevel.Standard);
					}
				}
			}
		}
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public void SetServerLoad(string name, int count)
	{
		if (this.Servers[name] != null)
		{
			OrderedClients orderedClients = this.Servers[name].OrderedClients;
			checked
			{
				object obj = orderedClients;
				lock (obj)
				{
					// When the counts match, AssignServer gets the requested count; otherwise the
					// parameterless overload runs and the mismatch is logged.
					if (orderedClients.Count == orderedClients.ConnctedClientsCountOnline)
					{
						orderedClients.AssignServer(count);
					}
					else
					{
						orderedClients.AssignServer();
						this.Logger.Log(string.Format("AssignClientsToServer {0}：there are still {1}@{2} online clients,click{4}, heartbeat:{3}.  Assign clients failed. ", name, orderedClients.ConnctedClientsCountOnline, this.connectionManager, this.Servers[name].LastHeartbeat, ServerInfoHelper.Describe(this.Servers[name])), "ServerRegistryEngine.SetServerLoad", ErrorLevel.Standard);
					}
				}
			}
		}
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public ApplicationServerInfo GetServer(string name)
	{
		return this.Servers[name];
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public List<ApplicationServerInfo> GetAllServers()
	{
		return this.Servers.GetObjects();
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public void ClearServers()
	{
		// Keys are copied into a new list first because UnregisterServer can remove entries while
		// the loop runs.
		foreach (string name in new List<string>(this.Servers.ObjectDictionary.Keys))
		{
			if (!this.IsServerOnline(name))
			{
				this.UnregisterServer(name);
			}
		}
	}
}
