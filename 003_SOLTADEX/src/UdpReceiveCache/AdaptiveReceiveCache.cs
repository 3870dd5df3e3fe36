/*
 * Buffers received packets by ID in a circular buffer, returns whole messages from its head and
 * reports missing IDs through the NackSender. Add2 stores a packet and reports whether the head
 * slot is filled. ReadMessage either returns one Idle-typed packet or joins a run that starts with
 * a Connecting-typed packet and ends with a Disconnected-typed one. RequestMissing is driven by
 * reported loss counts and shares its gap, batch and tuning counters with OptimizeMtuSize.
 * OptimizeMtuSize rescales the batch threshold every 2000 losses, within bounds that an optional
 * NetworkMonitor can change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SOLTADEX.Communication.Basic.Engine.Udp.EnhancedP2P;
using ESBasic.Collections;
using App.Status;
namespace UdpReceiveCache
{
    class AdaptiveReceiveCache
    {
        private NackSender client;

        private ReceivingCircleBuffer<Packet> circleBufferForSend;

        private int minCacheSize = 0;
        private ulong baseIDForBuffer;

        private static int actualMinCacheSize;
        /// <summary>
        /// Used as a loss-count threshold for batched requests, not as a byte size; starts at 80
        /// and only OptimizeMtuSize changes it.
        /// </summary>
        private int mtuSize = 80;
        /// <summary>
        /// Losses counted since the last batch action; compared with mtuSize.
        /// </summary>
        private int delTimes = 0;
        /// <summary>
        /// Losses counted in the current tuning window; reaching 2000 triggers OptimizeMtuSize.
        /// </summary>
        private int accTimes = 0;
        /// <summary>
        /// Last lone missing ID that was requested, with rttLostCount holding the losses seen while
        /// that same gap persists.
        /// </summary>
        private ulong lastVacantFragID;
        private int rttLostCount;
        /// <summary>
        /// Statistics for the current tuning window, filled by each resend batch and cleared after
        /// tuning.
        /// </summary>
        private SortedArray<ulong> loseIDArr = new SortedArray<ulong>();
        private int loseIDCount = 0;
        private int loseBatchCount = 0;

        /// <summary>
        /// Flips after every batch action, so resend and descending requests alternate.
        /// </summary>
        private bool isLoseMark = true;

        private NetworkMonitor monitor = null;

        #region 构造函数

        /// <summary>
        /// Reset builds the buffer, so minCacheSize has to be stored before it runs.
        /// </summary>
        public AdaptiveReceiveCache(NackSender sender, int _minCacheSize)
        {
            this.client = sender;
            this.minCacheSize = _minCacheSize;

            this.Reset();
        }

        #endregion

        #region MinCacheSize
        static AdaptiveReceiveCache()
        {
            AdaptiveReceiveCache.actualMinCacheSize = 500; 
        }

        #endregion

        public void Reset()
        {
            this.baseIDForBuffer = 0;

            // Capacity is the larger of 500 and minCacheSize: 300 gives 500, 800 gives 800.
            int capacity = AdaptiveReceiveCache.actualMinCacheSize < this.minCacheSize ? this.minCacheSize : AdaptiveReceiveCache.actualMinCacheSize;
            this.circleBufferForSend = new ReceivingCircleBuffer<Packet>(capacity, 1);
        }
        
        #region AddData

        /// <summary>
        /// 
        /// </summary>
        /// <param name="data"></param>
        /// <returns>true if the head of the cache holds a fragment, else false.</returns>
        public bool Add2(Packet data)
        {
            this.circleBufferForSend.Add(data.ID, data);
            Packet peek = this.circleBufferForSend.PeekHead();
            if (peek == null)
            {
                return false;
            }
            else
            {
                return true;
            }          
        }

        #endregion

        #region GetStream

        public byte[] ReadMessage()
        {
            // Only the head is inspected first; nothing is removed unless a complete message is
            // returned.
            Packet frag = this.circleBufferForSend.PeekHead();
            if (frag == null)
            {
                return null;
            }
            else if (frag.FragmentType == ConnectionState.Idle)
            {
                this.circleBufferForSend.PopHead();
                return frag.GetData();
            }
            else if (frag.FragmentType != ConnectionState.Connecting)
            {
                // A head of any type other than Idle or Connecting cannot start a message; the
                // text carries the head ID, its type as a byte and the buffered count, and the
                // packet stays in the buffer.
                String message = String.Format(TextCodec.DecodeText("RABhAHQAYQBGAHIAYQBnAG0AZQBuAHQAVAB5AHAAZQAgAGkAcwAgAFcAcgBvAG4AZwAgACEAIABEAGEAdABhAGcAcgBhAG0ASQBEADoAewAwAH0AIAAsAEQAYQB0AGEARgByAGEAZwBtAGUAbgB0AFQAeQBwAGUAOgB7ADEAfQAgACwAQwBvAHUAbgB0AEkAbgBDAGEAYwBoAGUAOgB7ADIAfQA="), frag.ID, (byte)frag.FragmentType, this.circleBufferForSend.Count);
                throw new ProtocolException(message);
            }
            else 
            {               
                //StartFragment
                bool isEntire = false;
                // Starts at the head's length and adds each following packet's length to size the
                // output array.
                int frameCount = frag.DataLength; //1.make Enough MemroryStream
                // peekCount counts the run including the head, so HeadID + peekCount - 1 is the
                // next ID: with HeadID 10 the first peek is 11.
                uint peekCount = 2; //the head has been peeked, starts from the second fragment    
                Packet nextFrag = this.circleBufferForSend.Peek(this.circleBufferForSend.HeadID + peekCount - 1);
                // The scan stops at a gap (null) or at a Disconnected-typed packet, which ends the
                // message; on break peekCount is not advanced, so it equals the run length
                // including that end packet.
                while (nextFrag != null)
                {
                    frameCount += nextFrag.DataLength;
                    if (nextFrag.FragmentType == ConnectionState.Disconnected)
                    {
                        isEntire = true;
                        break;
                    }
                    peekCount++;
                    nextFrag = this.circleBufferForSend.Peek(this.circleBufferForSend.HeadID + peekCount - 1);
                }
                if (!isEntire)
                {
                    // A gap before the end packet means the message is incomplete; every packet
                    // stays buffered so a later call can retry.
                    return null;
                }
                byte[] array = new byte[frameCount];  //3.copy Data && resove the Cache

                int startIndex = 0;
                // Pops exactly the scanned run in order: lengths 100, 100 and 40 fill a 240-byte
                // array at offsets 0, 100 and 200.
                for (uint i = 0; i < peekCount; i++)
                {
                    frag = this.circleBufferForSend.PopHead();
                    System.Buffer.BlockCopy(frag.Data, frag.StartIndex, array, startIndex, frag.DataLength);
                    startIndex += frag.DataLength;
                }
                this.baseIDForBuffer = this.circleBufferForSend.HeadID - 1;  //4.reset CircleBuffer 
                return array;
            }
        }

        #endregion
                
        public uint PacketCount
        {
            get { return this.circleBufferForSend.Count; }
        }

        public ulong HighestId
        {
            get { return this.circleBufferForSend.MaxID; }
        }

        public int TargetBatch
        {
            get { return mtuSize; }
        }

        public void RequestMissing(int lostCount)
        {
            // Up to 50 missing IDs are fetched, along with the head and tail IDs of the vacancy
            // range that every request passes on.
            ulong vacantHeadID;
            ulong vacantTailID;
            //获取入口参数
            List<ulong> vacancy = this.circleBufferForSend.GetVacancyIDs(50, out vacantHeadID, out vacantTailID);
            // With exactly one gap, a new gap is requested at once; the same gap is requested
            // again only after 2000 more losses, so with lostCount 500 it is re-sent on the fourth
            // repeated call. Zero or several gaps take the batching branch.
            if (vacancy.Count == 1)   //只有一个
            {
                ulong singleID = vacancy[0];
                if (singleID == this.lastVacantFragID)
                {
                    this.rttLostCount += lostCount;
                    if (this.rttLostCount >= 2000)
                    {
                        this.client.SendPublicControlCommand(vacantHeadID, vacantTailID, vacancy.ToArray(), true);
                        this.rttLostCount = 0;
                    }
                }
                else
                {
                    this.lastVacantFragID = vacancy[0];
                    this.rttLostCount = 0;
                    this.client.SendPublicControlCommand(vacantHeadID, vacantTailID, vacancy.ToArray(), true);
                }
            }
            else
            {
                //change mtu
                this.accTimes += lostCount;
                // Both counters grow by the same amount: delTimes drives batch actions and
                // accTimes drives tuning.
                this.delTimes += lostCount;
                // delTimes is cleared only in the resend branch, so after a descending request the
                // next call usually goes straight to a resend.
                if (this.delTimes >= this.mtuSize)
                {
                    if (isLoseMark) //重传
                    {
                        //ReqResentVacancyIDs                       
                        this.client.SendPublicControlCommand(vacantHeadID, vacantTailID, vacancy.ToArray(), true);
                        // Records this batch's size for OptimizeMtuSize.
                        this.loseIDArr.Add(vacancy);
                        this.loseIDCount += vacancy.Count;
                        this.loseBatchCount++;
                        this.delTimes = 0;
                    }
                    else //丢弃
                    {
                        List<ulong> disVacancy = this.circleBufferForSend.GetDescendingVacancyIDs(50, out vacantHeadID, out vacantTailID);
                        if (disVacancy.Count > 0)
                        {
                            // The descending list is sent with flag false, and only when it is not
                            // empty.
                            this.client.SendPublicControlCommand(vacantHeadID, vacantTailID, disVacancy.ToArray(), false);
                        }
                    }
                    this.isLoseMark = !this.isLoseMark;
                }

                // Retunes, then clears all window statistics so the next window starts from zero.
                if (this.accTimes >= 2000)
                {
                    this.OptimizeMtuSize();
                    this.accTimes = 0;
                    this.loseIDCount = 0;
                    this.loseBatchCount = 0;

                    this.loseIDArr.Clear();
                }
            }
        }

        private void OptimizeMtuSize()
        {
            // Fewer than two batches in the window leaves mtuSize unchanged.
            if(this.loseBatchCount <= 1)
                return;
            // The rate is the average IDs per batch divided by 2.5, clamped to 0.9..1.2: 15 IDs
            // over 3 batches gives 2.0, clamped to 1.2, so 80 becomes 96; 8 IDs over 4 batches
            // gives 0.8, clamped to 0.9, so 80 becomes 72.
            float changeRate = (float)this.loseIDCount / ((float)this.loseBatchCount * 2.5f);
            if (changeRate < 0.9f)
            {
                changeRate = 0.9f;
            }
            if(changeRate > 1.2f)
            {
                changeRate = 1.2f;
            }
            //===========Limit mtuSize
            this.mtuSize = (int)(changeRate * this.mtuSize);
            // minValueLimit acts as the upper cap and mxnValueLimit as the lower floor; defaults
            // are 1000 and 10.
            int minValueLimit = 1000;
            int mxnValueLimit = 10;
            // Without a monitor the defaults hold. A speed below HighTransmissionSpeed raises the
            // floor to 40; a speed above three times it lowers the cap to 100.
            if(monitor != null)
            {
                if(monitor.TransmissionSpeed < NackSender.HighTransmissionSpeed)
                {
                    mxnValueLimit = 40;
                }
                if(monitor.TransmissionSpeed > NackSender.HighTransmissionSpeed * 3)    
                {
                    minValueLimit = 100;
                }
            }
            // The cap is applied before the floor; the cap is never below 100 and the floor never
            // above 40, so they cannot conflict.
            if (this.mtuSize > minValueLimit)
            {
                this.mtuSize = minValueLimit;
            }
            if (this.mtuSize < mxnValueLimit)
            {
                this.mtuSize = mxnValueLimit;
            }
        }

        #region Other

        public long Capacity
        {
            get { return this.circleBufferForSend.Capacity; }
        }

        #endregion

        #region 状态机

        /// <summary>
        /// The monitor is optional and only affects the bounds used in OptimizeMtuSize.
        /// </summary>
        public void SetMonitor(NetworkMonitor networkMonitor)
        {
            this.monitor = networkMonitor;
        }

        #endregion
    }
}
