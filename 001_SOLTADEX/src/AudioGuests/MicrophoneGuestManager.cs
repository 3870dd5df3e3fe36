using ESBasic.Collections;
using AudioEngineHost;
using GuestBase;
using SOLTADEX;
using SOLTADEX.Engine;
using Signaling;
using SOLTADEX.Passive;
using SOLTADEX.Passive.Audio;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using DeviceKeys;
using ESBasic;
using ESBasic.Helpers;
using Infrastructure;

namespace AudioGuests
{
    /// <summary>
    /// client端麦克风管理器。
    /// </summary>
    internal class MicrophoneGuestManager : IRemoteChannel, IDisposable
    {
        private AudioEngine engineHost;
        private string currentUserID;
        private MultimediaClient multimediaClient;
        private SortedArray<string, DateTime> guestTable;
        private List<string> guestList;
        public event CbGeneric<MultimediaDeviceType, int, string> DeviceErrorOccurred;

        private string deviceUri;                         //在server端的URI

        public MicrophoneGuestManager(string currentUserID, MultimediaClient multimediaClient, AudioEngine engineHost)
        {
            this.currentUserID = currentUserID;
            this.multimediaClient = multimediaClient;
            this.engineHost = engineHost;
            this.guestTable = new SortedArray<string, DateTime>();
            this.guestList = new List<string>();
            this.engineHost.GetPipeline().AudioCaptured += this.OnAudioCaptured;
        }

        public MultimediaDeviceType MultimediaDeviceType
        {
            get { return  MultimediaDeviceType.Microphone;}
        }

        public bool IsAvailable()
        {
            return false;
        }

        //是否启用麦克风
        public bool IsConnected()
        {
            return this.engineHost.GetPipeline().IsConnected();
        }


        public bool IsOutputAudioOn()
        {
            return this.engineHost.GetPipeline().OutputAudio;
        }

        public void SetOutputAudioOn(bool outputAudio)
        {
            // Returning early on an unchanged value keeps repeated calls from sending the same
            // notify to the server again.
            if (outputAudio == this.engineHost.GetPipeline().OutputAudio)
            {
                return;
            }

            this.engineHost.GetPipeline().OutputAudio = outputAudio;

            // The flag is sent as the raw bytes of a bool, so the receiver must read it back with
            // BitConverter.ToBoolean.
            this.multimediaClient.SendNotify(deviceUri,this.MultimediaDeviceType,0,BitConverter.GetBytes(this.engineHost.GetPipeline().OutputAudio),
                this.guestTable.ContainsKey(this.currentUserID));
        }
        #region IDevice 成员


        public void RegisterSession()
        {
            
            this.deviceUri = DeviceKeyHelper.BuildDeviceKey(this.currentUserID, MultimediaDeviceType);
            this.multimediaClient.GetBroadcaster().DestroyGroup(this.deviceUri);
            this.multimediaClient.GetBroadcaster().JoinGroup(this.deviceUri);
        }

        private void OnAudioCaptured(byte[] audioData)
        {
            if (audioData == null) { return;}
            // Takes one reference to the list, so a RequestConnect or Disconnect that swaps
            // guestList mid-frame cannot change the count seen below.
            List<string> receiveNodeList = this.guestList;
            if (receiveNodeList.Count == 0) { return; }

            bool hasMyself = receiveNodeList.Contains(this.currentUserID); 
            // With one receiver the frame goes point to point, even when that receiver is the
            // local user.
            if (receiveNodeList.Count == 1)
            {
                this.multimediaClient.SendAudioFrame(receiveNodeList[0],audioData);
                return;
            }

            // Two receivers with the local user among them are sent directly, which skips the
            // group send.
            if (receiveNodeList.Count == 2 && hasMyself)
            {
                this.multimediaClient.SendAudioFrame(receiveNodeList[0], audioData);
                this.multimediaClient.SendAudioFrame(receiveNodeList[1], audioData);
                return;
            }

            // In the group case the local user is sent its own copy separately, so it still gets
            // the frame when listed as a guest.
            this.multimediaClient.BroadcastAudioFrame(deviceUri,audioData);

            if (hasMyself)
            {
                this.multimediaClient.SendAudioFrame(this.currentUserID, audioData);
            }
        }

        
        
        public List<string> GetGuests()
        {
            return this.guestList;
        }

        public bool IsLocalGuestJoined()
        {
            return this.guestTable.ContainsKey(this.multimediaClient.GetCurrentUserID());
        }

        public void RequestConnect(string guestID)
        {
              try
                {
                  // AddSafely is used so that a guest who connects twice gets no duplicate key;
                  // the list is rebuilt from the table afterwards.
                  this.guestTable.AddSafely(guestID, DateTime.Now);
                  // A new list replaces the old one on each change, so a reference already held by
                  // OnAudioCaptured never changes under it.
                  this.guestList = this.guestTable.GetAllKeyList();  //保证数组不会改变
                  this.multimediaClient.GetBroadcaster().Recruit(this.deviceUri, guestID);
                  // The engine is told the new receiver count after the group membership is
                  // updated.
                  this.engineHost.SetUsers(this.guestList.Count);
                }
              catch (Exception e)
              {
                    if (this.DeviceErrorOccurred != null)
                    {
                        this.DeviceErrorOccurred(this.MultimediaDeviceType, this.engineHost.GetPipeline().MicrophoneDeviceIndex, e.Message);
                    }

                  // The error event is raised first, then the exception is rethrown unchanged so
                  // the caller still sees the failure.
                  throw;
              }
        }

        public bool IsGuestAllowed(string guestID)
        {
            return this.guestTable.ContainsKey(guestID);
        }


        public void Disconnect(string guestID)
        {
            this.guestTable.RemoveByKey(guestID);
            this.guestList = this.guestTable.GetAllKeyList();
            this.engineHost.SetUsers(this.guestList.Count);
            this.multimediaClient.GetBroadcaster().Fire(this.deviceUri, guestID);
        }

        public void SendData(string guestID, int informationType, byte[] info)
        {
            // Type 0 is the same type SetOutputAudioOn uses for its notify, and it is ignored
            // here.
            if (informationType == 0)
            {
                return;
            }

            if (informationType == 2)
            {
                // Type 2 carries the bool written by BitConverter; only the first byte of info is
                // read.
                bool outputAudio = BitConverter.ToBoolean(info, 0);
                this.SetOutputAudioOn(outputAudio);
            }
        }

        public byte[] ReceiveData(string guestID, int informationType, byte[] info)
        {
            // Type 1 is a query that returns the current output state as a serialized
            // MicResponseContract; other types return null.
            if (informationType == 1)
            {
                MicResponseContract contract = new MicResponseContract { OutputAudio = this.IsOutputAudioOn() };
                
                return ObjectSerializer.DefaultSerializer().Serialize<MicResponseContract>(contract);
            }

            return null;
        }

        public void Close()
        {
            this.guestTable.Clear();
            // This clears the list object itself, so any caller still holding the result of
            // GetGuests sees it emptied.
            this.guestList.Clear();
            this.engineHost.SetUsers(0);
        }
       
        public void Dispose()
        {
            this.engineHost.GetPipeline().AudioCaptured -= this.OnAudioCaptured;
        }
        #endregion
    }
}
