/*
 * Measures how evenly frames arrive and grows or shrinks a circular frame queue to match. The
 * caller stamps each arrival with RecordFrameArrival, moves frames in and out with EnqueueFrame
 * and TryDequeueFrame, and calls AdjustBufferSize now and then. Each adjustment uses only the
 * arrivals stamped since the previous call. It turns their gaps into a mean absolute deviation in
 * milliseconds, maps that to a target capacity, and moves the queue toward it in capped steps.
 * BufferDepthChanged reports each resize.
 */
using System;
using System.Collections.Generic;
using ESBasic;
using ESBasic.ObjectManagement;

namespace AdaptiveBuffering
{
    class AdaptiveBuffer : BufferDepth.IBufferDepthSource
    {
        private string ownerId;
        private int frameCountInPackage = 20;       //frames in one message package
        private int minBufferSize = 30;
        private int maxBufferSize = 800;
        private List<DateTime> arrivalTimes = new List<DateTime>(100);
        /// <summary>
        /// Fewer arrivals than this in one detection window forces the maximum size; the
        /// constructor computes it.
        /// </summary>
        private int minArrivalCount = 0;

        private CircleQueue<byte[]> frameQueue; //每一帧是一个元素，元素是一帧压缩图像

        /// <summary>
        /// 音视频缓冲区的深度发生变化：（id，size，count）
        /// </summary>
        public event CbGeneric<string, int, int> BufferDepthChanged;



        /// <summary>
        /// 视频是20帧，音频10帧
        /// </summary>
        /// <param name="id">用户ＩＤ</param>
        /// <param name="_frameCountInPackage">一个批次的帧的数量(视频20，音频10)</param>
        /// <param name="detectSpanInSecs"></param>
        public AdaptiveBuffer(string id, int _frameCountInPackage,int detectSpanInSecs)
        {
            this.ownerId = id;
            this.frameCountInPackage = _frameCountInPackage;
            // Starts at three times the minimum, 90 slots, not at the minimum itself.
            this.frameQueue = new CircleQueue<byte[]>(minBufferSize * 3);
            // For example, a 10-second span with 20 frames per package gives 0.6 * 10 * 1000 / 200
            // = 30 arrivals.
            this.minArrivalCount = (int)(0.6 * detectSpanInSecs * 1000.0 / (10 * frameCountInPackage)); //600ms count packets || 10 represent 10ms
        }

        public int Count
        {
            get { return this.frameQueue.Count; }
        }

        public int Size
        {
            get { return this.frameQueue.Size; }
        }

        public void RecordFrameArrival()
        {
            this.arrivalTimes.Add(System.DateTime.Now);//把帧的到达时间记录下来，判断网路状况
        }

        public void EnqueueFrame(byte[] frame)
        {
            this.frameQueue.Enqueue(frame);
        }

        public bool TryDequeueFrame(out byte[] frame)
        {
            return this.frameQueue.Dequeue(out frame);
        }

        public void AdjustBufferSize()
        {
            List<System.DateTime> list = this.arrivalTimes;
            // Swaps in a fresh list first, so the next window starts empty whatever this call
            // decides.
            this.arrivalTimes = new System.Collections.Generic.List<System.DateTime>(100);
            if (list.Count == 0)
            {
                return;
            }
            // Too few arrivals in the window means a slow or stalled stream, so the buffer heads
            // to its largest size.
            if (list.Count < this.minArrivalCount)
            {
                this.ChangeBufferSize(this.maxBufferSize);
                return;
            }
            System.Collections.Generic.List<int> list2 = new System.Collections.Generic.List<int>(100);
            for (int i = 1; i < list.Count; i++)
            {
                System.TimeSpan timeSpan = list[i] - list[i - 1];
                list2.Add((int)timeSpan.TotalMilliseconds);
            }
            int num = this.GetMeanDeviation(list2);
            if (num <= 20)
            {
                this.ChangeBufferSize(this.minBufferSize);
                return;
            }
            if (num <= 200)
            {
                // Scales linearly across deviations from 20 to 200 ms. A deviation of 120 gives 30
                // + 770 * 100 / 200 = 415.
                int num2 = this.minBufferSize + (this.maxBufferSize - this.minBufferSize) * (num - 20) / 200;
                this.ChangeBufferSize(num2);
                return;
            }
            this.ChangeBufferSize(this.maxBufferSize);
        }

        private void ChangeBufferSize(int targetSize)
        {
            if (targetSize == this.Size)
            {
                return;
            }
            // One call never jumps straight to the target. Growth is capped at 50% of the current
            // size and shrinking at 20%.
            int num = System.Math.Abs(targetSize - this.frameQueue.Size);//abs表示求绝对值函数
            int num2 = (targetSize > this.frameQueue.Size) ? 1 : (-1);
            float num3 = (num2 > 0) ? 0.5f : 0.2f;
            int num4 = (int)(this.frameQueue.Size * num3);
            if (num4 < num)
            {
                num = num4;
            }
            targetSize = this.frameQueue.Size + num2 * num;
            // Rounds down to a multiple of 5. From 90 toward 800 the cap is 45, giving 135; from
            // 90 toward 30 the cap is 18, giving 72, then 70.
            targetSize = targetSize / 5 * 5;
            this.frameQueue.ChangeSize(targetSize);
            if (this.BufferDepthChanged != null)
            {
                this.BufferDepthChanged(this.ownerId, targetSize, this.Count);
            }
        }

        /// <summary>
        /// Returns the integer mean absolute deviation of the gaps, using integer division in both
        /// passes. The list must not be empty.
        /// </summary>
        private int GetMeanDeviation(System.Collections.Generic.List<int> intervals)
        {
            int num = 0;
            for (int i = 0; i < intervals.Count; i++)
            {
                num += intervals[i];
            }
            int num2 = num / intervals.Count;
            int num3 = 0;
            for (int i = 0; i < intervals.Count; i++)
            {
                num3 += System.Math.Abs(intervals[i] - num2);
            }
            return num3 / intervals.Count;
        }
    }
}
