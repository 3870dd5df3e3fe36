using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using App.Localization;
using CompactSerialization;

namespace App.AudioCapture
{
    /// <summary>
    /// Captures local audio, queues the frames for encoding and packaging, and plays back the
    /// remote mix. StartCapture and StopCapture hold the locker, so device switches and mode
    /// changes cannot interleave with each other.
    /// </summary>
    internal class AudioInput : IDisposable, IMicrophoneInput
    {
        public delegate void CaptureCallback(IntPtr szAudio, ref int nAudioLen, long nATimeStamp);

        public delegate void RenderCallback(IntPtr szAudio, ref int nAudioLen);

        private int encodedFrameCountInPackage;
        private SOLTADEX.Passive.Core.IAudioCapturerFactory audioCapturerFactory;
        private SOLTADEX.Passive.Audio.IAudioCapturer audioCapturer;
        private ESBasic.Loggers.IAgileLogger logger;
        private bool isCapturing;
        private int soundDeviceParameter;
        private int frameSize;
        private RemoteAudioMixer remoteAudioMixer;
        private IAudioEncoder audioEncoder;
        internal static byte[] pcmBuffer;
        private ESBasic.CbGeneric<byte[]> encodedFrameHandlers;
        private ESBasic.CbGeneric<byte[]> rawFrameHandlers;
        private ESBasic.CbGeneric<byte[]> encodedDataHandlers;
        private ESBasic.CbGeneric<byte[]> pcmDataHandlers;
        private ESBasic.CbGeneric<string, int> userDecibelHandler;
        private ESBasic.CbGeneric<List<SOLTADEX.Passive.Audio.UserDecibel>> userDecibelsHandler;
        private byte[] lastPcmData;
        private string currentUserId;
        private int decibelReportCounter;
        private ESBasic.ObjectManagement.CircleQueue<byte[]> capturedQueue;
        private List<byte[]> frameBuffer;
        private ESBasic.ObjectManagement.BatchQueue<byte> outputQueue;
        private bool mute;
        private int speakerIndex;
        private int microphoneIndex;
        private SOLTADEX.Passive.AudioInputMode inputMode;
        private float gain;
        private bool outputAudio;
        private bool disposed;
        private bool microphoneReady;
        private DateTime microphoneReadyTime;
        private bool speakerValid;
        private object locker;

        [DllImport("libTelrorixMedia.so", CallingConvention = CallingConvention.Cdecl)]
        internal static extern bool MyAudioAECSetOpitons(int p0, bool p1, bool p2, bool p3, bool p4);

        [DllImport("libTelrorixMedia.so", CallingConvention = CallingConvention.Cdecl)]
        private static extern SOLTADEX.Passive.Audio.AudioDeviceState MyAudioAECStart2();

        [DllImport("libTelrorixMedia.so", CallingConvention = CallingConvention.Cdecl)]
        private static extern bool MyAudioAECSetSoundDevices(int p0, int p1, uint p2);

