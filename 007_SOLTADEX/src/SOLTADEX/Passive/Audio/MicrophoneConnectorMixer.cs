/*
 * Mixes microphone audio from the registered connectors on each mix tick and publishes the result
 * through AudioMixed. Connectors are kept by owner ID; on every tick MixFrames takes at most one
 * frame from each owner's audio source. Depending on the configured strategy it then passes all
 * frames, or the first one, two or three entries after sorting by level, to the AudioMixer.
 * Dispose stops and releases the audio session once, under a lock.
 */
using ESBasic.ObjectManagement.Managers;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using ESBasic;
using App.AudioCapture;
using App.Localization;
using Audio.Samples;
using ClientRuntime;

namespace SOLTADEX.Passive.Audio
{
    /// <summary>
    /// MicrophoneConnector的混合器，自动混合所有成员的声音，并且根据策略选择混合的方式
    /// </summary>
    public class MicrophoneConnectorMixer : IDisposable, IMicrophoneConnectorMixer
    {
        private object syncLock;
        private AudioMixer audioMixer;
        private ObjectManager<string, MicrophoneConnector> connectorManager;
        /// <summary>
        /// Volatile so Dispose sees the latest value written by another thread; Dispose only acts
        /// while it is true.
        /// </summary>
        private volatile bool running;
        private AudioSession audioSession;

        /// <summary>
        /// Raised every tick with an owner ID (null unless one sample was picked by level) and PCM
        /// bytes.
        /// </summary>
        public event CbGeneric<string, byte[]> AudioMixed;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddMicrophoneConnector(MicrophoneConnector mc)
        {
            // Muted connectors are refused with an exception rather than silently ignored.
            if (mc.Mute)
            {
                throw new Exception(ResourceStringLoader.LoadResourceString(24714));
            }
            // Keyed by OwnerID; MixFrames walks these keys to find audio sources.
            this.connectorManager.Add(mc.OwnerID, mc);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void RemoveMicrophoneConnector(string ownerID)
        {
            this.connectorManager.Remove(ownerID);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnMixTick(object sender, EventArgs e)
        {
            string text8 = null;
            int cid = 0;
            byte[] array6 = this.MixFrames(out text8, out cid);
            if (array6 != null)
            {
                this.AudioMixed?.Invoke(text8, array6);
            }
            else
            {
                // When nothing was mixed, AudioInput.pcmBuffer is still sent with a null owner, so
                // listeners get output on every tick.
                this.AudioMixed?.Invoke(null, AudioInput.pcmBuffer);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private byte[] MixFrames(out string actualOwnerID, out int cid)
        {
            actualOwnerID = null;
            cid = 0;
            if (this.connectorManager.Count == 0)
            {
                return null;
            }
            Dictionary<string, byte[]> dictionary = new Dictionary<string, byte[]>();
            // Owners with no source, no pending frame or an empty frame add nothing to this tick's
            // mix.
            foreach (string obj in this.connectorManager.GetKeyList())//一次混合中每个声音只能选择一帧
            {
                AudioSource audioSource = ConnectorProvider.GetInstance().GetAudioInput().GetUserDecibelSource().GetSource(obj);
                if (audioSource == null)
                {
                    continue;
                }
                byte[] array = null;
                if (!audioSource.TryGetFrame(out array))
                {
                    continue;
                }
                // The pcmBuffer check compares references, so only that exact array is skipped.
                if (array.Length != 0 && array != AudioInput.pcmBuffer)
                {
                    dictionary.Add(audioSource.GetOwnerID(), array);
                }
            }
            if (dictionary.Count == 0)
            {
                return null;
            }
            List<byte[]> list = new List<byte[]>();
            if (AdvancedOptions.GetInstance().AudioMixedStrategy == AudioMixedStrategy.All)
            {
                // All strategy: every frame is mixed and actualOwnerID stays null with cid 0.
                list = new List<byte[]>(dictionary.Values);
            }
            else
            {
                List<UserAudioSample> decibelInfoList = new List<UserAudioSample>();
                foreach (KeyValuePair<string, byte[]> pair in dictionary)
                {
                    decibelInfoList.Add(new UserAudioSample(pair.Key, pair.Value, AudioLevelCalculator.CalculateLevel(pair.Value)));
                }
                // Entry 0 after this sort gives the reported owner and its level in cid.
                decibelInfoList.Sort();
                actualOwnerID = decibelInfoList[0].SpeakerId;
                cid = decibelInfoList[0].Level;
                list.Add(decibelInfoList[0].Data);
                // DecibelTop2 mixes the first entry plus the second if one exists.
                if (AdvancedOptions.GetInstance().AudioMixedStrategy == AudioMixedStrategy.DecibelTop2)
                {
                    if (decibelInfoList.Count >= 2)
                    {
                        list.Add(decibelInfoList[1].Data);
                    }
                }
                else if (decibelInfoList.Count == 2)
                {
                    list.Add(decibelInfoList[1].Data);
                }
                else if (decibelInfoList.Count > 2)
                {
                    list.Add(decibelInfoList[1].Data);
                    list.Add(decibelInfoList[2].Data);
                }
            }
            return this.audioMixer.Mix(list);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Dispose()
        {
            // The lock plus the running check make a second call return without touching the
            // now-null session.
            lock (this.syncLock)
            {
                if (!this.running)
                {
                    return;
                }
                this.audioSession.Stop();
                this.audioSession.Dispose();
                this.audioSession = null;
                this.running = false;
            }
        }
    }
}
