using System;
using System.Collections.Generic;
using System.Drawing;

using ESBasic.ObjectManagement.Managers;
using ESBasic.Collections;

using SOLTADEX;
using SOLTADEX.Passive;
using SOLTADEX.Passive.Audio;
using SOLTADEX.Contracts;
using SOLTADEX.Communication.Basic.Server.UserManagement;
using SOLTADEX.Server.ExDeviceInput;

using App.MediaSessions.Model;
using App.Localization;
using CompactSerialization;

namespace App.MediaSessions{
    /// <summary>
    /// Keeps one DeviceSession per device owner, keyed by the owner's user ID, and counts who
    /// watches that owner's camera and microphone so capture starts on the first watcher and stops
    /// after the last.
    /// </summary>
    class MediaSessionManager : IDeviceInputService, IUserSessionListener{

        private ICaptureDeviceGateway captureDeviceGateway;
        private SOLTADEXInfoTypes soltadexInfoTypes;
        private ObjectManager<string, DeviceSession> deviceSessionManager;
        private UserManager userManager;
        private IContactNotifier contactNotifier;
        private IFrameSink frameSink;

        #region kernel

        /// <summary>
        /// A user counts as online if the capture gateway accepts the invite, or if a device
        /// session is already registered for them.
        /// </summary>
        public bool IsUserOnline(string uid){
            if (this.captureDeviceGateway.Invite(uid))
                return true;

            return this.deviceSessionManager.Contains(uid);
        }

        public byte[] ConnectUser(string fromUID, string conversationUid, int informationType, byte[] contract){
            if (conversationUid == null)
                return null;

            // Locking on the string instance only serialises callers that pass the same instance.
            // Two equal strings built separately take different locks.
            lock (conversationUid)
            {
                if (informationType != this.soltadexInfoTypes.Connect)
                    return null;

                DeviceSession session = this.deviceSessionManager.Get(conversationUid);
                if (session == null)
                    return null;

                DeviceTypeContract deviceContract = CompactObjectSerializer.Instance().Deserialize<DeviceTypeContract>(contract, 0);

                ConnectResponseContract rspContract = new ConnectResponseContract();
                rspContract.Result = ConnectResult.Succeed;
                // Only Camera and Microphone change the watcher lists. Any other device type still
                // gets a Succeed response.
                if (deviceContract.MultimediaDeviceType == MultimediaDeviceType.Camera)
                {
                    rspContract.VideoSize = session.Parameters.CameraVideoSize;
                    // Start is requested only when the count moves from 0 to 1. If the same user
                    // adds themselves twice, the count and the start request depend on whether
                    // SortedArray allows duplicates.
                    session.CameraUsers.Add(fromUID);
                    // Example: watchers A and B join, and only A's join triggers
                    // RequestStartCamera.
                    if (session.CameraUsers.Count == 1)
                    {
                        this.captureDeviceGateway.RequestStartCamera(conversationUid);
                    }
                }
                else if (deviceContract.MultimediaDeviceType == MultimediaDeviceType.Microphone)
                {
                    session.MicrophoneUsers.Add(fromUID);
                    if (session.MicrophoneUsers.Count == 1)
                    {
                        this.captureDeviceGateway.RequestStartMic(conversationUid);
                    }
                }

                return CompactObjectSerializer.Instance().Serialize<ConnectResponseContract>(rspContract);
            }
        }

        /// <summary>
        /// Only Disconnect messages are acted on. Other information types, and sessions that are
        /// not registered, are silently ignored.
        /// </summary>
        public void HandleDeviceAction(string fromUID, string conversationUid, int informationType, byte[] contract){
            if (conversationUid == null)
                return;

            lock (conversationUid)
            {
                if (informationType != this.soltadexInfoTypes.Disconnect)
                    return;

                if (this.deviceSessionManager.Get(conversationUid) == null)
                    return;

                DeviceTypeContract deviceContract = CompactObjectSerializer.Instance().Deserialize<DeviceTypeContract>(contract, 0);
                this.Disconnect(fromUID, conversationUid, deviceContract.MultimediaDeviceType);
            }
        }

        #endregion

        #region 帧转发

