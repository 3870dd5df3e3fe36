using System;
using System.Collections.Generic;

using ESBasic;
using SOLTADEX.Passive;
using Camera.Streaming;

namespace StreamQualityControl
{
    internal class QualityController
    {
        private CameraSession session;

        private bool active;

        public void SetSession(CameraSession cameraSession)
        {
            session = cameraSession;
        }

        public void Subscribe(CameraSession cameraSession)
        {
            session = cameraSession;

            session.AddStatusChanged(OnStatusChanged);

            session.AddGuestPresenceChanged(OnGuestPresenceChanged);
        }

        private void OnGuestPresenceChanged(string guestId, bool present)
        {
            active = present;
        }

        private void OnStatusChanged(int captureRate, int encodeRate)
        {
            // 采集码率
            if (!active || captureRate == 0 || !session.OutputVideo)
            {
                return;
            }

            int self = session.IsReadyForStreaming() ? 1 : 0;
            List<String> guests = session.GetGuests();

            // Acts only when exactly one guest remains besides this session: an empty list, or
            // more than one other guest, leaves the rate alone.
            if (guests.Count == 0 || guests.Count - self > 1)
            {
                return;
            }

            bool single = guests.Count == 1;

            // A lone guest that is this session itself means no remote viewer, so nothing is
            // adjusted.
            bool onlySelf = single && session.IsReadyForStreaming();

            if (onlySelf)
            {
                return;
            }

            // 编码码率是采集码率的百分比
            int percent = encodeRate * 100 / captureRate;

            bool tooLow = percent <= 2; // 0% ~ 2%

            if (tooLow)
            {
                AdjustFrameRate(-1);
                return;
            }

            // Between 3 percent and this option's threshold the rate is left unchanged; only above
            // it does the rate rise.
            bool withinLimit = percent <= AdvancedOptions.DefaultOption.FdPercent4DEQ;

            if (withinLimit)
            {
                return;
            }

            AdjustFrameRate(1);
        }

        public bool GetActive()
        {
            return active;
        }

        public void SetActive(bool value)
        {
            active = value;
        }

        private void AdjustFrameRate(int step)
        {
            const int lowFrameRate = 4;

            if (step == 0)
            {
                return;
            }

            // Increases are capped at 3 per call, and at 2 while the rate is at or below 4.
            if (step > 0)
            {
                if (step > 3)
                {
                    step = 3;
                }

                if (session.GetFrameRate() <= lowFrameRate && step > 2)
                {
                    step = 2;
                }
            }
            else
            {
                if (step < -2)
                {
                    step = -2;
                }

                // At or below 4 a decrease is forced to exactly -1, whatever step was asked for.
                if (session.GetFrameRate() <= lowFrameRate)
                {
                    step = -1;
                }
            }

            ApplyFrameRate(session.GetFrameRate() + step);
        }

        private void ApplyFrameRate(int frameRate)
        {
            // Final result always stays within 4 to 20, so 19 + 3 becomes 20.
            if (frameRate > 20)
            {
                frameRate = 20;
            }

            if (frameRate < 4)
            {
                frameRate = 4;
            }

            session.SetFrameRate(frameRate);
        }
    }
}
