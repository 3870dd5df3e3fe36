/*
 * Keeps one JitterBuffer per stream name in a sorted map and mixes one frame from all of them on
 * each MixFrames call. PushFrame and PushFrames record an arrival and queue frames.
 * GetBufferSafely creates a stream's buffer on first use, and it does so for these pushes and for
 * the mode, mute, delay and silence setters too. A cycle engine is started in the constructor and
 * stopped by Dispose. It calls EngineAction to refresh each buffer's load and to adjust its delay
 * periodically. Buffer events are passed on to handlers added through the Add methods, and
 * MaxVoiceSpeakerNotified reports the top frame whenever a loudness strategy trims the mix.
 */
using System;
using System.Collections.Generic;
using ESBasic;
using ESBasic.Collections;
using ESBasic.Threading.Engines;
using SOLTADEX.Engine.Audio;
using SOLTADEX.Passive;
using SOLTADEX.Passive.OSPlatform;
using AudioJitterBuffer;
using AudioSpectrumAnalysis;
using Infrastructure;
using Audio;
using WorkItems;

namespace App.Audio
{

    /// <summary>
    /// 会议中所有成员的JitterBuffer管理
    /// </summary>
    internal class StreamMixer : IEngineActor, IDisposable
    {
        /// <summary>
        /// Drives EngineAction from its own cycle, so EngineAction can run alongside calls that
        /// add, read or remove buffers in the map.
        /// </summary>
        private AgileCycleEngine engine = new AgileCycleEngine("ParticipantJitterMgr", null);        
        private WaveSampleRate sampleRate;
        private AudioProcessor codecNoloss;
        private int frameTimeInterval;

        /// <summary>
        /// Keyed by stream name. Buffers enter only through GetBufferSafely, and the mixer,
        /// EngineAction and the per-stream methods all read from this map.
        /// </summary>
        private SortedArray<string, JitterBuffer> jitterBufferMap = new SortedArray<string, JitterBuffer>();
        /// <summary>
        /// Set in the constructor to frameTimeInterval / 20. It is the number of EngineAction calls
        /// between delay adjustments, and it is also passed to each new JitterBuffer.
        /// </summary>
        private int audioFrameLimit;
        IAudioFactory audioFactory;

        /// <summary>
        /// Backing events for the Add/Remove methods below. Each one is raised only through its
        /// matching newBuffer_ forwarder.
        /// </summary>
        private event CbGeneric<string, int, int> AudioFrameInsertedToJitter;
        private event CbGeneric<string> OnJitterBufferError;
        private event CbGeneric<string, byte[]> OnAudioFrameOut;

        /// <summary>
        /// The loudest speaker of a mix that sorts its speakers by loudness, and the level.
        /// </summary>
        public event CbGeneric<string, int> MaxVoiceSpeakerNotified;

        /// <summary>
        /// Counts EngineAction calls since the last delay adjustment and is reset to 0 when it
        /// reaches audioFrameLimit.
        /// </summary>
        private int cycleCount;
        private byte[] silenceFrame;
        /// <summary>
        /// The last result of a real mix, which MixFrames replays while every stream is silent.
        /// mixCount counts the replays since the last real mix.
        /// </summary>
        private byte[] lastMixedFrame;
        private int mixCount;

        public void AddJitterBufferDepthChanged(CbGeneric<string, int, int> handler)
        {
            this.AudioFrameInsertedToJitter += handler;
        }

        public void RemoveJitterBufferDepthChanged(CbGeneric<string, int, int> handler)
        {
            this.AudioFrameInsertedToJitter -= handler;
        }

        public void AddStreamNameHandler(CbGeneric<string> handler)
        {
            this.OnJitterBufferError += handler;
        }

        public void RemoveStreamNameHandler(CbGeneric<string> handler)
        {
            this.OnJitterBufferError -= handler;
        }

        public void AddFrameHandler(CbGeneric<string, byte[]> handler)
        {
            this.OnAudioFrameOut += handler;
        }

        public void RemoveFrameHandler(CbGeneric<string, byte[]> handler)
        {
            this.OnAudioFrameOut -= handler;
        }

        /// <summary>
        /// 音量
        /// </summary>
        public float GetAmplifyFactor()
        {
            return codecNoloss.Volume;
        }

