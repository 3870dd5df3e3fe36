/*
 * Stores items by an unbounded ulong sequence number in a fixed array, mapping number n to slot (n
 * - zeroIndex) modulo the array length. startPos and maxPos bound the live range, and null marks
 * an empty slot. SetAt writes an item and raises maxPos, GetAt and Contains read within the range,
 * and SaveData moves startPos and the slot cursor currentPos past leading empty slots. Change
 * handlers are combined into one delegate under a lock.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Diagnostics;

namespace RingBuffering
{
    /// <summary>
    /// 消息队列
    /// </summary>
    /// <typeparam name="T"></typeparam>
    internal class RingBuffer<T> where T : class
    {
        private object thisLock =new object();

        private T[] buffer;
        private int currentPos;
        private ulong startPos;
        private ulong maxPos;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private ESBasic.CbGeneric mChanged;

        /// <summary>
        /// 添加变化处理器。
        /// </summary>
        public void AddChangeHandler(ESBasic.CbGeneric handler)
        {
            lock (this)
            {
                mChanged = (ESBasic.CbGeneric)System.Delegate.Combine(mChanged, handler);
            }
        }

        /// <summary>
        /// 移除变化处理器。
        /// </summary>
        public void RemoveChangeHandler(ESBasic.CbGeneric handler)
        {
            lock (this)
            {
                mChanged = (ESBasic.CbGeneric)System.Delegate.Remove(mChanged, handler);
            }
        }

        /// <summary>
        /// 队列最小的数据的索引
        /// </summary>
        /// <returns></returns>
        public ulong GetOldestIndex()
        {
            return startPos;
        }

        /// <summary>
        /// 队列最大的数据的索引
        /// </summary>
        /// <returns></returns>
        public ulong GetNewestIndex()
        {
            return maxPos;
        }

        /// <summary>
        /// 内部buffer的长度
        /// </summary>
        /// <returns></returns>
        public long GetCapacity()
        {
            return buffer.Length;
        }

        /// <summary>
        /// 队列的元素总数
        /// </summary>
        /// <returns></returns>
        public int CountFilled()
        {
            int len = 0;
            ulong i = startPos;
            while (i <= maxPos)
            {
                // Walks every index from startPos to maxPos, so the cost grows with the span of
                // indices, not with the capacity.
                ulong pos = (i - this.zeroIndex) % (ulong)this.buffer.Length;
                bool isEmpty = this.buffer[pos] == null;
                if (!isEmpty)
                {
                    len++;
                }

                i++;
            }

            return len;
        }

        /// <summary>
        /// 设置索引为n的数据。
        /// </summary>
        /// <param name="n"></param>
        /// <returns></returns>
        public void SetAt(ulong n, T obj)
        {
            lock (this.thisLock)
            {
                // Example: with zeroIndex 100 and capacity 8, n = 105 maps to slot 5, and n = 109
                // maps to slot 1, replacing whatever index 101 stored there.
                ulong pos = (n - this.zeroIndex) % (ulong)this.buffer.Length;
                this.buffer[pos] = obj;
                // maxPos only grows, so writing an index below startPos still fills its slot but
                // leaves the range unchanged.
                if (n > this.maxPos)
                {
                    this.maxPos = n;
                }
            }
        }

        /// <summary>
        /// 跳过队首的空位置，直到遇到有数据的位置或队列为空。
        /// </summary>
        /// <returns></returns>
        private void SaveData()
        {
            // Stops at the first filled slot, or once startPos passes maxPos, which means the
            // queue is empty. currentPos must advance in step with startPos, or PeekHead stops
            // returning the oldest item.
            while ((this.startPos <= this.maxPos) && (this.buffer[this.currentPos] == null))
            {
                this.currentPos = (this.currentPos + 1) % this.buffer.Length;
                this.startPos++;
            }
        }

        /// <summary>
        /// 返回索引为n的数据。
        /// </summary>
        /// <param name="n"></param>
        /// <returns></returns>
        public T GetAt(ulong n)
        {
            // Indices outside startPos..maxPos return null, the same value as an empty slot inside
            // the range.
            if ((n > this.maxPos)||(n<this.startPos))
            {
                return null;
            }

            //计算后的偏移
            ulong pos = (n - this.zeroIndex) % (ulong)this.buffer.Length;
            return this.buffer[pos];
        }

        /// <summary>
        /// 判断某个索引是否有数据
        /// </summary>
        /// <returns></returns>
        public bool Contains(ulong n)
        {
            if (n > this.maxPos)
            {
                return false;
            }
            if (n < this.startPos)
            {
                return false;
            }

            //计算后的偏移
            ulong pos = (n - this.zeroIndex) % (ulong)this.buffer.Length;
            return this.buffer[pos] != null;
        }

        /// <summary>
        /// 索引为0处对应数据队列的位置
        /// </summary>
        private ulong zeroIndex;
        
        /// <summary>
        /// 返回当前位置的数据。
        /// </summary>
        /// <returns></returns>
        public T PeekHead()
        {
            // Reads the slot at currentPos without a range check, returning null when the head
            // slot is empty.
            return this.buffer[this.currentPos];
        }

        /// <summary>
        /// 判断某个索引是否合理地能组成消息队列（长度允许）
        /// </summary>
        /// <returns></returns>
        public bool CanBeFeedBack(int n)
        {
            // Example: capacity 10, startPos 4 and maxPos 10 give a span of 6, and with n = 3 the
            // test is 6 >= 6, which is true.
            return ((int)(maxPos - startPos) >= buffer.Length - 1 - n);
        }


    }
}
