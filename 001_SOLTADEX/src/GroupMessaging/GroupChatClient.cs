/*
 * Client side of server-relayed group messaging. Each group operation serializes a contract and
 * sends or queries it through the channel client's messenger, addressed to the group ID with a
 * prefix added. Member lists are cached per group ID and loaded from the server the first time
 * they are read. The join, quit, recruit, fire and offline paths keep the cache current, and it is
 * cleared whenever the connection is interrupted. Relayed broadcasts arrive through
 * HandleInformation and surface as events. The ChannelClient must be assigned and Initialize
 * called before use: Initialize stores the user ID stamped on outgoing broadcasts and hooks the
 * interruption handler.
 */
namespace GroupMessaging
{
	using System;

	using System.Collections.Generic;

	using System.Runtime.CompilerServices;

	using System.Threading;

	using ESBasic;

	using ESBasic.Collections;

	using ESBasic.ObjectManagement.Managers;

	using SOLTADEX.Communication.Plus.Raid.DynamicGroup;

	using ClientFramework;

	using Infrastructure;

	using Networking3;

	using PrefixHelpers;

	using Resources;

	internal class GroupChatClient : BroadcasterBase, InformationHandling.IInformationHandler, Broadcasting2.Channel
	{
		/// <summary>
		/// Keyed by the unprefixed group ID. An entry exists only for groups that
		/// GetOrLoadGroupMembers has loaded, and the update paths skip groups that are not present,
		/// so a list is never built piecemeal from notifications.
		/// </summary>
		private SafeDictionary<string, SortedArray<string>> groupMembers = new SafeDictionary<string, SortedArray<string>>();

		private GroupInfoTypes groupInfoTypes;

		private ChannelClient channelClient;

		/// <summary>
		/// When true, every path that learns of a member (loading, joining, recruiting) also
		/// attempts a P2P connection to that member.
		/// </summary>
		private bool connectToGroupmates = false;

		private bool initialized = false;

		private string currentUserID;

		/// <summary>
		/// Incremented atomically once per fragmented blob, so the first blob gets ID 1 and
		/// concurrent senders get distinct IDs; Interlocked.Increment wraps on overflow.
		/// </summary>
		private int blobIDCounter;

		public event CbGeneric<string, string> SomeoneJoinGroup;

		public event CbGeneric<string, string> SomeoneQuitGroup;

		public event CbGeneric<string> GroupmateOffline;

		public event CbGeneric<string, string, int, byte[]> BroadcastReceived;

		public event CbGeneric<string, string, byte[]> AudioBroadcastReceived;

		public bool GroupNotifyEnabled { get; set; }

		public bool UseGroupNotifyThread { get; set; }

		public GroupInfoTypes GroupInfoTypes
		{
			get { return groupInfoTypes; }
			set { groupInfoTypes = value; }
		}

		public ChannelClient ChannelClient
		{
			set { channelClient = value; }
		}

		public bool ConnectToGroupmates
		{
			get { return connectToGroupmates; }
			set { connectToGroupmates = value; }
		}

