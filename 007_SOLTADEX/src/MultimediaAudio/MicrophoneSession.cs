using System;
using System.Collections.Generic;
using ESBasic;
using ESBasic.Collections;
using SOLTADEX;
using SOLTADEX.Contracts;
using SOLTADEX.Passive;
using SOLTADEX.Passive.Audio;
using SOLTADEX.Passive.Video;
using App.Localization;
using CompactSerialization;
using MultimediaConference;
using DeviceMembers;

namespace MultimediaAudio
{
    /// <summary>
    /// Shares one microphone with a changing set of guests, routing captured audio frames to them
    /// and reporting output state to the conference.
    /// </summary>
    internal class MicrophoneSession : DeviceChannel, IDisposable
    {
        private ClientRuntime.ConnectorProvider connectorProvider;
        private string ownerID;
        private ConferenceClient conferenceClient;
        private SortedArray<string, DateTime> guestTable;
        private List<string> guestList;
        private string myMemberID;

        public event CbGeneric<MultimediaDeviceType, int, string> DeviceErrorOccurred;

        public MultimediaDeviceType MultimediaDeviceType
        {
            get { return MultimediaDeviceType.Microphone; }
        }

        public bool IsOutputLocked()
        {
            return false;
        }

        public bool IsDeviceAvailable()
        {
            return connectorProvider.GetMicrophone().IsWorking();
        }

        public bool OutputAudio
        {
            get { return connectorProvider.GetMicrophone().OutputAudio; }
            set
            {
                if (value == connectorProvider.GetMicrophone().OutputAudio)
                {
                    return;
                }

                connectorProvider.GetMicrophone().OutputAudio = value;
                // The notify is sent only after a real change, so repeated sets with the same
                // value produce no traffic.
                conferenceClient.SendNotify(myMemberID, MultimediaDeviceType, 0, BitConverter.GetBytes(connectorProvider.GetMicrophone().OutputAudio), guestTable.ContainsKey(ownerID));
            }
        }

        public void SyncDeviceRegistration()
        {
            // The member ID is derived from the owner and device type, so re-registering always
            // replaces the earlier broadcaster entry for this device.
            myMemberID = MemberIdProducer.GetMemberId(ownerID, MultimediaDeviceType);
            conferenceClient.GetBroadcaster().UnregisterDevice(myMemberID);
            conferenceClient.GetBroadcaster().RegisterDevice(myMemberID);
        }

        private void OnData(byte[] data)
        {
            if (data == null)
            {
                return;
            }

            // The list is read once into a local: AddGuest and RemoveGuest replace the field with
            // a fresh key list, so this call routes against one consistent snapshot.
            List<string> list = guestList;
            if (list.Count == 0)
            {
                return;
            }

            bool containsOwner = list.Contains(ownerID);
            // With a single guest the frame goes straight to it, with no broadcast.
            if (list.Count == 1)
            {
                conferenceClient.SendAudioFrame(list[0], data);
                return;
            }

            // Two guests including the owner are both sent directly instead of broadcasting.
            if (list.Count == 2 && containsOwner)
            {
                conferenceClient.SendAudioFrame(list[0], data);
                conferenceClient.SendAudioFrame(list[1], data);
                return;
            }

            // Otherwise the broadcaster fans out to the registered guests, and the owner, if
            // listening, also receives a direct copy.
            conferenceClient.BroadcastAudioFrame(myMemberID, data);
            if (containsOwner)
            {
                conferenceClient.SendAudioFrame(ownerID, data);
            }
        }

        public List<string> GetGuests()
        {
            return guestList;
        }

        public bool IsLocalMemberJoined()
        {
            return guestTable.ContainsKey(conferenceClient.GetLocalUserId());
        }

        public void AddGuest(string guestID)
        {
            try
            {
                // The join time is stored as the value, and the sorted keys become the guest list
                // that OnData reads.
                guestTable.AddSafely(guestID, DateTime.Now);
                guestList = guestTable.GetAllKeyList();
                conferenceClient.GetBroadcaster().AddGuest(myMemberID, guestID);
                connectorProvider.SetGuestCount(guestList.Count);
            }
            catch (Exception exp)
            {
                // Listeners hear of the failure with the device index before it is rethrown to the
                // caller.
                if (null != DeviceErrorOccurred)
                {
                    DeviceErrorOccurred(this.MultimediaDeviceType, connectorProvider.GetMicrophone().MicrophoneDeviceIndex, ResourceStringLoader.LoadResourceString(24814) + exp.Message);
                }

                throw;
            }
        }

        public bool IsGuestJoined(string guestID)
        {
            return guestTable.ContainsKey(guestID);
        }

        public void RemoveGuest(string guestID)
        {
            guestTable.RemoveByKey(guestID);
            guestList = guestTable.GetAllKeyList();
            connectorProvider.SetGuestCount(guestList.Count);
            conferenceClient.GetBroadcaster().RemoveGuest(myMemberID, guestID);
        }

        /// <summary>
        /// Command 0 is ignored and only command 2 is acted on, reading the first byte of data as
        /// the new output flag; other types do nothing.
        /// </summary>
        public void ApplyAudioCommand(string senderID, int commandType, byte[] data)
        {
            if (commandType == 0)
            {
                return;
            }

            if (commandType == 2)
            {
                OutputAudio = BitConverter.ToBoolean(data, 0);
            }
        }

        public byte[] HandleRequest(string senderID, int requestType, byte[] data)
        {
            // Only request type 1 is answered, with the serialized output state; every other type
            // gets null.
            if (requestType != 1)
            {
                return null;
            }

            MicResponseContract contract = new MicResponseContract(OutputAudio);
            return CompactObjectSerializer.Instance().Serialize<MicResponseContract>(contract);
        }

        public void Reset()
        {
        }

        public void ClearGuests()
        {
            guestTable.Clear();
            // The current list is emptied in place, so a caller holding the list from GetGuests
            // sees it cleared too.
            guestList.Clear();
            connectorProvider.SetGuestCount(0);
        }

        public ConnectResponseContract BuildConnectResponse(string requesterID)
        {
            return new ConnectResponseContract() { Result = ConnectResult.Succeed, Output = OutputAudio, MachineType = MachineType.DotNET };
        }

        #region IDisposable 成员

        public void Dispose()
        {
            // With no microphone there is nothing to detach or dispose.
            if (connectorProvider.GetMicrophone() == null)
            {
                return;
            }

            connectorProvider.GetMicrophone().DetachDataHandler(new CbGeneric<byte[]>(OnData));
            connectorProvider.GetMicrophone().Dispose();
        }

        #endregion
    }
}
