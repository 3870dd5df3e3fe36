/*
 * Describes a recorded voice message: the creator's ID, a numeric ID, its length in milliseconds
 * and the list of audio frames, plus three playback events. Subscribers attach to PlayStarted,
 * PlayFinished and PlayInterrupted through lock-free accessors. The internal Raise methods let
 * code in the same assembly call those subscribers, passing this message as the argument.
 * GetUniqueID joins CreatorID and ID into a single key, and Tag carries caller-defined text.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace SOLTADEX.Passive.ShortMessages
{
    [Serializable]
    public class AudioMessage
    {
        /// <summary>
        /// 音频播放开始回调对象
        /// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private ESBasic.CbGeneric<AudioMessage> onPlayStarted;

        /// <summary>
        /// Add and remove use a compare-and-swap loop. Each pass reads the current delegate, builds
        /// a combined or reduced copy, and stores it only if the field still holds the value it
        /// read. If another thread changed the field in the meantime, the loop retries, so
        /// concurrent subscriptions are not lost and no lock is taken.
        /// </summary>
        public event ESBasic.CbGeneric<AudioMessage> PlayStarted
        {
            add
            {
                ESBasic.CbGeneric<AudioMessage> oldHandler;
                ESBasic.CbGeneric<AudioMessage> newHandler;
                do
                {
                    oldHandler = this.onPlayStarted;
                    // Delegate.Combine returns a new delegate and accepts a null first argument,
                    // so the first subscriber simply becomes the stored value.
                    newHandler = (ESBasic.CbGeneric<AudioMessage>)Delegate.Combine(oldHandler, value);
                }
                while (Interlocked.CompareExchange<ESBasic.CbGeneric<AudioMessage>>(ref this.onPlayStarted, newHandler, oldHandler) != oldHandler);
            }
            remove
            {
                ESBasic.CbGeneric<AudioMessage> oldHandler;
                ESBasic.CbGeneric<AudioMessage> newHandler;
                do
                {
                    oldHandler = this.onPlayStarted;
                    // Removing a handler that was never added leaves the list unchanged. Removing
                    // the last handler yields null, which the Raise methods treat as having no
                    // subscribers.
                    newHandler = (ESBasic.CbGeneric<AudioMessage>)Delegate.Remove(oldHandler, value);
                }
                while (Interlocked.CompareExchange<ESBasic.CbGeneric<AudioMessage>>(ref this.onPlayStarted, newHandler, oldHandler) != oldHandler);
            }
        }
		/// <summary>
        /// 音频播放结束回调对象
        /// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private ESBasic.CbGeneric<AudioMessage> onPlayFinished;

        /// <summary>
        /// Uses the same compare-and-swap pattern as PlayStarted, applied to the onPlayFinished
        /// field.
        /// </summary>
        public event ESBasic.CbGeneric<AudioMessage> PlayFinished
        {
            add
            {
                ESBasic.CbGeneric<AudioMessage> oldHandler;
                ESBasic.CbGeneric<AudioMessage> newHandler;
                do
                {
                    oldHandler = this.onPlayFinished;
                    newHandler = (ESBasic.CbGeneric<AudioMessage>)Delegate.Combine(oldHandler, value);
                }
                while (Interlocked.CompareExchange<ESBasic.CbGeneric<AudioMessage>>(ref this.onPlayFinished, newHandler, oldHandler) != oldHandler);
            }
            remove
            {
                ESBasic.CbGeneric<AudioMessage> oldHandler;
                ESBasic.CbGeneric<AudioMessage> newHandler;
                do
                {
                    oldHandler = this.onPlayFinished;
                    newHandler = (ESBasic.CbGeneric<AudioMessage>)Delegate.Remove(oldHandler, value);
                }
                while (Interlocked.CompareExchange<ESBasic.CbGeneric<AudioMessage>>(ref this.onPlayFinished, newHandler, oldHandler) != oldHandler);
            }
        }
		/// <summary>
        /// 音频播放被打断的回调对象
        /// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private ESBasic.CbGeneric<AudioMessage> onPlayInterrupted;

        /// <summary>
        /// Uses the same compare-and-swap pattern as PlayStarted, applied to the onPlayInterrupted
        /// field.
        /// </summary>
        public event ESBasic.CbGeneric<AudioMessage> PlayInterrupted
        {
            add
            {
                ESBasic.CbGeneric<AudioMessage> oldHandler;
                ESBasic.CbGeneric<AudioMessage> newHandler;
                do
                {
                    oldHandler = this.onPlayInterrupted;
                    newHandler = (ESBasic.CbGeneric<AudioMessage>)Delegate.Combine(oldHandler, value);
                }
                while (Interlocked.CompareExchange<ESBasic.CbGeneric<AudioMessage>>(ref this.onPlayInterrupted, newHandler, oldHandler) != oldHandler);
            }
            remove
            {
                ESBasic.CbGeneric<AudioMessage> oldHandler;
                ESBasic.CbGeneric<AudioMessage> newHandler;
                do
                {
                    oldHandler = this.onPlayInterrupted;
                    newHandler = (ESBasic.CbGeneric<AudioMessage>)Delegate.Remove(oldHandler, value);
                }
                while (Interlocked.CompareExchange<ESBasic.CbGeneric<AudioMessage>>(ref this.onPlayInterrupted, newHandler, oldHandler) != oldHandler);
            }
        }

        /// <summary>
        /// Stores the arguments exactly as given, with no checks, so null or empty values pass
        /// through. The audio list is kept by reference, so later changes made by the caller are
        /// visible here.
        /// </summary>
        public AudioMessage(int id, string creator, int span, List<byte[]> audio)
        {
            this.ID = id; 
            this.CreatorID = creator;
            this.SpanInMSecs = span;
            this.AudioList = audio;
        }
		/// <summary>
        /// 音频消息ID，同一个creator下唯一
        /// </summary>
        public int ID
        { get; set; }
		/// <summary>
        /// 创建者ID
        /// </summary>
        public string CreatorID
        { get; set; }
		/// <summary>
        /// 语音播放时长，以毫秒为单位
        /// </summary>
        public int SpanInMSecs
        { get; set; }
		/// <summary>
        /// 音频帧列表
        /// </summary>
        public List<byte[]> AudioList
        { get; set; }

        /// <summary>
        /// Invokes each attached handler in order, passing this message; when none are attached it
        /// does nothing. An exception thrown by a handler reaches the caller and skips the handlers
        /// after it.
        /// </summary>
        internal void RaisePlayStarted()
        {
            if (this.onPlayStarted != null)
            {
                this.onPlayStarted(this);
            }
        }

        /// <summary>
        /// Notifies PlayFinished subscribers in the same way as RaisePlayStarted.
        /// </summary>
        internal void RaisePlayFinished()
        {
            if (this.onPlayFinished != null)
            {
                this.onPlayFinished(this);
            }
        }

        /// <summary>
        /// Notifies PlayInterrupted subscribers in the same way as RaisePlayStarted.
        /// </summary>
        internal void RaisePlayInterrupted()
        {
            if (this.onPlayInterrupted != null)
            {
                this.onPlayInterrupted(this);
            }
        }
		/// <summary>
        /// 获取唯一标记。唯一性由creator和ID共同保证
        /// </summary>
        public String GetUniqueID()
        {
            // For example, creator "u1" with ID 7 gives "u1-7", so an ID only needs to be unique
            // within one creator.
            return this.CreatorID + "-" + this.ID.ToString();
        }
        /// <summary>
        /// 标签
        /// </summary>
        public String Tag
        {
            // Caller-defined text that no logic in this class reads or sets.
            get;
            set;
        }
    }
}
