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