        /// <summary>
        /// 音量
        /// </summary>
        public void SetAmplifyFactor(float volume)
        {
            // The getter and this setter read and write the same Volume property on the object
            // that MixFrames also uses for MixBuffers.
            codecNoloss.Volume = volume;
        }

        /// <summary>
        /// Upper bound on how many empty MixFrames rounds in a row replay lastMixedFrame.
        /// SetMaxEndSoundSpan clamps negative values to 0, which turns replay off.
        /// </summary>
        int temp;

        public int GetMaxEndSoundSpan()
        {
            return temp;
        }

        public void SetMaxEndSoundSpan(int value)
        {
            temp = value;
            if (temp < 0) temp = 0;
        }

        /// <summary>
        /// 引擎动作
        /// </summary>
        /// <returns></returns>
        public bool EngineAction()
        {   
            // Example: with audioFrameLimit 3 the counter goes 1, 2, 3 and then resets, so
            // AdjustDelay runs on every third call. With a limit of 0 the condition holds on every
            // call.
            this.cycleCount++;
            if (this.cycleCount >= audioFrameLimit)
            {
                this.cycleCount = 0;
                foreach (JitterBuffer buffer in jitterBufferMap.GetAllValueList())
                {
                    buffer.AdjustDelay();
                }
            }

            // Load percent is refreshed on every call, after any delay adjustment made in this
            // round.
            foreach (var buffer in jitterBufferMap.GetAllValueList())
            {
                buffer.UpdateLoadPercent();
            }

            return true;
        }

        #region 构造函数.......................................................
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="audioFactory"></param>
        /// <param name="sampleRate"></param>
        /// <param name="frameTimeInterval">编码帧的时长--毫秒</param>
        public StreamMixer(IAudioFactory audioFactory, WaveSampleRate sampleRate, int frameTimeInterval)
        {          
            this.sampleRate = sampleRate;
            // Integer division: 60 ms frames give 3, 20 ms frames give 1, and anything under 20 ms
            // gives 0.
            this.audioFrameLimit = frameTimeInterval / 20;
            this.audioFactory = audioFactory;

            this.codecNoloss = new FrameMixing.FrameMixer();
            // The actor is set before Start so that the first cycle already calls this object's
            // EngineAction.
            this.engine.EngineActor = this;
            this.engine.Start();
        }
#endregion....................................................................

        /// <summary>
        /// 解析音频帧包，把其中的每一帧放入对应的Buffer。
        /// </summary>
        /// <param name="account"></param>
        /// <param name="buffer"></param>
        public void PushFrame(string account, byte[] buffer)
        {
            // RecordArrival runs before deserializing, so it creates the stream's buffer and
            // records the arrival even when the package holds no frames.
            this.RecordArrival(account);

            // The package is deserialized from offset 0, and the frames in its FrameList are
            // queued in list order.
            AudioFrameBufferContract contract = ObjectSerializer.DefaultSerializer().Deserialize<AudioFrameBufferContract>(buffer, 0);

            for (int i = 0; i < contract.FrameList.Count; i++)
            {
                this.InsertNoloss(account, contract.FrameList[i]);
            }
        }

        /// <summary>
        /// 把多个音频帧放入对应的Buffer
        /// </summary>
        /// <param name="account"></param>
        /// <param name="decodedAudioFrames"></param>
        public void PushFrames(string account, List<byte[]> decodedAudioFrames)
        {
            this.RecordArrival(account);
            
            for (int i = 0; i < decodedAudioFrames.Count; i++)
            {
                this.InsertNoloss(account, decodedAudioFrames[i]);
            }
        }

        /// <summary>
        /// 模式设定
        /// </summary>
        /// <param name="account"></param>
        /// <param name="mode"></param>
        public void SetJitterBufferMode(string account, JitterBufferMode mode)
        {
            JitterBuffer targetBuffer;
            while (true)
            {
                // GetBufferSafely creates the buffer if it is absent, so setting a mode for an
                // unknown stream registers that stream. The loop body runs once.
                targetBuffer = this.GetBufferSafely(account);
                if (targetBuffer == null) return;

                targetBuffer.BufferMode = mode;
                return;
            }         
        }

