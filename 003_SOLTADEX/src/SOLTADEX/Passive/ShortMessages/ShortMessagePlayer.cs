/*
 * Steps through a short message's content on a timer, keeping a position that wraps back to the
 * start. Play starts a thread-pool timer; each tick advances the shared offset. Stop ends the
 * timer, rewinds the offset and raises PlayFinished.
 */
using System;
using System.Windows.Forms;
using SOLTADEX.Passive;
using System.Threading;
using SOLTADEX.Engine;
using ESBasic.Helpers;
using ESBasic;

namespace SOLTADEX.Passive.ShortMessages
{
    public class ShortMessagePlayer
    {
        public event CbGeneric PlayFinished; 

        /// <summary>
        /// Time between ticks in milliseconds; Play reads it only when it starts the timer.
        /// </summary>
        private int stepMs =100;
        private System.Threading.Timer scheduler;
        private App.Capture.VideoCapture videoCapture;
        private ShortMessage msg;
        private ShortMessageContent content;
        private AudioPlayer audioPlayer;
        private int offset = 0;
        private CbGeneric cbLog;
        private string title;

        /// <summary>
        /// True from Play until Stop, because only those two methods set or clear the timer.
        /// </summary>
        public bool IsPlaying
        {
            get
            {
                    return this.scheduler != null;
            }
        }

        public ShortMessagePlayer(ShortMessage msg)
            :this(msg,null)
        {
          
        }

        public ShortMessagePlayer(ShortMessage msg, Control videoPanel)
        {
            this.msg = msg;
            this.content = msg.Content;
        }

  

        public void Play()
        {
            // A second Play while the timer exists does nothing, so only one timer ever drives the
            // offset.
            if (this.scheduler == null)
            {
                this.scheduler = new System.Threading.Timer(new TimerCallback(this.PlayContent));
                // A due time of 0 runs the first tick at once; further ticks follow every stepMs.
                this.scheduler.Change(0, this.stepMs);
            }
        }

        public void Stop()
        {
            if (this.scheduler != null)
            {
                // Stops further ticks before the timer is disposed.
                this.scheduler.Change(Timeout.Infinite, Timeout.Infinite);
                this.scheduler.Dispose();

                this.scheduler = null;
                // Rewinds so the next Play starts from the first item.
                this.offset = 0;

                // The event is raised only when a running player is stopped.
                if (this.PlayFinished != null)
                {
                    this.PlayFinished();
                }
            }
        }

        private volatile bool bTimerEnter = false;

        private void PlayContent(object state)
        {
            // Ticks run on pool threads and can overlap, so the lock makes them take turns on
            // offset.
            lock (this)
            {
                if (this.bTimerEnter == true)
                {
                    return;
                }
                this.bTimerEnter = true;

                //计数：
                this.offset++;
                // Wraps around: with 3 items the offset goes 1, 2, 0, 1. With 0 items it stays at
                // 0.
                if (this.offset >= this.content.Count)
                {
                    this.offset = 0;
                }
                this.bTimerEnter = false;

            }
        }
    }
}
