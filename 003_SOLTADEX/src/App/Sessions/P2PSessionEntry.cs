/*
 * A mutable record for one peer session: the destination user, device state, endpoint, lock,
 * active and acknowledged flags, a retry count, and start and expiry times. Most fields have
 * getter/setter pairs, but startTime and retryCount have only getters. Both constructors stamp the
 * two times with the current moment. The full constructor then overwrites the expiry and flags
 * with its arguments. ToString pairs the destination ID with the start time.
 */
using System;
using SOLTADEX.Communication.Basic;
using iYZr1x3UgZTtVwpBt0f;

namespace App.Sessions
{
	internal class P2PSessionEntry
	{
		private bool locked;

		private string destUserID;

		private DeviceStatus connectionState;

		private AgileIPE endpoint;

		/// <summary>
		/// Neither constructor sets this flag, so it starts false until SetAcknowledged is called.
		/// </summary>
		private bool acknowledged;

		private uint retryCount;

		/// <summary>
		/// Set only at construction and has no setter, so it records when the entry was created.
		/// </summary>
		private DateTime startTime;

		private DateTime expireTime;

		private bool isActive;

		public P2PSessionEntry()
		{
			this.locked = false;
			// Each time comes from its own DateTime.Now call, so a new entry's expiry equals or
			// trails its start by a tick until SetExpireTime moves it.
			this.startTime = DateTime.Now;
			this.expireTime = DateTime.Now;
			this.isActive = false;
		}

		/// <summary>
		/// Repeats the defaults first, so later assignments win. expireTime, locked and isActive
		/// take the argument values, startTime keeps DateTime.Now, and acknowledged stays false.
		/// </summary>
		public P2PSessionEntry(string destUserID, DeviceStatus connectionState, AgileIPE endpoint, DateTime expireTime, bool locked, bool isActive)
		{
			this.locked = false;
			this.startTime = DateTime.Now;
			this.expireTime = DateTime.Now;
			this.isActive = false;
			this.destUserID = destUserID;
			this.connectionState = connectionState;
			this.endpoint = endpoint;
			this.expireTime = expireTime;
			this.locked = locked;
			this.isActive = isActive;
		}

		public bool GetLocked()
		{
			return this.locked;
		}

		public void SetLocked(bool value)
		{
			this.locked = value;
		}

		public string DestUserID
		{
			get
			{
				return this.destUserID;
			}
			set
			{
				this.destUserID = value;
			}
		}

		public DeviceStatus GetConnectionState()
		{
			return this.connectionState;
		}

		public void SetConnectionState(DeviceStatus value)
		{
			this.connectionState = value;
		}

		public AgileIPE GetEndpoint()
		{
			return this.endpoint;
		}

		public void SetEndpoint(AgileIPE value)
		{
			this.endpoint = value;
		}

		public bool Acknowledged()
		{
			return this.acknowledged;
		}

		public void SetAcknowledged(bool value)
		{
			this.acknowledged = value;
		}

		public uint GetRetryCount()
		{
			return this.retryCount;
		}

		public DateTime GetStartTime()
		{
			return this.startTime;
		}

		public DateTime GetExpireTime()
		{
			return this.expireTime;
		}

		public void SetExpireTime(DateTime value)
		{
			this.expireTime = value;
		}

		public bool GetIsActive()
		{
			return this.isActive;
		}

		public void SetIsActive(bool value)
		{
			this.isActive = value;
		}

		public void Reset()
		{
		}

		public override string ToString()
		{
			// A null DestUserID concatenates as nothing, so the text then begins with the space.
			// startTime is formatted in the current culture.
			return this.DestUserID + " " + this.startTime.ToString();
		}
	}
}
