/*
 * Reads the capture formats that a DirectShow stream configuration reports and reduces them to one
 * resolution and frame rate per distinct size. GetCapabilities asks for the count and structure
 * size, checks both, builds one entry per index through the constructor, and keeps the first entry
 * seen for each resolution.
 */
namespace VideoCapabilities
{
    using SOLTADEX.Engine.Video.DShow.Core;
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Runtime.InteropServices;

    internal class VideoCapability
    {
        public readonly Size Resolution;
        public readonly int FrameRate;

        /// <summary>
        /// Leaves Resolution empty and FrameRate zero.
        /// </summary>
        internal VideoCapability()
        {
        }

        internal VideoCapability(IAMStreamConfig videoStreamConfig, int index)
        {
            x7tB8prteXkD2BFoZ3t.t8d4Iir7qvZGpgd3lGP type = null;
            n.C1N94Io4jhdljqKueyO caps = new n.C1N94Io4jhdljqKueyO();
            try
            {
                int hr = videoStreamConfig.GetStreamCaps(index, out type, caps);
                if (hr != 0)
                {
                    Marshal.ThrowExceptionForHR(hr);
                }
                this.Resolution = caps.MOMuxrMuf;
                // Frame rate is 10,000,000 divided by the reported value, truncated to an int;
                // 333333 gives 30.
                this.FrameRate = (int) (10000000L / (caps.JMfthSdhT));
            }
            finally
            {
                // The media type returned by the call is disposed even when the call fails.
                if (type != null)
                {
                    type.Dispose();
                }
            }
        }

        internal static VideoCapability[] GetCapabilities(IAMStreamConfig videoStreamConfig)
        {
            if (videoStreamConfig == null)
            {
                throw new ArgumentNullException(ResourceStrings.ev("dgBpAGQAZQBvAFMAdAByAGUAYQBtAEMAbwBuAGYAaQBnAA=="));
            }
            int iCount = 0;
            int iSize = 0;
            int hr = videoStreamConfig.GetNumberOfCapabilities(out iCount, out iSize);
            if (hr != 0)
            {
                Marshal.ThrowExceptionForHR(hr);
            }
            if (iCount <= 0)
            {
                throw new NotSupportedException(ResourceStrings.ev("VABoAGkAcwAgAHYAaQBkAGUAbwAgAGQAZQB2AGkAYwBlACAAZABvAGUAcwAgAG4AbwB0ACAAcgBlAHAAbwByAHQAIABjAGEAcABhAGIAaQBsAGkAdABpAGUAcwAuAA=="));
            }
            // The constructor receives capabilities into this managed structure, so a larger size
            // reported by the device could not fit and is rejected.
            if (iSize > Marshal.SizeOf(typeof(n.C1N94Io4jhdljqKueyO)))
            {
                throw new NotSupportedException(ResourceStrings.ev("VQBuAGEAYgBsAGUAIAB0AG8AIAByAGUAdAByAGkAZQB2AGUAIAB2AGkAZABlAG8AIABkAGUAdgBpAGMAZQAgAGMAYQBwAGEAYgBpAGwAaQB0AGkAZQBzAC4AIABUAGgAaQBzACAAdgBpAGQAZQBvACAAZABlAHYAaQBjAGUAIAByAGUAcQB1AGkAcgBlAHMAIABhACAAbABhAHIAZwBlAHIAIABWAGkAZABlAG8AUwB0AHIAZQBhAG0AQwBvAG4AZgBpAGcAQwBhAHAAcwAgAHMAdAByAHUAYwB0AHUAcgBlAC4A"));
            }
            Dictionary<uint, VideoCapability> dictionary = new Dictionary<uint, VideoCapability>();
            for (int i = 0; i < iCount; i++)
            {
                VideoCapability item = new VideoCapability(videoStreamConfig, i);
                // Height fills the upper 16 bits and width the lower; 640x480 gives 31457920, and
                // a later entry of the same size with another frame rate is dropped.
                uint key = (uint) ((item.Resolution.Height << 0x10) | item.Resolution.Width);
                if (!dictionary.ContainsKey(key))
                {
                    dictionary.Add(key, item);
                }
            }
            VideoCapability[] array = new VideoCapability[dictionary.Count];
            dictionary.Values.CopyTo(array, 0);
            return array;
        }
    }
}
