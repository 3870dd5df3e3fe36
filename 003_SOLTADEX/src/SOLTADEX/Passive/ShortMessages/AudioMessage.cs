/*
 * Serializable record of one voice short message: a numeric ID, the creator's login, its duration
 * in milliseconds, its captured frames and a free-form tag. The player signals playback progress
 * only through the internal Invoke methods. Each of those methods checks for subscribers and
 * catches any exception a handler throws, logging it with DebugHelper so it does not reach the
 * player.
 */
using System;
using System.Collections.Generic;
using System.Windows.Threading;

using ESBasic;
using ESBasic.Helpers;
using ESBasic.ObjectManagement.Managers;
using SOLTADEX.Passive.File;

namespace SOLTADEX.Passive.ShortMessages
{
    //语音短消息记录
    [Serializable]
    public class AudioMessage
    {
        public event CbGeneric<AudioMessage> PlayStarted;
        public event CbGeneric<AudioMessage> PlayFinished;
        public event CbGeneric<AudioMessage> PlayInterrupted;
        
        private int id;
        private string creatorID; //创建者登录号
        /// <summary>
        /// Set by StopCapture from the time elapsed since the first captured frame.
        /// </summary>
        private int spanInMSecs;//语音时长
        /// <summary>
        /// Frames in capture order; the constructor and setter store the given list reference.
        /// </summary>
        private List<byte[]> audioList;
        private string tag;
        public AudioMessage()
        { }

        public AudioMessage(int id, string creator, int span, List<byte[]> audio)
        {
            this.id = id;
            this.creatorID = creator;
            this.spanInMSecs = span;
            // The list is kept as passed in, so later changes to it by the caller show up here.
            this.audioList = audio;
        }

        public int ID
        {
            get { return id; }
            set { this.id = value; }
        }

        public string CreatorID
        {
            get { return creatorID; }
            set { this.creatorID = value; }
        }

        public int SpanInMSecs
        {
            get { return spanInMSecs; }
            set { this.spanInMSecs = value; }
        }

        public List<byte[]> AudioList
        {
            get { return audioList; }
            set { this.audioList = value; }
        }

        public string Tag
        {
            get { return tag; }
            set { this.tag = value; }
        }

        /// <summary>
        /// Built from the creator and the current time, e.g. creator "abc" gives "abc" followed by
        /// yyyyMMdd_HHmmss_fff. It ignores id and changes with each call; two calls within the same
        /// millisecond return the same value.
        /// </summary>
        public string GetUniqueID()
        {
            return creatorID + System.DateTime.Now.ToString("yyyyMMdd_HHmmss_fff");
        }

        internal void InvokePlayStarted()
        {
            try
            {
                if (this.PlayStarted != null)
                {
                    this.PlayStarted(this);
                }
            }
            catch (System.Exception ee)
            {
                // When a handler throws, any handlers after it in the invocation list are skipped.
                DebugHelper.WriteLine(ee.ToString());
            }
        }

        internal void InvokePlayFinished()
        {
            try
            {
                if (this.PlayFinished != null)
                {
                    this.PlayFinished(this);
                }
            }
            catch (System.Exception ee)
            {
                DebugHelper.WriteLine(ee.ToString());
            }
        }

        internal void InvokePlayInterrupted()
        {
            try
            {
                if (this.PlayInterrupted != null)
                {
                    this.PlayInterrupted(this);
                }
            }
            catch (System.Exception ee)
            {
                DebugHelper.WriteLine(ee.ToString());
            }
        }

    }
}
