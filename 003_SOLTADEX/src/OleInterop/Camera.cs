using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.CompilerServices;
using SOLTADEX.Passive;

using System.Management;

namespace OleInterop
{
    internal static class NativeMethods
    {
        [DllImport("ole32.dll")]
        public static extern int CreateBindCtx(int reserved, out System.Runtime.InteropServices.ComTypes.IBindCtx ppbc);
        /// <summary>
        /// pchEaten is in/out: the number of characters of szUserName the parser consumed.
        /// </summary>
        [DllImport("ole32.dll", CharSet = CharSet.Unicode)]
        public static extern int MkParseDisplayName(System.Runtime.InteropServices.ComTypes.IBindCtx pcb, [MarshalAs(UnmanagedType.LPWStr)] string szUserName, ref int pchEaten, out System.Runtime.InteropServices.ComTypes.IMoniker ppmk);
        /// <summary>
        /// Takes raw addresses as 32-bit ints, so it only works where pointers fit in an int.
        /// </summary>
        [DllImport("ntdll.dll", EntryPoint = "memcpy")]
        public static extern int memcpy(int pDest, int pSrc, int ByteLen);

        [DllImport("olepro32.dll")]
        public static extern int OleCreatePropertyFrame(
                                        [In] IntPtr hwndOwner,
                                        [In] int x,
                                        [In] int y,
                                        [In, MarshalAs(UnmanagedType.LPWStr)] string lpszCaption,
                                        [In] int cObjects,
                                        [In, MarshalAs(UnmanagedType.Interface, ArraySubType = UnmanagedType.IUnknown)]
                                    ref object lplpUnk,
                                        [In] int cPages,
                                        [In] IntPtr lpPageClsID,
                                        [In] int lcid,
                                        [In] int dwReserved,
                                        [In] IntPtr lpvReserved);

    }
}

namespace SOLTADEX.Windows
{
    #region Camera

    public static class Camera
    {
        #region Members

        static List<CameraCapability> capabilities;

        static List<Size> commonSizeList;
        #endregion

        static Camera()
        {
            capabilities = new List<CameraCapability>();
            // Standard sizes in ascending order, from 320x240 up to 2560x1440; code that picks a
            // size by position relies on this order.
            commonSizeList = new List<Size>() { new Size(320, 240), new Size(640, 480), new Size(1280, 720), new Size(1920, 1080), new Size(2560, 1440) };
        }

        #region Member Functions

        public static int GetCameraCount()
        {
            return 0;
        }


        public static List<CameraInformation> GetCameras()
        {
            // Returns null rather than an empty list, so callers must check for null before
            // iterating.
            return null;
        }


        public static List<CameraCapability> GetCameraCapability(int cameraDeviceIndex)
        {
            // Returns null for every index, including ones that are out of range.
            return null;
        }

        public static bool Support(int cameraDeviceIndex, Size videoSize)
        {
            int fps;
            if (!Support(cameraDeviceIndex, videoSize, out fps))
            {
                return false;
            }

            // Only a rate of 20000 to 60000 inclusive counts as supported, so the fps reported by
            // the overload below must be on that scale; with the 25 it returns now, this check
            // always fails and the method always returns false.
            if (fps >= 20000 && fps <= 60000)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Currently reports every size as supported and sets fps to 25 whatever the index or size;
        /// the two-argument overload depends on the scale of this value.
        /// </summary>
        public static bool Support(int cameraDeviceIndex, Size videoSize, out int fps)
        {
            fps = 25;
            return true;
        }

        internal static DeviceState GetDeviceState(int a)
        {
            return default(DeviceState);
        }

        public static DeviceState GetCameraState(int cameraDeviceIndex)
        {
            return default(DeviceState);
        }

        internal static Guid GetCameraGuid(int deviceIndex)
        {
            return default(Guid);
        }

        /// <summary>
        /// Treats every format GUID as known.
        /// </summary>
        internal static bool IsKnownFormat(Guid a)
        {
            return true;
        }

        internal static Guid GetFormatGuid(int a, Size b, int c)
        {
            return default(Guid);
        }

        public static bool SupportOutputFormat(int deviceIndex, Guid format, Size videoSize, int minFPS)
        {
            return true;
        }

        public static int GetFirstValidCamera()
        {
            return 0;
        }

        /// <summary>
        /// Returns an empty Size (0 x 0) whatever the target sum, so callers should treat zero
        /// width as no match.
        /// </summary>
        public static Size MatchCameraVideoSize2(int cameraIndex, int targetSizeSum)
        {
            return default(Size);
        }

        #endregion

        private sealed class SizeFilter
        {
            public Size obj;

            public SizeFilter()
            {
            }

            internal bool Matches(CameraCapability cap)
            {
                return true;
            }
        }
    }


    #endregion
}
