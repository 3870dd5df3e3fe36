using ESBasic;
using ESBasic.Loggers;
using SOLTADEX.Passive;
using SOLTADEX.Passive.Audio;
using SOLTADEX.Passive.OSPlatform;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using CameraCapture;

namespace AudioGating
{
    /// <summary>
    /// Raises or lowers the room's capture quality from the ratio of the two counts passed to
    /// OnQualityChanged, only while arbitration is enabled.
    /// </summary>
    class MeetingAudioGate
    {
        //组件。
        private CameraDevice itv;
        private bool needArbitrate = false;//是否要仲裁。
        
        public void SetRoom(CameraDevice a)
        {
            this.itv = a;
        }


        public void MonitorRoom(CameraDevice a)
        {
            this.itv = a;
            this.itv.AddQualityChanged(this.OnQualityChanged);
            this.itv.AddGuestStateChanged(this.OnGuestStateChanged);
        }


        private void OnGuestStateChanged(string a, bool b)
        {
            this.needArbitrate = b;
        }


        private void OnQualityChanged(int a, int b)
        {
            if (this.needArbitrate == false)
            {
                return;
            }

            // A zero first count would divide by zero in the ratio below, so it returns first.
            if (a == 0 || !this.itv.IsCameraOpen())
            {
                return;
            }

            int self = this.itv.IsSessionActive() ? 1 : 0;
            List<string> guests = this.itv.GetGuests();
            // Acts only when there is at least one guest and at most one besides this side.
            if (guests.Count == 0 || guests.Count - self > 1)
            {
                return;
            }

            if (this.itv.IsSessionActive() && guests.Count == 1)
            {
                return;
            }

            // Integer percentage, e.g. b=3, a=200 gives 300/200 = 1, which steps quality down.
            int num = b * 100 / a;
            if (num <= 2)
            {
                this.AdjustQuality(-1);
                return;
            }

            // Between 3 and the configured threshold, quality is left unchanged.
            if (num <= AdvancedOptions.GetInstance().FdPercent4DEQ)
            {
                return;
            }

            this.AdjustQuality(1);
        }

        public bool IsEnabled()
        {
            return this.needArbitrate;
        }

        /// <summary>
        /// 开启或停止仲裁。
        /// </summary>
        /// <param name="a"></param>
        public void SetEnabled(bool a)
        {
            this.needArbitrate = a;
        }

        /// <summary>
        /// 让当前的设备上升或下降指定量。
        /// </summary>
        /// <param name="a"></param>
        private void AdjustQuality(int a)
        {
            if (a == 0)
            {
                return;
            }

            if (a > 0)
            {
                if (a > 3)
                {
                    a = 3;
                }

                // At quality 4 or below, a raise is capped at 2 steps; above 4 it may be 3.
                if (this.itv.GetCaptureQuality() <= 4 && a > 2)
                {
                    a = 2;//最大提升2档。
                }

                this.ApplyQuality(this.itv.GetCaptureQuality() + a);
                return;
            }

            if (a < -2)
            {
                a = -2;
            }

            // At quality 4 or below, a lowering is always exactly one step.
            if (this.itv.GetCaptureQuality() <= 4)
            {
                a = -1;
            }

            this.ApplyQuality(this.itv.GetCaptureQuality() + a);
        }


        /// <summary>
        /// Keeps the applied quality within 4 to 20, e.g. 3 becomes 4 and 22 becomes 20.
        /// </summary>
        private void ApplyQuality(int a)
        {
            if (a > 20)
            {
                a = 20;
            }

            if (a < 4)
            {
                a = 4;
            }

            this.itv.SetQuality(a);
        }
    }
}