        [DllImport("libTelrorixMedia.so", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool MyAudioAECInit(CaptureCallback p0, RenderCallback p1);

        [DllImport("libTelrorixMedia.so", CallingConvention = CallingConvention.Cdecl)]
        private static extern bool MyAudioAECStart();

        [DllImport("libTelrorixMedia.so", CallingConvention = CallingConvention.Cdecl)]
        private static extern bool MyAudioAECStop();

        [DllImport("libTelrorixMedia.so", CallingConvention = CallingConvention.Cdecl)]
        private static extern bool MyAudioAECExit();

        [DllImport("libTelrorixMedia.so", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool MyAudioGetInDeviceName(char[] p0);

        [MethodImpl(MethodImplOptions.NoInlining)]
        [SpecialName]
        public void AddEncodedFrameHandler(ESBasic.CbGeneric<byte[]> handler)
        {
            // Lock-free subscribe. Delegates are immutable, so the new combination is published
            // only if the field still holds the value it was built from. Otherwise the loop
            // retries with the newer value. The same pattern is used by every add and remove
            // below.
            var current = encodedFrameHandlers;
            ESBasic.CbGeneric<byte[]> previous;
            do
            {
                previous = current;
                var combined = (ESBasic.CbGeneric<byte[]>) Delegate.Combine(previous, handler);
                current = Interlocked.CompareExchange(ref encodedFrameHandlers, combined, previous);
            } while ((object) current != previous);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [SpecialName]
        public void RemoveEncodedFrameHandler(ESBasic.CbGeneric<byte[]> handler)
        {
            var current = encodedFrameHandlers;
            ESBasic.CbGeneric<byte[]> previous;
            do
            {
                previous = current;
                var combined = (ESBasic.CbGeneric<byte[]>) Delegate.Remove(previous, handler);
                current = Interlocked.CompareExchange(ref encodedFrameHandlers, combined, previous);
            } while ((object) current != previous);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [SpecialName]
        internal void AddRawFrameHandler(ESBasic.CbGeneric<byte[]> handler)
        {
            var current = rawFrameHandlers;
            ESBasic.CbGeneric<byte[]> previous;
            do
            {
                previous = current;
                var combined = (ESBasic.CbGeneric<byte[]>) Delegate.Combine(previous, handler);
                current = Interlocked.CompareExchange(ref rawFrameHandlers, combined, previous);
            } while ((object) current != previous);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [SpecialName]
        internal void RemoveRawFrameHandler(ESBasic.CbGeneric<byte[]> handler)
        {
            var current = rawFrameHandlers;
            ESBasic.CbGeneric<byte[]> previous;
            do
            {
                previous = current;
                var combined = (ESBasic.CbGeneric<byte[]>) Delegate.Remove(previous, handler);
                current = Interlocked.CompareExchange(ref rawFrameHandlers, combined, previous);
            } while ((object) current != previous);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [SpecialName]
        public void AddEncodedDataHandler(ESBasic.CbGeneric<byte[]> handler)
        {
            var current = encodedDataHandlers;
            ESBasic.CbGeneric<byte[]> previous;
            do
            {
                previous = current;
                var combined = (ESBasic.CbGeneric<byte[]>) Delegate.Combine(previous, handler);
                current = Interlocked.CompareExchange(ref encodedDataHandlers, combined, previous);
            } while ((object) current != previous);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [SpecialName]
        public void RemoveEncodedDataHandler(ESBasic.CbGeneric<byte[]> handler)
        {
            var current = encodedDataHandlers;
            ESBasic.CbGeneric<byte[]> previous;
            do
            {
                previous = current;
                var combined = (ESBasic.CbGeneric<byte[]>) Delegate.Remove(previous, handler);
                current = Interlocked.CompareExchange(ref encodedDataHandlers, combined, previous);
            } while ((object) current != previous);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [SpecialName]
        public void AddPcmDataHandler(ESBasic.CbGeneric<byte[]> handler)
        {
            var current = pcmDataHandlers;
            ESBasic.CbGeneric<byte[]> previous;
            do
            {
                previous = current;
                var combined = (ESBasic.CbGeneric<byte[]>) Delegate.Combine(previous, handler);
                current = Interlocked.CompareExchange(ref pcmDataHandlers, combined, previous);
            } while ((object) current != previous);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [SpecialName]
        public void RemovePcmDataHandler(ESBasic.CbGeneric<byte[]> handler)
        {
            var current = pcmDataHandlers;
            ESBasic.CbGeneric<byte[]> previous;
            do
            {
                previous = current;
                var combined = (ESBasic.CbGeneric<byte[]>) Delegate.Remove(previous, handler);
                current = Interlocked.CompareExchange(ref pcmDataHandlers, combined, previous);
            } while ((object) current != previous);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [SpecialName]
        public void AddUserDecibelHandler(ESBasic.CbGeneric<string, int> handler)
        {
            var current = userDecibelHandler;
            ESBasic.CbGeneric<string, int> previous;
            do
            {
                previous = current;
                var combined = (ESBasic.CbGeneric<string, int>) Delegate.Combine(previous, handler);
                current = Interlocked.CompareExchange(ref userDecibelHandler, combined, previous);
            } while ((object) current != previous);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [SpecialName]
        public void RemoveUserDecibelHandler(ESBasic.CbGeneric<string, int> handler)
        {
            var current = userDecibelHandler;
            ESBasic.CbGeneric<string, int> previous;
            do
            {
                previous = current;
                var combined = (ESBasic.CbGeneric<string, int>) Delegate.Remove(previous, handler);
                current = Interlocked.CompareExchange(ref userDecibelHandler, combined, previous);
            } while ((object) current != previous);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [SpecialName]
        public void AddUserDecibelsHandler(
            ESBasic.CbGeneric<List<SOLTADEX.Passive.Audio.UserDecibel>> handler)
        {
            var current = userDecibelsHandler;
            ESBasic.CbGeneric<List<SOLTADEX.Passive.Audio.UserDecibel>> previous;
            do
            {
                previous = current;
                var combined = (ESBasic.CbGeneric<List<SOLTADEX.Passive.Audio.UserDecibel>>) Delegate.Combine(
                    previous, handler);
                current = Interlocked.CompareExchange(ref userDecibelsHandler, combined, previous);
            } while ((object) current != previous);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [SpecialName]
        public void RemoveUserDecibelsHandler(
            ESBasic.CbGeneric<List<SOLTADEX.Passive.Audio.UserDecibel>> handler)
        {
            var current = userDecibelsHandler;
            ESBasic.CbGeneric<List<SOLTADEX.Passive.Audio.UserDecibel>> previous;
            do
            {
                previous = current;
                var combined = (ESBasic.CbGeneric<List<SOLTADEX.Passive.Audio.UserDecibel>>) Delegate.Remove(
                    previous, handler);
                current = Interlocked.CompareExchange(ref userDecibelsHandler, combined, previous);
            } while ((object) current != previous);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ReportDecibels(SOLTADEX.Passive.Audio.UserDecibel topSpeaker,
            List<SOLTADEX.Passive.Audio.UserDecibel> decibels)
        {
            // Under the All mixing strategy, no speaker levels are reported at all.
            if (SOLTADEX.Passive.AdvancedOptions.GetInstance().AudioMixedStrategy ==
                SOLTADEX.Passive.AudioMixedStrategy.All)
            {
                return;
            }

            decibelReportCounter++;
            // Reports are throttled to one every 20 calls. The counter resets only when a report
            // goes out.
            if (decibelReportCounter < 20)
            {
                return;
            }

            decibelReportCounter = 0;
            var loudestUserId = topSpeaker?.UserID;
            var loudestDecibel = topSpeaker?.Decibel ?? 0;
            // The local user is included only while the microphone is working and audio is being
            // sent. The local level is added to the list only when it is above zero, and it wins
            // over the top remote speaker only when strictly louder.
            if (SOLTADEX.Passive.MultimediaManagerFactory.GetSingleton()
                .DeviceIsWorking(SOLTADEX.MultimediaDeviceType.Microphone) &&
                SOLTADEX.Passive.MultimediaManagerFactory.GetSingleton().OutputAudio)
            {
                var ownDecibel = AudioLevelCalculator.CalculateDecibel(lastPcmData);
                if (ownDecibel > 0)
                {
                    var ownEntry = new SOLTADEX.Passive.Audio.UserDecibel
                    {
                        UserID = currentUserId,
                        Decibel = ownDecibel
                    };
                    decibels.Add(ownEntry);
                }

                if (ownDecibel > loudestDecibel)
                {
                    loudestUserId = currentUserId;
                    loudestDecibel = ownDecibel;
                }
            }

            if (userDecibelHandler != null)
            {
                // The handlers run on the thread pool so that slow subscribers do not hold up the
                // frame reading that called this method.
                Task.Run(delegate
                {
                    userDecibelHandler(loudestUserId, loudestDecibel);
                    userDecibelsHandler(decibels);
                });
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ProcessCapturedFrames()
        {
            while (!disposed)
            {
                try
                {
                    byte[] frame = capturedQueue.Dequeue();
                    if (frame == null)
                    {
                        // An empty queue while not capturing means a stop happened. The partial
                        // package is discarded so frames from the previous session are not sent
                        // with the next one.
                        if (!isCapturing && frameBuffer.Count > 0)
                        {
                            frameBuffer.Clear();
                        }

                        // Polls every 20 ms when the queue is empty. The loop ends only once
                        // disposed is set.
                        Thread.Sleep(20);
                        continue;
                    }

                    byte[] encoded;
                    // Capturers that deliver encoded data bypass the local encoder. Only locally
                    // encoded frames reach the raw frame handlers.
                    bool isEncoded = audioCapturer != null && audioCapturer.IsEncodedAudioData;
                    if (isEncoded)
                    {
                        encoded = frame;
                    }
                    else
                    {
                        encoded = audioEncoder.Encode(frame);
                        if (encoded != null && rawFrameHandlers != null)
                        {
                            rawFrameHandlers(encoded);
                        }
                    }

                    if (encoded == null)
                    {
                        continue;
                    }

                    frameBuffer.Add(encoded);
                    // Frames are packed in groups of encodedFrameCountInPackage. For example, with
                    // a count of 5, the fifth encoded frame triggers one serialized package
                    // holding all five, and the buffer starts over.
                    if (frameBuffer.Count >= encodedFrameCountInPackage)
                    {
                        byte[] packageData = CompactObjectSerializer.Instance()
                            .Serialize<SOLTADEX.Passive.Audio.AudioFrameBufferContract>(
                                new SOLTADEX.Passive.Audio.AudioFrameBufferContract(frameBuffer));
                        // Cleared right after serializing so the next package never repeats
                        // frames. The package is built even when OutputAudio is false, so muted
                        // output drops packages instead of holding them back.
                        frameBuffer.Clear();
                        if (outputAudio && encodedFrameHandlers != null)
                        {
                            encodedFrameHandlers(packageData);
                        }
                    }
                }
                catch (Exception ex)
                {
                    logger.Log(ex, ResourceStringLoader.LoadResourceString(23686), ESBasic.Loggers.ErrorLevel.High);
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void PushAudioData(byte[] data)
        {
            try
            {
                // Kept as this user's latest PCM so ReportDecibels can measure the local level.
                lastPcmData = data;
                if (pcmDataHandlers != null)
                {
                    pcmDataHandlers(data);
                }

                // When a capturer is active, its own AudioCaptured event feeds the queue. Pushed
                // data is then used only for level metering and the PCM handlers.
                if (audioCapturer != null)
                {
                    return;
                }

                // Nothing is queued when no one consumes encoded or raw frames, so the queue does
                // not fill with unused audio.
                if (encodedFrameHandlers == null && rawFrameHandlers == null)
                {
                    return;
                }

                capturedQueue.Enqueue(data);
            }
            catch (Exception ex)
            {
                logger.Log(ex, ResourceStringLoader.LoadResourceString(23750), ESBasic.Loggers.ErrorLevel.High);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public byte[] TakeEncodedFrame()
        {
            byte[] result;
            try
            {
                SOLTADEX.Passive.Audio.UserDecibel topSpeaker = null;
                List<SOLTADEX.Passive.Audio.UserDecibel> decibels = null;
                // While muted, the mixer is still read so its frames keep being consumed and
                // speaker levels keep being reported, but nothing is played back.
                if (mute)
                {
                    remoteAudioMixer.ReadFrame(out topSpeaker, out decibels);
                    ReportDecibels(topSpeaker, decibels);
                    return null;
                }

                // Reads at most one mixed frame per call. If the mixer has nothing, null is
                // returned rather than a short frame.
                if (outputQueue.Count < frameSize)
                {
                    byte[] mixed = remoteAudioMixer.ReadFrame(out topSpeaker, out decibels);
                    ReportDecibels(topSpeaker, decibels);
                    if (mixed == null)
                    {
                        return null;
                    }

                    outputQueue.Enqueue(mixed);
                }

                // Always takes exactly frameSize bytes. Mixed frames only top up the queue when it
                // holds less than one frame, so any surplus from a larger mixed frame carries over
                // to the next call.
                result = outputQueue.Dequeue(frameSize);
                if (result != null && encodedDataHandlers != null)
                {
                    encodedDataHandlers(result);
                }
            }
            catch (Exception ex)
            {
                logger.Log(ex, ResourceStringLoader.LoadResourceString(23796), ESBasic.Loggers.ErrorLevel.High);
                result = null;
            }

            return result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void FillReferenceBuffer(IntPtr buffer, ref int length)
        {
            length = frameSize;
            // Feeds the native side a whole frame from the shared static pcmBuffer. The buffer
            // must hold at least frameSize bytes, or the copy throws.
            Marshal.Copy(pcmBuffer, 0, buffer, length);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [SpecialName]
        public RemoteAudioMixer GetUserDecibelSource()
        {
            return remoteAudioMixer;
        }

        public bool Mute
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return mute;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                mute = value;
            }
        }

        public int SpeakerIndex
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return speakerIndex;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                try
                {
                    if (value == speakerIndex)
                    {
                        return;
                    }

                    speakerIndex = value;
                    // Switching devices restarts the readiness window that CheckActivityTimeout
                    // measures from.
                    SetMicrophoneReady(true);
                    if (!isCapturing)
                    {
                        return;
                    }

                    // A device change takes effect only through a full restart, and only if
                    // capture is running. Otherwise the new index is used on the next
                    // StartCapture.
                    StopCapture();
                    StartCapture();
                }
                catch (Exception ex)
                {
                    logger.Log(ex, ResourceStringLoader.LoadResourceString(23844), ESBasic.Loggers.ErrorLevel.High);
                }
            }
        }

        public int MicrophoneDeviceIndex
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return microphoneIndex;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                try
                {
                    if (value == microphoneIndex)
                    {
                        return;
                    }

                    microphoneIndex = value;
                    SetMicrophoneReady(true);
                    if (!isCapturing)
                    {
                        return;
                    }

                    StopCapture();
                    StartCapture();
                }
                catch (Exception ex)
                {
                    logger.Log(ex, ResourceStringLoader.LoadResourceString(23904), ESBasic.Loggers.ErrorLevel.High);
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [SpecialName]
        public SOLTADEX.Passive.AudioInputMode GetInputMode()
        {
            return inputMode;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [SpecialName]
        public void SetInputMode(SOLTADEX.Passive.AudioInputMode mode)
        {
            // A mode change restarts capture only when the mode differs and capture is running.
            var unchanged = mode == inputMode;
            while (!unchanged)
            {
                inputMode = mode;
                if (!isCapturing)
                {
                    break;
                }

                StopCapture();
                StartCapture();
                break;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [SpecialName]
        public float GetGain()
        {
            return gain;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [SpecialName]
        public void SetGain(float value)
        {
            // The gain is stored for capturers created later and applied immediately to an
            // existing mixed capturer. Other capturers ignore it.
            gain = value;
            if (audioCapturer is MixedAudioCapturer mixedCapturer)
            {
                mixedCapturer.SetGain(value);
            }
        }

        public bool OutputAudio
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return outputAudio;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                outputAudio = value;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [SpecialName]
        public bool IsDisposed()
        {
            return disposed;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [SpecialName]
        public bool CheckActivityTimeout()
        {
            // A microphone that is not ready is treated as ready once more than 10 seconds have
            // passed since the last SetMicrophoneReady, so the not-ready state cannot last
            // indefinitely.
            var notReady = !microphoneReady;
            while (notReady)
            {
                var elapsed = DateTime.Now - microphoneReadyTime;
                var timedOut = elapsed.TotalSeconds > 10;
                while (timedOut)
                {
                    microphoneReady = true;
                    break;
                }

                break;
            }

            var ready = microphoneReady;
            return ready;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetMicrophoneReady(bool ready)
        {
            microphoneReady = ready;
            microphoneReadyTime = DateTime.Now;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [SpecialName]
        public bool IsSpeakerValid()
        {
            return speakerValid;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void StartCapture()
        {
            lock (locker)
            {
                if (disposed)
                {
                    return;
                }

                if (SOLTADEX.Passive.AdvancedOptions.GetInstance().DontUseAudioDevice)
                {
                    return;
                }

                if (isCapturing)
                {
                    return;
                }

                // Marked ready before the checks, so each failure path below has to set it back to
                // false before throwing.
                SetMicrophoneReady(true);
                if (!SOLTADEX.Windows.SoundDevice.IsSoundCardInstalled())
                {
                    SetMicrophoneReady(false);
                    throw new Exception(ResourceStringLoader.LoadResourceString(23982));
                }

                bool succeeded = SetAecOptions(SOLTADEX.Passive.AdvancedOptions.GetInstance().UseAEC4Audio,
                    SOLTADEX.Passive.AdvancedOptions.GetInstance().UseNS4Audio,
                    SOLTADEX.Passive.AdvancedOptions.GetInstance().UseAGC4Audio,
                    SOLTADEX.Passive.AdvancedOptions.GetInstance().UseAEQ4Audio);
                if (!succeeded)
                {
                    SetMicrophoneReady(false);
                    throw new Exception(ResourceStringLoader.LoadResourceString(24038));
                }

                succeeded = MyAudioAECSetSoundDevices(microphoneIndex, speakerIndex, (uint) soundDeviceParameter);
                if (!succeeded)
                {
                    SetMicrophoneReady(false);
                    throw new Exception(ResourceStringLoader.LoadResourceString(24096));
                }

                var deviceState = MyAudioAECStart2();
                // Start fails only when both the speaker and the microphone are invalid. With one
                // working device, capture still proceeds, and the flags record which one works.
                if (!deviceState.IsSpeakerValid() && !deviceState.IsMicrophoneValid())
                {
                    SetMicrophoneReady(false);
                    throw new Exception(ResourceStringLoader.LoadResourceString(24152));
                }

                SetMicrophoneReady(deviceState.IsMicrophoneValid());
                speakerValid = deviceState.IsSpeakerValid();

                if (inputMode == SOLTADEX.Passive.AudioInputMode.OnlyExtendAudioCapturer)
                {
                    audioCapturer = audioCapturerFactory.CreateAudioCapturer(microphoneIndex);
                }

                // In microphone-only mode, index -1 selects the sound-card capturer. Any other
                // index leaves audioCapturer null, and the native callback path supplies audio
                // through PushAudioData.
                if (inputMode == SOLTADEX.Passive.AudioInputMode.OnlyMicrophone && microphoneIndex == -1)
                {
                    audioCapturer = new SoundcardAudioCapturer();
                }

                if (inputMode == SOLTADEX.Passive.AudioInputMode.BothSoundcardAndMicrophone)
                {
                    audioCapturer = new MixedAudioCapturer(this, new SoundcardAudioCapturer(), gain);
                }

                if (inputMode == SOLTADEX.Passive.AudioInputMode.BothExtendAndMicrophone)
                {
                    var extendCapturer = audioCapturerFactory.CreateAudioCapturer(microphoneIndex);
                    if (extendCapturer != null)
                    {
                        // Mixing requires raw PCM, so an extended capturer that yields encoded
                        // data is rejected. At that point the native device has already been
                        // started, so the start is undone before the throw.
                        if (extendCapturer.IsEncodedAudioData)
                        {
                            extendCapturer.Dispose();
                            AbortStart();
                            throw new Exception(ResourceStringLoader.LoadResourceString(24212));
                        }

                        audioCapturer = new MixedAudioCapturer(this, extendCapturer, gain);
                    }
                }

                if (audioCapturer != null)
                {
                    audioCapturer.AudioCaptured += OnAudioCaptured;
                    try
                    {
                        audioCapturer.StartAudio();
                    }
                    catch
                    {
                        AbortStart();
                        throw;
                    }
                }

                // Read on every start so that a changed option applies to the next session's
                // packaging.
                encodedFrameCountInPackage = SOLTADEX.Passive.AdvancedOptions.GetInstance().EncodedAudioFrameCountInPackage;
                // Set last, so an exception above leaves the object in the not-capturing state.
                isCapturing = true;
            }
        }

        private void AbortStart()
        {
            MyAudioAECStop();
            speakerValid = false;
            if (audioCapturer != null)
            {
                audioCapturer.Dispose();
                audioCapturer = null;
            }

            SetMicrophoneReady(false);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnAudioCaptured(byte[] data)
        {
            // Captured frames are dropped unless someone subscribes to encoded or raw frames.
            var noSubscriber = encodedFrameHandlers == null && rawFrameHandlers == null;
            if (!noSubscriber)
            {
                capturedQueue.Enqueue(data);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void StopCapture()
        {
            lock (locker)
            {
                // With DontUseAudioDevice set, StartCapture never starts anything, so there is
                // nothing to stop.
                if (SOLTADEX.Passive.AdvancedOptions.GetInstance().DontUseAudioDevice)
                {
                    return;
                }

                if (disposed || !isCapturing)
                {
                    return;
                }

                // The native engine stops before the managed capturer is torn down. The capturer
                // is disposed and cleared so the next start creates a fresh one for the current
                // mode.
                MyAudioAECStop();
                speakerValid = false;
                if (audioCapturer != null)
                {
                    audioCapturer.StopAudio();
                    audioCapturer.Dispose();
                    audioCapturer = null;
                }

                isCapturing = false;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void StopCaptureInBackground()
        {
            // The stop runs on a new thread, which is started only when capture is active and the
            // object is not disposed. The caller does not wait for it to finish.
            var stopThread = new Thread(StopCapture);
            while (true)
            {
                var alreadyDisposed = disposed;
                while (alreadyDisposed)
                {
                    return;
                }

                var notCapturing = !isCapturing;
                while (notCapturing == false)
                {
                    stopThread.Start();
                    break;
                }

                break;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Dispose()
        {
            lock (locker)
            {
                // Capture is stopped before the mixer and encoder are disposed, so no further
                // frames reach them. disposed is set last because StopCapture returns early once
                // it is true.
                StopCapture();
                remoteAudioMixer.Dispose();
                audioEncoder.Dispose();
                disposed = true;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool SetAecOptions(bool useAec, bool useNs, bool useAgc, bool useAeq)
        {
            return MyAudioAECSetOpitons(8, useAec, useNs, useAgc, useAeq);
        }
    }
}
