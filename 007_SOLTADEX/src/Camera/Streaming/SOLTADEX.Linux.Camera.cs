namespace Camera.Streaming {
    internal partial class CameraSession : aNrtQ3SEp8Fqym4Gjc3.ICameraControl, UL1KLZqrQnCgw9HKwl2.DeviceChannel, System.IDisposable {
        private volatile bool hasRemoteGuests;
        private string ownerID;
        private V73Gh7qDF2s9VfURykO.GuestRegistry guestRegistry;
        private MultimediaConference.ConferenceClient conferenceClient;
        private CXZlfbBYpi9kZeJtmtk.CaptureSource captureSource;
        private ESBasic.Loggers.IAgileLogger logger;
        private int cameraIndex;
        private int pendingFrameRate;
        private SOLTADEX.Passive.Core.IVideoCapturerFactory videoCapturerFactory;
        private SOLTADEX.Passive.Core.IVideoCodecFactory videoCodecFactory;
        private VideoCapture.ScalingVideoCapturer scalingCapturer;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private ESBasic.CbGeneric<SOLTADEX.MultimediaDeviceType, int, string> deviceErrorOccurred;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private ESBasic.CbGeneric<int, int> statusChanged;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private ESBasic.CbGeneric<System.Drawing.Size> videoSizeChanged;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private ESBasic.CbGeneric<string, bool> guestPresenceChanged;
        private volatile int tickCount;
        private volatile bool refreshRequested;
        private short frameIndex;
        private object stateLocker;
        private bool cameraStateVerified;
        private object guestLocker;
        private string deviceID;
        private bool outputVideo;
        private bool sizeControlEnabled;
        private object captureLocker;
        public event ESBasic.CbGeneric<SOLTADEX.MultimediaDeviceType, int, string> DeviceErrorOccurred {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            add {
                // Handlers are added with a compare-and-swap loop so adds and removes from
                // different threads are not lost; it retries until no other thread has changed the
                // list.
                ESBasic.CbGeneric<SOLTADEX.MultimediaDeviceType, int, string> current = deviceErrorOccurred;
                ESBasic.CbGeneric<SOLTADEX.MultimediaDeviceType, int, string> snapshot;
                do {
                    snapshot = current;
                    ESBasic.CbGeneric<SOLTADEX.MultimediaDeviceType, int, string> combined = (ESBasic.CbGeneric<SOLTADEX.MultimediaDeviceType, int, string>)System.Delegate.Combine(snapshot, value);
                    current = System.Threading.Interlocked.CompareExchange(ref deviceErrorOccurred, combined, snapshot);
                } while ((object)current != (object)snapshot);
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            remove {
                ESBasic.CbGeneric<SOLTADEX.MultimediaDeviceType, int, string> current = deviceErrorOccurred;
                ESBasic.CbGeneric<SOLTADEX.MultimediaDeviceType, int, string> snapshot;
                do {
                    snapshot = current;
                    ESBasic.CbGeneric<SOLTADEX.MultimediaDeviceType, int, string> remaining = (ESBasic.CbGeneric<SOLTADEX.MultimediaDeviceType, int, string>)System.Delegate.Remove(snapshot, value);
                    current = System.Threading.Interlocked.CompareExchange(ref deviceErrorOccurred, remaining, snapshot);
                } while ((object)current != (object)snapshot);
            }
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [System.Runtime.CompilerServices.SpecialName]
        public void AddStatusChanged(ESBasic.CbGeneric<int, int> handler) {
            ESBasic.CbGeneric<int, int> current = statusChanged;
            ESBasic.CbGeneric<int, int> snapshot;
            do {
                snapshot = current;
                ESBasic.CbGeneric<int, int> combined = (ESBasic.CbGeneric<int, int>)System.Delegate.Combine(snapshot, handler);
                current = System.Threading.Interlocked.CompareExchange(ref statusChanged, combined, snapshot);
            } while ((object)current != (object)snapshot);
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [System.Runtime.CompilerServices.SpecialName]
        public void RemoveStatusChanged(ESBasic.CbGeneric<int, int> handler) {
            ESBasic.CbGeneric<int, int> current = statusChanged;
            ESBasic.CbGeneric<int, int> snapshot;
            do {
                snapshot = current;
                ESBasic.CbGeneric<int, int> remaining = (ESBasic.CbGeneric<int, int>)System.Delegate.Remove(snapshot, handler);
                current = System.Threading.Interlocked.CompareExchange(ref statusChanged, remaining, snapshot);
            } while ((object)current != (object)snapshot);
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [System.Runtime.CompilerServices.SpecialName]
        public void AddVideoSizeChanged(ESBasic.CbGeneric<System.Drawing.Size> handler) {
            ESBasic.CbGeneric<System.Drawing.Size> current = videoSizeChanged;
            ESBasic.CbGeneric<System.Drawing.Size> snapshot;
            do {
                snapshot = current;
                ESBasic.CbGeneric<System.Drawing.Size> combined = (ESBasic.CbGeneric<System.Drawing.Size>)System.Delegate.Combine(snapshot, handler);
                current = System.Threading.Interlocked.CompareExchange(ref videoSizeChanged, combined, snapshot);
            } while ((object)current != (object)snapshot);
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [System.Runtime.CompilerServices.SpecialName]
        public void RemoveVideoSizeChanged(ESBasic.CbGeneric<System.Drawing.Size> handler) {
            ESBasic.CbGeneric<System.Drawing.Size> current = videoSizeChanged;
            ESBasic.CbGeneric<System.Drawing.Size> snapshot;
            do {
                snapshot = current;
                ESBasic.CbGeneric<System.Drawing.Size> remaining = (ESBasic.CbGeneric<System.Drawing.Size>)System.Delegate.Remove(snapshot, handler);
                current = System.Threading.Interlocked.CompareExchange(ref videoSizeChanged, remaining, snapshot);
            } while ((object)current != (object)snapshot);
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [System.Runtime.CompilerServices.SpecialName]
        public void AddGuestPresenceChanged(ESBasic.CbGeneric<string, bool> handler) {
            ESBasic.CbGeneric<string, bool> current = guestPresenceChanged;
            ESBasic.CbGeneric<string, bool> snapshot;
            do {
                snapshot = current;
                ESBasic.CbGeneric<string, bool> combined = (ESBasic.CbGeneric<string, bool>)System.Delegate.Combine(snapshot, handler);
                current = System.Threading.Interlocked.CompareExchange(ref guestPresenceChanged, combined, snapshot);
            } while ((object)current != (object)snapshot);
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [System.Runtime.CompilerServices.SpecialName]
        public void RemoveGuestPresenceChanged(ESBasic.CbGeneric<string, bool> handler) {
            ESBasic.CbGeneric<string, bool> current = guestPresenceChanged;
            ESBasic.CbGeneric<string, bool> snapshot;
            do {
                snapshot = current;
                ESBasic.CbGeneric<string, bool> remaining = (ESBasic.CbGeneric<string, bool>)System.Delegate.Remove(snapshot, handler);
                current = System.Threading.Interlocked.CompareExchange(ref guestPresenceChanged, remaining, snapshot);
            } while ((object)current != (object)snapshot);
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void RequestStop() {
            // This only sets a flag; the refresh itself runs on a later OnReadyTick.
            refreshRequested = true;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OnReadyTick() {
            // Refresh runs at most once every 10 ready ticks; ticks that come sooner are counted
            // and dropped.
            tickCount++;
            if (tickCount < 10)
                return;
            tickCount = 0;
            // The counter resets on the tenth tick even without a pending request, so a request
            // waits up to 10 more ticks.
            if (!refreshRequested)
                return;
            refreshRequested = false;
            captureSource.Refresh();
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OnVideoSizeChanged(CXZlfbBYpi9kZeJtmtk.CaptureSource source, System.Drawing.Size size) {
            if (videoSizeChanged != null)
                videoSizeChanged.Invoke(size);
            SOLTADEX.Passive.Video.CameraInfoContract info = new SOLTADEX.Passive.Video.CameraInfoContract(size, outputVideo);
            bool toSelf = guestRegistry.HasSelfViewer();
            // In original-image mode with a scaling capturer the owner gets its size from the raw
            // source, so this notice is not sent back to it.
            if (scalingCapturer != null && SOLTADEX.Passive.AdvancedOptions.GetSingleton().UseOriginImage4Myself)
                toSelf = false;
            // Notify code 0 carries a serialized CameraInfoContract with the new size and output
            // flag.
            conferenceClient.SendNotify(deviceID, MultimediaDeviceType, 0, CompactSerialization.CompactObjectSerializer.Instance().Serialize<SOLTADEX.Passive.Video.CameraInfoContract>(info), toSelf);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void SendCurrentCameraInfo() {
            SOLTADEX.Passive.Video.CameraInfoContract a = new SOLTADEX.Passive.Video.CameraInfoContract(captureSource.VideoSizeRevised, outputVideo);
            conferenceClient.SendNotify(deviceID, MultimediaDeviceType, 0, CompactSerialization.CompactObjectSerializer.Instance().Serialize<SOLTADEX.Passive.Video.CameraInfoContract>(a), guestRegistry.HasSelfViewer());
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void SendDeviceParameter(int a) {
            // Notify code 2 carries the value as four bytes from BitConverter, in the machine's
            // byte order.
            conferenceClient.SendNotify(deviceID, MultimediaDeviceType, 2, System.BitConverter.GetBytes(a), guestRegistry.HasSelfViewer());
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void RaiseStatusChanged(int a, int b) {
            if (statusChanged == null)
                return;
            statusChanged.Invoke(a, b);
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OnImageCaptured(CXZlfbBYpi9kZeJtmtk.CaptureSource source, byte[] image) {
            // Raw images go only to the owner, and only while output is on and the owner is
            // watching in original-image mode.
            if (!outputVideo || !guestRegistry.HasSelfViewer())
                return;
            if (!SOLTADEX.Passive.AdvancedOptions.GetSingleton().UseOriginImage4Myself)
                return;
            conferenceClient.SendVideoFrame(MultimediaDeviceType, ownerID, 0, 0, image);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OnRawImageReady(byte[] a, bool b) {
            // Raw images carry no source, so null is passed; OnImageCaptured never reads it.
            OnImageCaptured(null, a);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OnCaptureError(CXZlfbBYpi9kZeJtmtk.CaptureSource source, System.Exception ex) {
            if (deviceErrorOccurred != null)
                deviceErrorOccurred.Invoke(MultimediaDeviceType, cameraIndex, ex.Message);
            logger.Log(ex, App.Localization.ResourceStringLoader.LoadResourceString(21370), ESBasic.Loggers.ErrorLevel.Standard);
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OnEncodedFrame(CXZlfbBYpi9kZeJtmtk.CaptureSource source, byte[] frame, bool isKeyFrame) {
            if (frame == null)
                return;
            if (guestRegistry.GetGuestCount() == 0 || !outputVideo)
                return;
            // With no remote guests and the owner watching raw images, encoded frames have no
            // receiver, so they are dropped before the index advances.
            if (guestRegistry.GetRemoteGuestCount() == 0 && SOLTADEX.Passive.AdvancedOptions.GetSingleton().UseOriginImage4Myself)
                return;
            // A key frame resets the index to 0 so receivers can tell where a decodable run
            // starts; the short counter wraps after 32767 deltas.
            if (isKeyFrame)
                frameIndex = 0;
            else
                frameIndex++;
            byte[] data = frame;
            // The owner gets encoded frames only when it is not already fed raw images through
            // OnImageCaptured.
            if (guestRegistry.HasSelfViewer() && !SOLTADEX.Passive.AdvancedOptions.GetSingleton().UseOriginImage4Myself)
                conferenceClient.SendVideoFrame(MultimediaDeviceType, ownerID, frameIndex, (byte)captureSource.GetFrameRate(), data);
            if (guestRegistry.GetRemoteGuestCount() == 0)
                return;
            // A single remote guest gets a direct send to that guest; two or more get one
            // broadcast under deviceID.
            if (guestRegistry.GetRemoteGuestCount() == 1) {
                // hasRemoteGuests is set by UpdateCaptureState, which runs on a background task
                // after StartCapture; until then a direct send is skipped even though the registry
                // already counts the guest.
                if (!hasRemoteGuests)
                    return;
                string target = guestRegistry.GetFirstRemoteGuest();
                conferenceClient.SendVideoFrame(MultimediaDeviceType, target, frameIndex, (byte)captureSource.GetFrameRate(), data);
                return;
            }
            conferenceClient.BroadcastVideoFrame(MultimediaDeviceType, deviceID, frameIndex, (byte)captureSource.GetFrameRate(), data);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [System.Runtime.CompilerServices.SpecialName]
        public bool IsCameraInUse() {
            // Any shortcut here returns false: guests attached, capture running, an earlier check
            // that found the camera free, or a capturer factory in use.
            if (guestRegistry.GetGuestCount() != 0)
                return false;
            if (captureSource.IsCapturing)
                return false;
            if (cameraStateVerified)
                return false;
            if (videoCapturerFactory != null)
                return false;
            // The guest count is checked again under the lock because StartCapture adds guests
            // under the same lock.
            lock (guestLocker) {
                if (guestRegistry.GetGuestCount() != 0)
                    return false;
                SOLTADEX.Passive.DeviceState state = SOLTADEX.Linux.Camera.GetCameraState(cameraIndex);
                // A free result is remembered unless the options ask for a check every time; an
                // in-use result is never remembered, so it is probed again.
                if (!SOLTADEX.Passive.AdvancedOptions.GetSingleton().CheckCameraStateEveryTime && state != SOLTADEX.Passive.DeviceState.InUsing)
                    cameraStateVerified = true;
                return state == SOLTADEX.Passive.DeviceState.InUsing;
            }
        }


        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ApplyVideoSize(System.Drawing.Size a) {
            if (!sizeControlEnabled)
                return;
            if (SOLTADEX.Passive.AdvancedOptions.GetSingleton().AutoAdjustCameraOutputSize)
                return;
            // The size is matched on width plus height; for example 640x480 is looked up as 1120.
            a = SOLTADEX.Linux.Camera.MatchCameraVideoSize2(cameraIndex, a.Width + a.Height);
            // Its return value is ignored; it is called so that an unsupported size throws
            // NotSupportedException before the capturer is changed.
            ResolveFrameRate(cameraIndex, a);
            captureSource.GetCapturer().ChangeVideoSize(a);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private int ResolveFrameRate(int index, System.Drawing.Size size) {
            // With a capturer factory the device cannot be probed, so a fixed 20 is returned.
            if (videoCapturerFactory != null)
                return 20;
            int frameRate = 0;
            // Support is checked only while size control is on; otherwise the rate stays 0.
            if (sizeControlEnabled && !SOLTADEX.Linux.Camera.Support(index, size, out frameRate)) {
                string log = string.Format(App.Localization.ResourceStringLoader.LoadResourceString(21486), (object)index, (object)size.Width, (object)size.Height);
                throw new System.NotSupportedException(log);
            }
            return frameRate;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void RegisterCamera() {
            deviceID = DeviceIdentity.DeviceIdBuilder.Build(ownerID, MultimediaDeviceType);
            // Unregistering first lets this run again for the same owner without a duplicate
            // registration.
            conferenceClient.GetBroadcaster().UnregisterDevice(deviceID);
            conferenceClient.GetBroadcaster().RegisterDevice(deviceID);
        }

        public SOLTADEX.MultimediaDeviceType MultimediaDeviceType {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return SOLTADEX.MultimediaDeviceType.Camera;
            }
        }

        public bool OutputVideo {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return outputVideo;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set {
                // Setting the same value does nothing, so no notice is sent and capture is not
                // touched.
                if (value == outputVideo)
                    return;
                outputVideo = value;
                if (guestRegistry.GetGuestCount() > 0)
                    conferenceClient.SendNotify(deviceID, MultimediaDeviceType, 1, System.BitConverter.GetBytes(outputVideo), guestRegistry.HasSelfViewer());
                if (!outputVideo) {
                    // Turning output off stops capture but keeps the guests, so turning it on
                    // restarts capture for them.
                    captureSource.StopCapturing();
                    return;
                }
                if (scalingCapturer != null)
                    scalingCapturer.MarkCaptureTime();
                UpdateCaptureState();
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [System.Runtime.CompilerServices.SpecialName]
        public bool IsVideoSizeLocked() {
            return sizeControlEnabled;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [System.Runtime.CompilerServices.SpecialName]
        public int GetFrameRate() {
            return captureSource.GetFrameRate();
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [System.Runtime.CompilerServices.SpecialName]
        public void SetFrameRate(int a) {
            captureSource.SetFrameRate(a);
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void SetPendingFrameRate(int a) {
            pendingFrameRate = a;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public System.Collections.Generic.List<string> GetGuests() {
            return guestRegistry.GetGuests();
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool IsReadyForStreaming() {
            return guestRegistry.HasSelfViewer();
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void StartCapture(string guestID) {
            lock (guestLocker) {
                guestRegistry.AddGuest(guestID);
                if (scalingCapturer != null)
                    scalingCapturer.MarkCaptureTime();
                // Encoding is needed for any remote guest, or for the owner when it is not given
                // raw images.
                captureSource.SetEncodeEnabled(guestRegistry.GetRemoteGuestCount() > 0 || !SOLTADEX.Passive.AdvancedOptions.GetSingleton().UseOriginImage4Myself);
                // RGBA output is on only when the owner watches raw images.
                captureSource.GetCapturer().OutputRGBA = guestRegistry.HasSelfViewer() && SOLTADEX.Passive.AdvancedOptions.GetSingleton().UseOriginImage4Myself;
                // The broadcaster and capture start run on a background task, outside guestLocker.
                System.Threading.Tasks.Task.Run(() => AttachGuest(guestID));
            }
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void AttachGuest(string a) {
            if (a != ownerID)
                conferenceClient.GetBroadcaster().AddViewer(deviceID, a);
            UpdateCaptureState();
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void UpdateCaptureState() {
            // captureLocker keeps two guests joining at once from starting capture twice.
            lock (captureLocker) {
                try {
                    hasRemoteGuests = guestRegistry.GetRemoteGuestCount() > 0;
                    if (!captureSource.IsCapturing && guestRegistry.GetGuestCount() > 0 && outputVideo) {
                        // Capture always starts at the pending rate, so a rate set directly before
                        // is replaced.
                        captureSource.SetFrameRate(pendingFrameRate);
                        captureSource.StartCapturing();
                    }
                } catch (System.Exception ex) {
                    logger.Log(ex, App.Localization.ResourceStringLoader.LoadResourceString(21628), ESBasic.Loggers.ErrorLevel.Standard);
                }
            }
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool IsGuestRegistered(string a) {
            return guestRegistry.Contains(a);
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ChangeCameraSource(string a) {
            // The guest is released before removal; encoding and RGBA are then recomputed from the
            // guests that remain.
            ReleaseGuest(a);
            guestRegistry.RemoveGuest(a);
            captureSource.SetEncodeEnabled(guestRegistry.GetRemoteGuestCount() > 0 || !SOLTADEX.Passive.AdvancedOptions.GetSingleton().UseOriginImage4Myself);
            captureSource.GetCapturer().OutputRGBA = guestRegistry.HasSelfViewer() && SOLTADEX.Passive.AdvancedOptions.GetSingleton().UseOriginImage4Myself;
            if (scalingCapturer != null)
                scalingCapturer.RemoveSource(a);
            // The owner was never added as a broadcast viewer, so it is not removed.
            if (a != ownerID)
                conferenceClient.GetBroadcaster().RemoveViewer(deviceID, a);
            // When the last guest leaves, capture stops and the frame rate goes back to the
            // initial value.
            if (guestRegistry.GetGuestCount() == 0) {
                captureSource.StopCapturing();
                frameRateAdjuster.ChangeFrameRate(initialFrameRate);
            }
            hasRemoteGuests = guestRegistry.GetRemoteGuestCount() > 0;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void HandleGuestCommand(string a, int b, byte[] c) {
            // Commands from guests not in the registry are ignored.
            if (!guestRegistry.Contains(a))
                return;
            switch (b) {
                case 1:
                    // Command 1 carries the size key as four bytes, the same width-plus-height
                    // value used in ApplyVideoSize.
                    int sizeKey = System.BitConverter.ToInt32(c, 0);
                    // The size is matched here and again inside ApplyVideoSize, which may drop it
                    // if size control is off or auto-adjust is on.
                    System.Drawing.Size matched = SOLTADEX.Linux.Camera.MatchCameraVideoSize2(cameraIndex, sizeKey);
                    ApplyVideoSize(matched);
                    break;
                case 2:
                    OutputVideo = System.BitConverter.ToBoolean(c, 0);
                    break;
                case 3:
                    bool present = System.BitConverter.ToBoolean(c, 0);
                    if (guestPresenceChanged != null)
                        guestPresenceChanged.Invoke(a, present);
                    break;
                case 4:
                    int frameRate = System.BitConverter.ToInt32(c, 0);
                    SetFrameRate(frameRate);
                    break;
                case 5:
                    if (scalingCapturer == null)
                        return;
                    // In original-image mode the owner gets the raw source, so it is not added as
                    // a scaled target.
                    if (SOLTADEX.Passive.AdvancedOptions.GetSingleton().UseOriginImage4Myself && a == ownerID)
                        return;
                    // Command 5 carries a serialized Size that this guest wants to receive.
                    System.Drawing.Size size = CompactSerialization.CompactObjectSerializer.Instance().Deserialize<System.Drawing.Size>(c, 0);
                    scalingCapturer.AddSource(a, size);
                    break;
                case 6:
                    captureSource.Refresh();
                    break;
                case 16:
                    HandleGuestSync(a);
                    break;
            }
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public byte[] HandleGuestQuery(string a, int b, byte[] c) {
            byte[] e = null;
            // Only query 0 has an answer; any other query returns null.
            if (b == 0) {
                SOLTADEX.Passive.Video.CameraInfoContract info = new SOLTADEX.Passive.Video.CameraInfoContract(captureSource.VideoSizeRevised, outputVideo);
                e = CompactSerialization.CompactObjectSerializer.Instance().Serialize<SOLTADEX.Passive.Video.CameraInfoContract>(info);
            }
            return e;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void RunCaptureLoop() {
            // Guests are released before the registry is cleared, so each release can still find
            // its guest.
            ReleaseAllGuests();
            guestRegistry.Clear();
            captureSource.StopCapturing();
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void Dispose() {
            // The ready callback is removed first so OnReadyTick cannot call Refresh on a disposed
            // source.
            conferenceClient.RemoveReadyCallback(new ESBasic.CbGeneric(OnReadyTick));
            captureSource.Stop();
            captureSource.Dispose();
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ApplyPendingFrameRate() {
            SetFrameRate(pendingFrameRate);
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public SOLTADEX.Contracts.ConnectResponseContract CreateConnectResponse(string a) {
            System.Drawing.Size videoSize = captureSource.VideoSizeRevised;
            // In original-image mode with a scaling capturer the owner is told the raw source
            // size, not the revised size.
            if (a == ownerID && SOLTADEX.Passive.AdvancedOptions.GetSingleton().UseOriginImage4Myself && scalingCapturer != null)
                videoSize = scalingCapturer.GetSourceSize();
            SOLTADEX.Contracts.ConnectResponseContract response = new SOLTADEX.Contracts.ConnectResponseContract();
            response.Result = SOLTADEX.Passive.ConnectResult.Succeed;
            response.VideoSize = videoSize;
            response.Output = outputVideo;
            response.MachineType = SOLTADEX.Passive.Video.MachineType.DotNET;
            return response;
        }
    }
}