        void SendAudioFrames(string uid, List<byte[]> frameList){
            DeviceSession session = this.deviceSessionManager.Get(uid);
            if (session == null) //当前用户已经不存在
                return;

            AudioFrameBufferContract aContract = new AudioFrameBufferContract() { FrameList = frameList };
            byte[] buffer = CompactObjectSerializer.Instance().Serialize<AudioFrameBufferContract>(aContract);
            // Audio frames go to camera watchers, not to microphone watchers.
            foreach (string str in session.CameraUsers.GetAllReadonly()){
                this.frameSink.SendAudioBuffer(uid, str, buffer);
            }
        }

        void SendVideoFrame(string uid, int frameIndex, Size videoSize, byte[] frameData){
            DeviceSession session = this.deviceSessionManager.Get(uid);
            if (session == null) //当前用户已经不存在
                return;

            VideoFrameContract client2ClientVideoFrameContract = new VideoFrameContract();
            client2ClientVideoFrameContract.MultimediaDeviceType = MultimediaDeviceType.Camera;
            // The frame index is truncated to 16 bits. For example, 40000 becomes -25536.
            client2ClientVideoFrameContract.FrameIndex = (short)frameIndex;
            client2ClientVideoFrameContract.VideoQuality = 15;
            client2ClientVideoFrameContract.FrameData = frameData;

            byte[] buffer = CompactObjectSerializer.Instance().Serialize<VideoFrameContract>(client2ClientVideoFrameContract);

            foreach (string str in session.CameraUsers.GetAllReadonly()){
                // Frame 0 is flagged to the sink as the key frame.
                this.frameSink.SendMediaBuffer(MultimediaDeviceType.Camera, uid, str, new bool?(frameIndex == 0), buffer);
            }
        }

        #endregion

        #region online user management

        void OnUserDisconnected(UserData userData, DisconnectReason reason){
            // A null target and a null device type make Disconnect remove the leaving user from
            // every camera and microphone list they appear in.
            this.Disconnect(userData.UserID, null, null);
        }

        void RemoveDeviceSession(string uid){
            DeviceSession session = this.deviceSessionManager.Get(uid);
            if (session == null)
                return;

            // Camera and microphone watchers are merged so that each contact is notified once per
            // list entry before the session is removed.
            SortedArray<string> watchers = new SortedArray<string>(session.CameraUsers.GetAll());
            watchers.Add(session.MicrophoneUsers.GetAll());
            foreach (string str in watchers.GetAll()){
                this.contactNotifier.NotifyContactOffline(str, uid);
            }

            this.deviceSessionManager.Remove(uid);
        }

        void AddDeviceSession(string uid, DeviceParas deviceParas){
            DeviceSession session = new DeviceSession();
            session.Parameters = deviceParas;
            this.deviceSessionManager.Add(uid, session);
        }

        void Disconnect(string fromUID, string uid, MultimediaDeviceType? deviceType){
            if (uid != null)
            {
                this.HandleDisconnect(fromUID, uid, deviceType);
                return;
            }

            // The key list is fetched before the loop runs, and HandleDisconnect never removes
            // sessions, so the loop does not change the collection it walks.
            foreach (string key in this.deviceSessionManager.GetKeyList()){
                this.HandleDisconnect(fromUID, key, deviceType);
            }
        }

        /// <summary>
        /// A null device type means both camera and microphone.
        /// </summary>
        void HandleDisconnect(string fromUID, string uid, MultimediaDeviceType? deviceType)
        {
            if (uid == null)
                throw new Exception(ResourceStringLoader.LoadResourceString(28032));

            DeviceSession session = this.deviceSessionManager.Get(uid);
            if (session == null)
                return;

            if (!deviceType.HasValue || deviceType.Value == MultimediaDeviceType.Camera)
            {
                // Stop is requested only when this caller was a watcher and the list has just
                // become empty. A caller who was not watching never triggers a stop.
                if (session.CameraUsers.Contains(fromUID))
                {
                    session.CameraUsers.Remove(fromUID);
                    if (session.CameraUsers.Count == 0)
                    {
                        this.captureDeviceGateway.RequestStopCamera(uid);
                    }
                }
            }

            if (!deviceType.HasValue || deviceType.Value == MultimediaDeviceType.Microphone)
            {
                if (session.MicrophoneUsers.Contains(fromUID))
                {
                    session.MicrophoneUsers.Remove(fromUID);
                    if (session.MicrophoneUsers.Count == 0)
                    {
                        this.captureDeviceGateway.RequestStopMic(uid);
                    }
                }
            }
        }

        #endregion

    }
}
