/*
 * Keeps a client-side view of dynamic groups and sends group requests to a server over a
 * FileTransceiverClient connection. Each request encodes the group name with GroupNameEncoder as
 * the receiver, serializes a contract object with CompactObjectSerializer and uses a message type
 * taken from groupInfoTypes. Member lists are cached per group in groupMembers on first query. The
 * On* callbacks and local recruit or fire calls update that cache, and a connection interruption
 * clears it. SetConnection must precede Initialize, and both setters must precede any request,
 * since every request dereferences connection and groupInfoTypes.
 */
using System;
using System.Collections.Generic;

namespace GroupChat
{
	internal class DynamicGroupClient : Cc22wvfVddgXs35BEbc.BroadcastChannel
	{
		/// <summary>
		/// Cache from group name to its member list. A group absent here has not been loaded yet,
		/// and callbacks and local edits only change lists for groups already present.
		/// </summary>
		private ESBasic.ObjectManagement.Managers.SafeDictionary<string, ESBasic.Collections.SortedArray<string>> groupMembers;
		/// <summary>
		/// Supplies the message type code for each request kind (Join, Recruit, GetGroupMembers and
		/// so on), so it must be set before anything is sent.
		/// </summary>
		private SOLTADEX.Communication.Plus.Raid.DynamicGroup.GroupInfoTypes groupInfoTypes;
		private zR1pV1n8H2Mr9DcIjpb.FileTransceiverClient connection;
		private bool notifyMembers; //是否主持通告
		public event ESBasic.CbGeneric<string, string, int, byte[]> BroadcastReceived;
		/// <summary>
		/// These handler fields are changed only through AddHandler and RemoveHandler rather than
		/// event accessors, so subscribing from several threads needs no lock.
		/// </summary>
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)] private ESBasic.CbGeneric<string, string> memberAdded = null;

		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)] private ESBasic.CbGeneric<string, string> memberRemoved = null;

		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)] private ESBasic.CbGeneric<string> groupClosed = null;

		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)] private ESBasic.CbGeneric<string, string, byte[]> audioReceived = null;

		/// <summary>
		/// Set by Initialize; IsInitialized only reports it, and no method here checks it before
		/// sending.
		/// </summary>
		private bool initialized;
		/// <summary>
		/// Sender ID written into broadcast contracts and skipped when notifying members; null
		/// until Initialize runs.
		/// </summary>
		private string currentUserID;
		/// <summary>
		/// Incremented atomically once per multi-fragment blob, so all fragments of one blob share
		/// an ID that differs from earlier blobs until the int counter wraps.
		/// </summary>
		private int blobIdCounter;

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void SetGroupInfoType(SOLTADEX.Communication.Plus.Raid.DynamicGroup.GroupInfoTypes value)
		{
			groupInfoTypes = value;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public SOLTADEX.Communication.Plus.Raid.DynamicGroup.GroupInfoTypes GetGroupInfoType()
		{
			return groupInfoTypes;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void SetConnection(zR1pV1n8H2Mr9DcIjpb.FileTransceiverClient value)
		{
			connection = value;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public bool GetNotifyMembers()
		{
			return notifyMembers;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void SetNotifyMembers(bool a)
		{
			notifyMembers = a;
		}

		/// <summary>
		/// Combines the handler in with a compare-and-swap loop. If another thread replaced the
		/// delegate between the read and the exchange, CompareExchange returns that newer value,
		/// which differs from previous, so the loop retries on it and no concurrent subscription is
		/// lost.
		/// </summary>
		private static void AddHandler<T>(ref T field, T handler) where T : Delegate
		{
			T current = field;
			T previous;
			do
			{
				previous = current;
				current = System.Threading.Interlocked.CompareExchange(ref field, (T)Delegate.Combine(previous, handler), previous);
			}
			while (!ReferenceEquals(current, previous));
		}

		/// <summary>
		/// Same retry loop as AddHandler but with Delegate.Remove. Removing a handler that is not
		/// subscribed leaves the delegate unchanged, and removing the last one leaves the field
		/// null.
		/// </summary>
		private static void RemoveHandler<T>(ref T field, T handler) where T : Delegate
		{
			T current = field;
			T previous;
			do
			{
				previous = current;
				current = System.Threading.Interlocked.CompareExchange(ref field, (T)Delegate.Remove(previous, handler), previous);
			}
			while (!ReferenceEquals(current, previous));
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void AddMemberAddedHandler(ESBasic.CbGeneric<string, string> handler)
		{
			AddHandler(ref memberAdded, handler);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void RemoveMemberAddedHandler(ESBasic.CbGeneric<string, string> handler)
		{
			RemoveHandler(ref memberAdded, handler);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void AddMemberRemovedHandler(ESBasic.CbGeneric<string, string> handler)
		{
			AddHandler(ref memberRemoved, handler);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void RemoveMemberRemovedHandler(ESBasic.CbGeneric<string, string> handler)
		{
			RemoveHandler(ref memberRemoved, handler);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void AddGroupClosedHandler(ESBasic.CbGeneric<string> handler)
		{
			AddHandler(ref groupClosed, handler);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void RemoveGroupClosedHandler(ESBasic.CbGeneric<string> handler)
		{
			RemoveHandler(ref groupClosed, handler);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void AddAudioHandler(ESBasic.CbGeneric<string, string, byte[]> handler)
		{
			AddHandler(ref audioReceived, handler);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void RemoveAudioHandler(ESBasic.CbGeneric<string, string, byte[]> handler)
		{
			RemoveHandler(ref audioReceived, handler);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal void OnMemberAdded(string strChannelName, string strMemberName)
		{
			ESBasic.Collections.SortedArray<string> sortedArray = groupMembers.Get(strChannelName);
			if (sortedArray != null)
			{
				sortedArray.Add(strMemberName);
				if (notifyMembers)
				{
					// With notifyMembers on, the added member is passed to this call;
					// GetOrLoadGroupMembers and RecruitMember make the same call.
					connection.P5h0IADmirO().T560tESyZn5(strMemberName);
				}
			}
			if (memberAdded != null)
			{
				memberAdded(strChannelName, strMemberName);
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal void OnMemberRemoved(string strChannelName, string strMemberName)
		{
			ESBasic.Collections.SortedArray<string> sortedArray = groupMembers.Get(strChannelName);
			if (sortedArray != null)
			{
				sortedArray.Remove(strMemberName);
			}
			if (memberRemoved != null)
			{
				memberRemoved(strChannelName, strMemberName);
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal void OnGroupClosed(string strChannelName)
		{
			foreach (ESBasic.Collections.SortedArray<string> item in groupMembers.GetAll())
			{
				item.Remove(strChannelName);
			}
			if (groupClosed != null)
			{
				groupClosed(strChannelName);
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal void RaiseBroadcastReceived(string sender, string targetName, int informationType, byte[] data)
		{
			if (BroadcastReceived != null)
			{
				BroadcastReceived(sender, targetName, informationType, data);
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal void RaiseBroadcastWhenReady(string sender, string targetName, int seqNum, byte[] sendBuffer)
		{
			if (BroadcastReceived != null)
			{
				BroadcastReceived(sender, targetName, seqNum, sendBuffer);
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal void RaiseAudioReceived(string strSenderName, string strTargetName, byte[] data)
		{
			if (audioReceived != null)
			{
				audioReceived(strSenderName, strTargetName, data);
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private ESBasic.Collections.SortedArray<string> GetOrLoadGroupMembers(string strGroupName)
		{
			try
			{
				if (!groupMembers.Contains(strGroupName))
				{
					string strReceiver = GroupNaming.GroupNameEncoder.Encode(strGroupName);
					byte[] data = connection.GetMessageSender().Query(strReceiver, groupInfoTypes.GetGroupMembers, CompactSerialization.CompactObjectSerializer.Instance().Serialize(new SOLTADEX.Communication.Plus.Raid.DynamicGroup.GroupContract(strGroupName)));
					List<string> list = CompactSerialization.CompactObjectSerializer.Instance().Deserialize<List<string>>(data, 0);
					if (list == null)
					{
						return null;
					}
					groupMembers.Add(strGroupName, new ESBasic.Collections.SortedArray<string>(list));
					if (notifyMembers)
					{
						foreach (string item in list)
						{
							// The local user is skipped, so only other members are passed to the
							// notify call.
							if (item != currentUserID)
							{
								connection.P5h0IADmirO().T560tESyZn5(item);
							}
						}
					}
				}
				return groupMembers.Get(strGroupName);
			}
			catch
			{
				return null;
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public bool IsInitialized()
		{
			return initialized;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void Initialize(string participantName)
		{
			currentUserID = participantName;
			connection.ConnectionInterrupted += new ESBasic.CbGeneric(OnConnectionInterrupted);
			initialized = true;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void OnConnectionInterrupted()
		{
			// With every list dropped, the next GetGroupMembers for any group queries the server
			// again instead of returning members cached before the interruption.
			groupMembers.Clear();
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void JoinGroup(string strGroupName)
		{
			string strReceiver = GroupNaming.GroupNameEncoder.Encode(strGroupName);
			connection.GetMessageSender().Send(strReceiver, groupInfoTypes.Join, CompactSerialization.CompactObjectSerializer.Instance().Serialize(new SOLTADEX.Communication.Plus.Raid.DynamicGroup.GroupContract(strGroupName)));
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public bool RecruitMember(string strGroupName, string strMemberName)
		{
			string strReceiver = GroupNaming.GroupNameEncoder.Encode(strGroupName);
			connection.GetMessageSender().Send(strReceiver, groupInfoTypes.Recruit, CompactSerialization.CompactObjectSerializer.Instance().Serialize(new SOLTADEX.Communication.Plus.Raid.DynamicGroup.RecruitOrFireContract(strGroupName, strMemberName)), true, SOLTADEX.Communication.Basic.ActionTypeOnChannelIsBusy.Continue);
			ESBasic.Collections.SortedArray<string> sortedArray = groupMembers.Get(strGroupName);
			if (sortedArray != null)
			{
				sortedArray.Add(strMemberName);
			}
			if (notifyMembers)
			{
				connection.P5h0IADmirO().T560tESyZn5(strMemberName);
			}
			return true;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void FireMember(string strGroupName, string strMemberName)
		{
			string strReceiver = GroupNaming.GroupNameEncoder.Encode(strGroupName);
			connection.GetMessageSender().Send(strReceiver, groupInfoTypes.Fire, CompactSerialization.CompactObjectSerializer.Instance().Serialize(new SOLTADEX.Communication.Plus.Raid.DynamicGroup.RecruitOrFireContract(strGroupName, strMemberName)));
			ESBasic.Collections.SortedArray<string> sortedArray = groupMembers.Get(strGroupName);
			if (sortedArray != null)
			{
				sortedArray.Remove(strMemberName);
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void QuitGroup(string strGroupName)
		{
			string strReceiver = GroupNaming.GroupNameEncoder.Encode(strGroupName);
			connection.GetMessageSender().Send(strReceiver, groupInfoTypes.QuitGroup, CompactSerialization.CompactObjectSerializer.Instance().Serialize(new SOLTADEX.Communication.Plus.Raid.DynamicGroup.GroupContract(strGroupName)));
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void DestroyGroup(string strGroupName)
		{
			string strReceiver = GroupNaming.GroupNameEncoder.Encode(strGroupName);
			connection.GetMessageSender().Send(strReceiver, groupInfoTypes.DestroyGroup, CompactSerialization.CompactObjectSerializer.Instance().Serialize(new SOLTADEX.Communication.Plus.Raid.DynamicGroup.GroupContract(strGroupName)));
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public List<string> GetGroupMembers(string strGroupName)
		{
			ESBasic.Collections.SortedArray<string> sortedArray = GetOrLoadGroupMembers(strGroupName);
			if (sortedArray == null)
			{
				return null;
			}
			return sortedArray.GetAll();
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public List<string> FetchGroupMembers(string strGroupName)
		{
			string strReceiver = GroupNaming.GroupNameEncoder.Encode(strGroupName);
			byte[] data = connection.GetMessageSender().Query(strReceiver, groupInfoTypes.GetGroupMembers, CompactSerialization.CompactObjectSerializer.Instance().Serialize(new SOLTADEX.Communication.Plus.Raid.DynamicGroup.GroupContract(strGroupName)));
			List<string> list = CompactSerialization.CompactObjectSerializer.Instance().Deserialize<List<string>>(data, 0);
			return list;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void Broadcast(string strGroupName, int informationType, byte[] data, SOLTADEX.Communication.Basic.ActionTypeOnChannelIsBusy actionTypeOnChannelIsBusy)
		{
			string strReceiver = GroupNaming.GroupNameEncoder.Encode(strGroupName);
			SOLTADEX.Communication.Plus.Raid.DynamicGroup.BroadcastContract contract = new SOLTADEX.Communication.Plus.Raid.DynamicGroup.BroadcastContract(currentUserID, strGroupName, informationType, data, actionTypeOnChannelIsBusy, false);
			connection.GetMessageSender().Send(strReceiver, groupInfoTypes.BroadcastByServer, CompactSerialization.CompactObjectSerializer.Instance().Serialize(contract));
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void BroadcastBlob(string strGroupName, int informationType, byte[] blob, int splitDataSize, int waitMsWhenSendEachFragment)
		{
			if (blob == null || blob.Length == 0)
			{
				return;
			}
			if (splitDataSize == 0)
			{
				// A zero size is rejected before the division below, where it would otherwise
				// throw DivideByZeroException.
				throw new ArgumentException(App.Localization.ResourceStringLoader.LoadResourceString(36202));
			}
			if (blob.Length <= splitDataSize)
			{
				Broadcast(strGroupName, informationType, blob, SOLTADEX.Communication.Basic.ActionTypeOnChannelIsBusy.Continue);
				return;
			}

			string strReceiver = GroupNaming.GroupNameEncoder.Encode(strGroupName);
			int blobID = System.Threading.Interlocked.Increment(ref blobIdCounter);
			// Ceiling division: a 2500-byte blob with splitDataSize 1000 gives 2500 / 1000 = 2
			// with remainder 500 > 0, so 3 fragments.
			int fragmentCount = blob.Length / splitDataSize;
			if (blob.Length % splitDataSize > 0)
			{
				fragmentCount++;
			}

			for (int index = 0; index < fragmentCount; index++)
			{
				byte[] fragment;
				// Every fragment except the last is full size, and the last takes what remains:
				// 2500 - 2 * 1000 = 500 bytes in the example above.
				if (index < fragmentCount - 1)
				{
					fragment = new byte[splitDataSize];
				}
				else
				{
					fragment = new byte[blob.Length - index * splitDataSize];
				}
				// The source offset is index * splitDataSize, so fragments are cut in order with
				// no gaps or overlap, and the receiver can rebuild the blob by index.
				Buffer.BlockCopy(blob, index * splitDataSize, fragment, 0, fragment.Length);
				SOLTADEX.Communication.Plus.Raid.DynamicGroup.BlobFragmentContract contract = new SOLTADEX.Communication.Plus.Raid.DynamicGroup.BlobFragmentContract(currentUserID, blobID, informationType, index, fragment, index == fragmentCount - 1, strGroupName);
				byte[] body = CompactSerialization.CompactObjectSerializer.Instance().Serialize(contract);
				connection.GetMessageSender().Send(strReceiver, groupInfoTypes.BroadcastBlobByServer, body, true, SOLTADEX.Communication.Basic.ActionTypeOnChannelIsBusy.Continue);
				// The pause comes only between fragments, never after the last, and blocks the
				// calling thread: 3 fragments with 50 ms give two sleeps, 100 ms in total.
				if (waitMsWhenSendEachFragment > 0 && index < fragmentCount - 1)
				{
					System.Threading.Thread.Sleep(waitMsWhenSendEachFragment);
				}
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void BroadcastAudio(string strGroupName, byte[] audioData)
		{
			string strReceiver = GroupNaming.GroupNameEncoder.Encode(strGroupName);
			SOLTADEX.Communication.Plus.Raid.DynamicGroup.BroadcastAudioContract contract = new SOLTADEX.Communication.Plus.Raid.DynamicGroup.BroadcastAudioContract(currentUserID, strGroupName, audioData);
			connection.GetMessageSender().Send(strReceiver, groupInfoTypes.BroadcastAudioByServer, CompactSerialization.CompactObjectSerializer.Instance().Serialize(contract), true, SOLTADEX.Communication.Basic.ActionTypeOnChannelIsBusy.Continue);
		}
	}
}