        /// <summary>
        /// 静音设置
        /// </summary>
        /// <param name="account"></param>
        /// <param name="enable"></param>
        public void SetStreamEnabled(string account, bool enable)
        {
            JitterBuffer targetBuffer;
            while (true)
            {
                targetBuffer = this.GetBufferSafely(account);
                if (targetBuffer == null) break;

                // Passing enable as false mutes the buffer. As with the mode, an unknown stream
                // gets a new buffer first.
                targetBuffer.IsMuted = !enable;
                break;
            }
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="account"></param>
        /// <param name="opusBuffer"></param>
        private void InsertNoloss(string account, byte[] opusBuffer)
        {
            // Each frame goes through the lookup, so a buffer removed between frames of one
            // package is created again.
            JitterBuffer targetBuffer = this.GetBufferSafely(account);
            if (targetBuffer == null) return;

            targetBuffer.PushFrame(opusBuffer);
        }

        /// <summary>
        /// 记录帧到达
        /// </summary>
        private void RecordArrival(string account)
        {
            JitterBuffer targetBuffer = this.GetBufferSafely(account);
            // The result is used without a null check because GetBufferSafely returns only after
            // the map holds the key.
            targetBuffer.RecordArrival();
            return;
        }

        /// <summary>
        /// 混合一帧
        /// </summary>
        /// <returns></returns>
        public byte[] MixFrames()
        {
            byte[] buff = null;

            List<byte[]> list = new List<byte[]>();
            // byte[] keys compare by reference, so each pulled array maps back to its own stream
            // even when two frames have equal contents.
            Dictionary<byte[], string> speakers = new Dictionary<byte[], string>();

            foreach (var item in jitterBufferMap.GetAllValueList())
            {
                // Frames that are empty, or that are the shared JitterBuffer.SilenceFrame
                // instance, are dropped so silent streams take no mix slot. A buffer that yields
                // no frame is skipped.
                if (item.TryPullFrame(out buff))
                {
                    if(buff.Length!=0 && buff != JitterBuffer.SilenceFrame)
                    {
                        list.Add(buff);
                        speakers[buff] = item.StreamName;
                    }
                }
            }

            //元音数 > 3 ,取前3个
            if (AdvancedOptions.GetInstance().AudioMixedStrategy == AudioMixedStrategy.DecibelTop3)
            {
                // Trimming happens only above the limit, so exactly 3 frames are all mixed
                // unsorted. With 5 frames, all five are scored by
                // SpectrumAnalyzer.AverageSpectrumLevel and sorted, element 0 is reported as
                // loudest, and the first 3 are kept.
                if (list.Count > 3)
                {
                    List<SortableFrame> tempList = new List<SortableFrame>();//结果集
                    //排序
                    foreach (var item in list)
                    {
                        tempList.Add(new SortableFrame(speakers[item], item, SpectrumAnalyzer.AverageSpectrumLevel(item)));
                    }
                    tempList.Sort();
                    this.RaiseMaxVoiceSpeaker(tempList[0]);
                    list.Clear();
                    list.Add((byte[])tempList[0].FrameData);
                    list.Add((byte[])tempList[1].FrameData);
                    list.Add((byte[])tempList[2].FrameData);
                }
            }

            //元音数 > 2 ,取前2个
            if (AdvancedOptions.GetInstance().AudioMixedStrategy == AudioMixedStrategy.DecibelTop2)
            {
                // Same scheme with a limit of 2: three or more frames are scored and sorted, and
                // the first two are kept.
                if (list.Count > 2)
                {
                    List<SortableFrame> tempList = new List<SortableFrame>();//结果集
                    //排序
                    foreach (var item in list)
                    {
                        tempList.Add(new SortableFrame(speakers[item], item, SpectrumAnalyzer.AverageSpectrumLevel(item)));
                    }
                    tempList.Sort();
                    this.RaiseMaxVoiceSpeaker(tempList[0]);
                    list.Clear();
                    list.Add((byte[])tempList[0].FrameData);
                    list.Add((byte[])tempList[1].FrameData);
                }
            }
            
            //唯一语音
            if (AdvancedOptions.GetInstance().AudioMixedStrategy == AudioMixedStrategy.DecibelTop1)
            {
                // With two or more frames, only the first after sorting is kept and reported. A
                // single frame passes through unsorted and raises no speaker event.
                if (list.Count > 1)
                {
                    List<SortableFrame> tempList = new List<SortableFrame>();

                    foreach (var item in list)
                    {
                        tempList.Add(new SortableFrame(speakers[item], item, SpectrumAnalyzer.AverageSpectrumLevel(item)));
                    }
                    tempList.Sort();
                    this.RaiseMaxVoiceSpeaker(tempList[0]);
                    list.Clear();
                    list.Add((byte[])tempList[0].FrameData);
                }
            }
            
            {
                // This is checked after pulling. With no buffers at all, the replay frame is
                // dropped and null is returned, so a stream added later does not hear an old mix.
                if (jitterBufferMap.Count == 0)                   
                { 
                    this.lastMixedFrame = null;
                    return null; 
                }

                if (list.Count == 0)
                {
                    // Example: with temp 2 and silent streams, rounds one and two return
                    // lastMixedFrame (mixCount becomes 1, then 2) and round three returns null.
                    // Any real mix resets mixCount.
                    if (this.mixCount < this.temp)
                    {
                        this.mixCount++;
                        return this.lastMixedFrame;
                    }
                    return null;
                }

                // The list holds 1 to 3 frames under the top strategies, or every non-silent frame
                // under any other strategy.
                this.lastMixedFrame = this.codecNoloss.MixBuffers(list);
                this.mixCount = 0;
                buff = this.lastMixedFrame;
            }

            return buff;
        }

        /// <summary>
        /// 释放资源
        /// </summary>
        public void Dispose()
        {
            // Stops only the cycle engine. Buffers stay in the map; RemoveStream is what releases
            // a buffer's decoder.
            this.engine.Stop();
        }

        //对集合的同步操作

        #region 内部方法
        /// <summary>
        /// 线程安全地取Buffer对象，必要时当Buffer不存在时，会创建它
        /// </summary>
        /// <param name="account"></param>
        /// <returns></returns>
        private JitterBuffer GetBufferSafely(string account)
        {
            // The loop checks the key again after each AddSafely, so it ends only once the map
            // holds an entry for the account. The method then returns whichever entry the map has.
            while (!jitterBufferMap.ContainsKey(account))
            {
                JitterBuffer newBuffer = new JitterBuffer(audioFactory, account, (int)this.sampleRate, this.audioFrameLimit);
                //
                newBuffer.BufferStatus += new CbGeneric<string, int, int>(newBuffer_AudioFrameInsertedToJitter);
                newBuffer.BufferUnderrun += new CbGeneric<string>(newBuffer_OnJitterBufferError);
                //
                newBuffer.FrameReceived += new CbGeneric<string, byte[]>(newBuffer_OnAudioFrameOut);

                this.jitterBufferMap.AddSafely(account, newBuffer);
            }

            return this.jitterBufferMap[account];
        }

        private void RaiseMaxVoiceSpeaker(SortableFrame loudest)
        {
            // Sends the SourceId and Sequence of the first sorted frame. Handlers run on the
            // thread that called MixFrames.
            if (this.MaxVoiceSpeakerNotified != null)
            {
                this.MaxVoiceSpeakerNotified((string)loudest.SourceId, loudest.Sequence);
            }
        }

        private void newBuffer_OnAudioFrameOut(string account, byte[] audioFrame)
        {
            while (true)
            {
                // Each forwarder checks for handlers first, because raising an event with none
                // attached would throw a NullReferenceException. The loop body runs once.
                if (this.OnAudioFrameOut == null) return;

                this.OnAudioFrameOut(account, audioFrame);
                return;
            }
        }


        void newBuffer_OnJitterBufferError(string account)
        {
            while (true)
            {
                if (this.OnJitterBufferError == null) return;

                this.OnJitterBufferError(account);
                break;
            }
        }

        void newBuffer_AudioFrameInsertedToJitter(string account, int upCount, int downCount)
        {
            while (true)
            {
                if (this.AudioFrameInsertedToJitter == null) return;

                this.AudioFrameInsertedToJitter(account, upCount, downCount);
                break;
            }
        }
        #endregion

        /// <summary>
        /// 取一个参会者Buffer的堆积时长
        /// </summary>
        /// <param name="account"></param>
        /// <returns></returns>
        public int GetStreamDelay(string account)
        {
            JitterBuffer buffer;
            bool succ;
            while(true)
            {
                // Unlike GetBufferSafely, TryGet does not create a buffer, so an unknown stream
                // reports 0.
                succ = jitterBufferMap.TryGet(account, out buffer);
                if(!succ)
                {
                    buffer = null;
                    break;
                }
                else
                {
                    break;
                }
            }

            int retVal = 0;
            // Each queued frame counts as 20 ms, so 5 frames give 100.
            if (buffer != null) retVal = buffer.GetFrameCount() * 20;

            return retVal;
        }

        /// <summary>
        /// 人为的改变Buffer的变化速度
        /// </summary>
        /// <param name="account"></param>
        /// <param name="changePace"></param>
        public void SetStreamDelay(string account, int changePace)
        {
            JitterBuffer targetBuffer = this.GetBufferSafely(account);
            // changePace is multiplied by 1000 and divided by 20 before Initialize, so 2 gives 100
            // and 3 gives 150. The buffer is created first if it does not exist.
            targetBuffer.Initialize((changePace * 1000) / 20);           
        }

        /// <summary>
        /// 检查是否为空。
        /// </summary>
        /// <returns></returns>
        public bool WaitUntilDrained(string account)
        {
            while (true)
            {
                // An unknown stream counts as drained. The method checks once and returns; it does
                // not wait.
                if (!jitterBufferMap.ContainsKey(account)) return true;

                return (jitterBufferMap[account].GetFrameCount() == 0);
            }
        }

        /// <summary>
        /// 清空某个buffer中帧
        /// </summary>
        /// <param name="account"></param>
        public void ReleaseStream(string account)
        {
            // The frames are cleared, but the buffer and its handlers stay registered. Unknown
            // names do nothing.
            while (jitterBufferMap.ContainsKey(account))
            {
                jitterBufferMap[account].Clear();
                break;
            }
        }
        /// <summary>
        /// 移除某个usernam对应的buffer
        /// </summary>
        /// <param name="account"></param>
        public void RemoveStream(string account)
        {
            if (account == null) return;
            JitterBuffer targetBuffer = jitterBufferMap.Get(account);
            if (targetBuffer == null) return;

            // The decoder is released before the entry leaves the map. A null name or an unknown
            // stream returns with no change.
            targetBuffer.ReleaseDecoder();
            jitterBufferMap.Remove(account);
        }

        #region .................NEW_ADD_20150205..........................

        /// <summary>
        /// Returns false with both outputs at 0 when the stream is unknown. Otherwise state is the
        /// buffer's capacity and value is its queued frame count, read through two separate
        /// lookups.
        /// </summary>
        public bool TryGetBufferCounts(string account, out int state, out int value)
        {
            bool retVal = true;
            state = 0;
            value = 0;
            while (true)
            {
                if (!this.jitterBufferMap.ContainsKey(account))
                {
                    retVal = false;
                    break;
                }

                //缓冲容量
                state = this.jitterBufferMap[account].GetCapacity();

                //实时堆积帧数
                value = this.jitterBufferMap[account].GetFrameCount();
                
                break;
            }

            return retVal;
        }

        #endregion

        #region .................NEW_ADD_20150309..........................
        public int GetFrameCount(string account)
        {
            int retVal = 0;
            JitterBuffer targetBuffer = this.jitterBufferMap.Get(account);
            if (targetBuffer != null)
            {
                // Returns the buffer's load percent, which EngineAction refreshes. Unknown streams
                // give 0, and no buffer is created for them.
                retVal = targetBuffer.GetLoadPercent();
            }

            return retVal;
        }

        public void PadStreamWithSilence(string account)
        {
            // Creates the buffer if needed, then queues silenceFrame as a single frame.
            JitterBuffer targetBuffer = this.GetBufferSafely(account);
            if (targetBuffer == null) return;

            targetBuffer.PushFrame(this.silenceFrame);
        }
        #endregion
    }
}
