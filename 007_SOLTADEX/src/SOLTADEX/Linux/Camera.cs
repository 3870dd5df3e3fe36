using System;
using System.Drawing;

namespace SOLTADEX.Linux
{
    /// <summary>
    /// The sizes a camera offers, as the native capture library lists them.
    /// </summary>
    public static class Camera
    {
        private static CameraCapacity[] GetCapacities(int cameraIndex)
        {
            CameraCapacity[] capacities = new CameraCapacity[32];
            int count = capacities.Length;
            if (!CameraCapture.NativeVideoCapture.GetCameraCapacity(cameraIndex, capacities, ref count))
            {
                count = 0;
            }
            Array.Resize(ref capacities, count);
            return capacities;
        }

        /// <summary>
        /// Cameras are numbered from 0; each one lists the sizes it offers.
        /// </summary>
        public static int GetCameraCount()
        {
            int count = 0;
            while (GetCapacities(count).Length > 0)
            {
                count++;
            }
            return count;
        }

        /// <summary>
        /// As the Windows camera does it: a camera that exists is opened and started at its first
        /// size, and one that will not start counts as in use.
        /// </summary>
        public static SOLTADEX.Passive.DeviceState GetCameraState(int cameraIndex)
        {
            if (cameraIndex < 0 || cameraIndex >= GetCameraCount())
            {
                return SOLTADEX.Passive.DeviceState.NotExist;
            }
            CameraCapacity first = GetCapacities(cameraIndex)[0];
            CameraCapture.NativeVideoCapture capture = new CameraCapture.NativeVideoCapture();
            bool started = capture.Initialize(cameraIndex, new Size(first.Width, first.Height), first.FrameRate) == CaptureModel.CaptureStatus.Succeed && capture.Start();
            capture.Stop();
            capture.Close();
            return started ? SOLTADEX.Passive.DeviceState.Normal : SOLTADEX.Passive.DeviceState.InUsing;
        }

        public static bool Support(int cameraIndex, Size videoSize, out int fps)
        {
            fps = 0;
            foreach (CameraCapacity capacity in GetCapacities(cameraIndex))
            {
                if (capacity.Width == videoSize.Width && capacity.Height == videoSize.Height)
                {
                    fps = capacity.FrameRate;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The offered size whose width plus height is nearest the target (the smaller one on a tie);
        /// 640x480 when the camera lists none.
        /// </summary>
        public static Size MatchCameraVideoSize2(int cameraIndex, int targetSizeSum)
        {
            Size best = new Size(640, 480);
            int bestDiff = int.MaxValue;
            foreach (CameraCapacity capacity in GetCapacities(cameraIndex))
            {
                int diff = Math.Abs(capacity.Width + capacity.Height - targetSizeSum);
                if (diff < bestDiff || (diff == bestDiff && capacity.Width + capacity.Height < best.Width + best.Height))
                {
                    best = new Size(capacity.Width, capacity.Height);
                    bestDiff = diff;
                }
            }
            return best;
        }
    }
}