		public bool Initialized
		{
			get { return initialized; }
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void OnSomeoneJoinGroup(string groupID, string memberID)
		{
			// Only a cached group's list is updated, and the P2P attempt happens only then; the
			// event fires either way.
			SortedArray<string> sortedArray = groupMembers.Get(groupID);
			if (sortedArray != null)
			{
				sortedArray.Add(memberID);
				if (connectToGroupmates)
					channelClient.GetP2PController().TryP2PConnect(memberID);
			}
			if (SomeoneJoinGroup != null)
				SomeoneJoinGroup(groupID, memberID);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void OnSomeoneQuitGroup(string groupID, string memberID)
		{
			SortedArray<string> sortedArray = groupMembers.Get(groupID);
			if (sortedArray != null)
				sortedArray.Remove(memberID);
			if (SomeoneQuitGroup != null)
				SomeoneQuitGroup(groupID, memberID);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void OnGroupmateOffline(string userID)
		{
			// The offline notification carries no group ID, so the user is dropped from every
			// cached group.
			foreach (SortedArray<string> current in groupMembers.GetAll())
				current.Remove(userID);
			if (GroupmateOffline != null)
				GroupmateOffline(userID);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void OnBroadcastReceived(string broadcasterID, string groupID, int informationType, byte[] content)
		{
			if (BroadcastReceived != null)
				BroadcastReceived(broadcasterID, groupID, informationType, content);
		}

		/// <summary>
		/// Blob broadcasts raise the same BroadcastReceived event as ordinary ones, so subscribers
		/// cannot tell them apart.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void OnBlobBroadcastReceived(string broadcasterID, string groupID, int informationType, byte[] content)
		{
			if (BroadcastReceived != null)
				BroadcastReceived(broadcasterID, groupID, informationType, content);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void OnAudioBroadcastReceived(string broadcasterID, string groupID, byte[] audioData)
		{
			if (AudioBroadcastReceived != null)
				AudioBroadcastReceived(broadcasterID, groupID, audioData);
		}

		/// <summary>
		/// Takes the broadcasts the server relays from a group (the sender is the group's prefixed
		/// name).
		/// </summary>
		public void HandleInformation(string groupName, int informationType, byte[] info)
		{
			// Only these two information types are handled; any other type is ignored without
			// error.
			if (informationType == groupInfoTypes.BroadcastByServer)
			{
				BroadcastContract broadcastContract = ObjectSerializer.DefaultSerializer().Deserialize<BroadcastContract>(info, 0);
				OnBroadcastReceived(broadcastContract.BroadcasterID, broadcastContract.GroupID, broadcastContract.InformationType, broadcastContract.Content);
			}
			else if (informationType == groupInfoTypes.BroadcastAudioByServer)
			{
				BroadcastAudioContract broadcastAudioContract = ObjectSerializer.DefaultSerializer().Deserialize<BroadcastAudioContract>(info, 0);
				OnAudioBroadcastReceived(broadcastAudioContract.BroadcasterID, broadcastAudioContract.GroupID, broadcastAudioContract.Data);
			}
		}

		public byte[] HandleQuery(string groupName, int informationType, byte[] info)
		{
			// No query is answered here; every query gets null.
			return null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private SortedArray<string> GetOrLoadGroupMembers(string groupID)
		{
			try
			{
				// On a cache miss the server is queried synchronously. A null list is not cached,
				// so the next call asks again. Any exception, including a failed query, is
				// swallowed and yields null.
				if (!groupMembers.Contains(groupID))
				{
					string groupName = PrefixHelper.AddPrefix(groupID);
					byte[] responseBuffer = channelClient.GetMessenger().Query(groupName, groupInfoTypes.GetGroupMembers, ObjectSerializer.DefaultSerializer().Serialize<GroupContract>(new GroupContract(groupID)));
					List<string> list = ObjectSerializer.DefaultSerializer().Deserialize<List<string>>(responseBuffer, 0);
					if (list == null)
						return null;
					groupMembers.Add(groupID, new SortedArray<string>(list));
					// Connects to each loaded member except the current user, which relies on
					// Initialize having set currentUserID first.
					if (connectToGroupmates)
						foreach (string current in list)
							if (current != currentUserID)
								channelClient.GetP2PController().TryP2PConnect(current);
				}
				return groupMembers.Get(groupID);
			}
			catch
			{
				return null;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Initialize(string userID)
		{
			currentUserID = userID;
			// The ChannelClient property must be set before this call, or the subscription
			// dereferences a null field; each call adds another subscription.
			channelClient.ConnectionInterrupted += channelClient_ConnectionInterrupted;
			initialized = true;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void channelClient_ConnectionInterrupted()
		{
			// After a drop, cached membership may be stale, so it is discarded and reloaded from
			// the server on the next read.
			groupMembers.Clear();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void JoinGroup(string groupID)
		{
			string groupName = PrefixHelper.AddPrefix(groupID);
			// Send does not wait for a reply, and the cache is not touched here.
			channelClient.GetMessenger().Send(groupName, groupInfoTypes.Join, ObjectSerializer.DefaultSerializer().Serialize<GroupContract>(new GroupContract(groupID)));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override bool Recruit(string groupID, string memberID)
		{
			string groupName = PrefixHelper.AddPrefix(groupID);
			byte[] responseBuffer = channelClient.GetMessenger().Query(groupName, groupInfoTypes.Recruit, ObjectSerializer.DefaultSerializer().Serialize<RecruitOrFireContract>(new RecruitOrFireContract(groupID, memberID)));
			// The reply's first byte is read as a boolean. Only on success is the member added to
			// a cached list and, if enabled, connected.
			bool result = BitConverter.ToBoolean(responseBuffer, 0);
			if (result)
			{
				SortedArray<string> sortedArray = groupMembers.Get(groupID);
				if (sortedArray != null)
					sortedArray.Add(memberID);
				if (connectToGroupmates)
					channelClient.GetP2PController().TryP2PConnect(memberID);
			}
			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void Fire(string groupID, string memberID)
		{
			string groupName = PrefixHelper.AddPrefix(groupID);
			channelClient.GetMessenger().Send(groupName, groupInfoTypes.Fire, ObjectSerializer.DefaultSerializer().Serialize<RecruitOrFireContract>(new RecruitOrFireContract(groupID, memberID)));
			// The member is removed locally right after sending, without waiting for the server to
			// confirm.
			SortedArray<string> sortedArray = groupMembers.Get(groupID);
			if (sortedArray != null)
				sortedArray.Remove(memberID);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void QuitGroup(string groupID)
		{
			string groupName = PrefixHelper.AddPrefix(groupID);
			// The cached entry for this group is left in place.
			channelClient.GetMessenger().Send(groupName, groupInfoTypes.QuitGroup, ObjectSerializer.DefaultSerializer().Serialize<GroupContract>(new GroupContract(groupID)));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void DestroyGroup(string groupID)
		{
			string groupName = PrefixHelper.AddPrefix(groupID);
			channelClient.GetMessenger().Send(groupName, groupInfoTypes.DestroyGroup, ObjectSerializer.DefaultSerializer().Serialize<GroupContract>(new GroupContract(groupID)));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public List<string> GetGroupMembers(string groupID)
		{
			SortedArray<string> sortedArray = GetOrLoadGroupMembers(groupID);
			if (sortedArray == null)
				return null;
			return sortedArray.GetAll();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public List<string> GetGroupMembersFromServer(string groupID)
		{
			string groupName = PrefixHelper.AddPrefix(groupID);
			// Always asks the server, bypassing and not updating the cache. Unlike
			// GetGroupMembers, exceptions reach the caller.
			byte[] responseBuffer = channelClient.GetMessenger().Query(groupName, groupInfoTypes.GetGroupMembers, ObjectSerializer.DefaultSerializer().Serialize<GroupContract>(new GroupContract(groupID)));
			List<string> result = ObjectSerializer.DefaultSerializer().Deserialize<List<string>>(responseBuffer, 0);
			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Broadcast(string groupID, int informationType, byte[] content, SOLTADEX.Communication.Basic.ActionTypeOnChannelIsBusy actionType)
		{
			string groupName = PrefixHelper.AddPrefix(groupID);
			// The broadcaster ID is the one stored by Initialize.
			BroadcastContract broadcastContract = new BroadcastContract(currentUserID, groupID, informationType, content, actionType, false);
			channelClient.GetMessenger().Send(groupName, groupInfoTypes.BroadcastByServer, ObjectSerializer.DefaultSerializer().Serialize<BroadcastContract>(broadcastContract));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void BroadcastBlob(string groupID, int informationType, byte[] blob, int fragmentSize, int spanTimeInMSecs)
		{
			// A null or empty blob is dropped silently. A zero fragment size is rejected here,
			// before it could divide by zero below.
			if (blob == null || blob.Length == 0)
				return;
			if (fragmentSize == 0)
				throw new ArgumentException(ResourceDecoder.ReadEmbeddedString(14646));
			// A blob that fits in one fragment goes out as an ordinary broadcast, so receivers get
			// it under BroadcastByServer rather than the blob type.
			if (blob.Length <= fragmentSize)
			{
				Broadcast(groupID, informationType, blob, SOLTADEX.Communication.Basic.ActionTypeOnChannelIsBusy.Continue);
				return;
			}

			string groupName = PrefixHelper.AddPrefix(groupID);
			int blobID = Interlocked.Increment(ref blobIDCounter);
			// For a 2500-byte blob with fragmentSize 1000: 2500 / 1000 = 2 with remainder 500, so
			// fragmentCount becomes 3.
			int fragmentCount = blob.Length / fragmentSize;
			if (blob.Length % fragmentSize > 0)
				fragmentCount++;

			for (int i = 0; i < fragmentCount; i++)
			{
				byte[] fragment = null;
				// Every fragment but the last is fragmentSize long, and the last takes the
				// remainder: in the example, 2500 - 2 * 1000 = 500 bytes.
				if (i < fragmentCount - 1)
					fragment = new byte[fragmentSize];
				else
					fragment = new byte[blob.Length - i * fragmentSize];
				Buffer.BlockCopy(blob, i * fragmentSize, fragment, 0, fragment.Length);
				// Each fragment carries the shared blob ID, its index and a last-fragment flag so
				// the group can reassemble the blob.
				BlobFragmentContract blobFragmentContract = new BlobFragmentContract(currentUserID, blobID, informationType, i, fragment, i == fragmentCount - 1, groupID);
				byte[] data = ObjectSerializer.DefaultSerializer().Serialize<BlobFragmentContract>(blobFragmentContract);
				channelClient.GetMessenger().Send(groupName, groupInfoTypes.BroadcastBlobByServer, data, true, SOLTADEX.Communication.Basic.ActionTypeOnChannelIsBusy.Continue);
				// The pause blocks the calling thread between fragments but not after the last
				// one.
				if (spanTimeInMSecs > 0 && i < fragmentCount - 1)
					Thread.Sleep(spanTimeInMSecs);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void BroadcastAudio(string groupID, byte[] audioData)
		{
			string groupName = PrefixHelper.AddPrefix(groupID);
			BroadcastAudioContract broadcastAudioContract = new BroadcastAudioContract(currentUserID, groupID, audioData);
			// Audio goes straight to the server-relay type with no fragmentation, using the same
			// send options as blob fragments.
			channelClient.GetMessenger().Send(groupName, groupInfoTypes.BroadcastAudioByServer, ObjectSerializer.DefaultSerializer().Serialize<BroadcastAudioContract>(broadcastAudioContract), true, SOLTADEX.Communication.Basic.ActionTypeOnChannelIsBusy.Continue);
		}
	}
}
