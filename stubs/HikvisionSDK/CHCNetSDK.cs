// A plain stand-in for the IP camera's device SDK (CHCNetSDK and its player PlayCtrl) that 006's
// Hikvision source uses; the camera is a device and is not rebuilt. Only the members that the
// source calls. A login succeeds only when the address points at this machine. Live view then
// delivers, through the callback set with NET_DVR_SetESRealPlayCallBack, one video packet (type 1
// for a key frame, every 25th frame or when asked for, else type 3) and one G.711 audio block of
// 320 bytes (type 10) every 40 ms, made from a pattern that changes with time. A video packet is a
// frame of the native media stand-in's own format (stubs/NativeMedia: the 16-byte header 0,0,1,0x65,
// width, height, 1,0,0,0, then the I420 planes), so its decoder reads it, at the size the stream
// type names (0, main: 1280x720; else sub: 640x360). The player decodes nothing. The SDK's
// wrappers are source files that an application keeps in its own namespace, so they stand in the
// add-on's namespace; the add-on also imports a namespace CHCNetSDK, which holds nothing it calls.
using System;
using System.Collections.Generic;
using System.Net;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;

namespace CHCNetSDK
{
    internal static class NamespaceMarker
    {
    }
}

namespace SOLTADEX.Extension.Hikvision
{
    public static class CHCNetSDK
    {
        public const int NET_DVR_DEV_ADDRESS_MAX_LEN = 129;
        public const int NET_DVR_LOGIN_USERNAME_MAX_LEN = 64;
        public const int NET_DVR_LOGIN_PASSWD_MAX_LEN = 64;
        public const int STREAM_ID_LEN = 32;
        public const int NET_DVR_GET_MULTI_STREAM_COMPRESSIONCFG = 3216;
        public const int NET_DVR_SYSHEAD = 1;
        public const int NET_DVR_STREAMDATA = 2;

        private const uint NET_DVR_NOINIT = 3;
        private const uint NET_DVR_NETWORK_FAIL_CONNECT = 7;
        private const uint NET_DVR_PARAMETER_ERROR = 17;

        public delegate void LOGINRESULTCALLBACK(int lUserID, int dwResult, IntPtr lpDeviceInfo, IntPtr pUser);
        public delegate void REALDATACALLBACK(int lRealHandle, uint dwDataType, IntPtr pBuffer, uint dwBufSize, IntPtr pUser);
        public delegate void FPlayESCallBack(int lPreviewHandle, ref NET_DVR_PACKET_INFO_EX pstruPackInfo, IntPtr pUser);

        [StructLayout(LayoutKind.Sequential)]
        public struct NET_DVR_USER_LOGIN_INFO
        {
            public byte[] sDeviceAddress;
            public ushort wPort;
            public byte[] sUserName;
            public byte[] sPassword;
            public LOGINRESULTCALLBACK cbLoginResult;
            public bool bUseAsynLogin;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct NET_DVR_DEVICEINFO_V40
        {
            public byte byChanNum;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct NET_DVR_STREAM_INFO
        {
            public uint dwSize;
            public uint dwChannel;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct NET_DVR_MULTI_STREAM_COMPRESSIONCFG_COND
        {
            public uint dwSize;
            public NET_DVR_STREAM_INFO struStreamInfo;
            public uint dwStreamType;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct NET_DVR_COMPRESSION_INFO_V30
        {
            public byte byStreamType;
            public byte byResolution;
            public byte byPicQuality;
            public uint dwVideoFrameRate;
            public ushort wIntervalFrameI;
            public byte byAudioEncType;
            public byte byAudioSamplingRate;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct NET_DVR_MULTI_STREAM_COMPRESSIONCFG
        {
            public uint dwSize;
            public uint dwStreamType;
            public NET_DVR_COMPRESSION_INFO_V30 struStreamPara;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct NET_DVR_PREVIEWINFO
        {
            public int lChannel;
            public uint dwStreamType;
            public uint dwLinkMode;
            public bool bBlocked;
            public uint dwDisplayBufNum;
            public byte byProtoType;
            public byte byPreviewMode;
            public byte[] byStreamID;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct NET_DVR_PACKET_INFO_EX
        {
            public uint dwPacketType;
            public uint dwPacketSize;
            public IntPtr pPacketBuffer;
        }

        private class Preview
        {
            public int UserID;
            public int Width;
            public int Height;
            public volatile bool Running = true;
            public volatile bool KeyFrameAsked = true;
            public FPlayESCallBack Callback;
        }

        private static readonly object locker = new object();
        private static bool initialized;
        private static uint lastError;
        private static int nextID;
        private static readonly Dictionary<int, NET_DVR_MULTI_STREAM_COMPRESSIONCFG> users = new Dictionary<int, NET_DVR_MULTI_STREAM_COMPRESSIONCFG>();
        private static readonly Dictionary<int, Preview> previews = new Dictionary<int, Preview>();

        public static bool NET_DVR_Init()
        {
            lock (locker)
            {
                initialized = true;
                return true;
            }
        }

        public static bool NET_DVR_Cleanup()
        {
            lock (locker)
            {
                foreach (Preview preview in previews.Values)
                {
                    preview.Running = false;
                }
                previews.Clear();
                users.Clear();
                initialized = false;
                return true;
            }
        }

        public static bool NET_DVR_SetLogToFile(int nLogLevel, string strLogDir, bool bAutoDel)
        {
            return true;
        }

        public static uint NET_DVR_GetLastError()
        {
            return lastError;
        }

        public static int NET_DVR_Login_V40(ref NET_DVR_USER_LOGIN_INFO pLoginInfo, ref NET_DVR_DEVICEINFO_V40 lpDeviceInfo)
        {
            lock (locker)
            {
                if (!initialized)
                {
                    return Fail(NET_DVR_NOINIT);
                }
                string address = Encoding.Default.GetString(pLoginInfo.sDeviceAddress ?? new byte[0]).TrimEnd('\0');
                IPAddress ip;
                bool local;
                try
                {
                    local = IPAddress.TryParse(address, out ip) ? IPAddress.IsLoopback(ip) : Array.Exists(Dns.GetHostAddresses(address), IPAddress.IsLoopback);
                }
                catch (Exception)
                {
                    local = false;
                }
                if (!local || pLoginInfo.wPort == 0)
                {
                    return Fail(NET_DVR_NETWORK_FAIL_CONNECT);
                }
                int userID = nextID++;
                users[userID] = new NET_DVR_MULTI_STREAM_COMPRESSIONCFG();
                lpDeviceInfo.byChanNum = 1;
                lastError = 0;
                return userID;
            }
        }

        public static bool NET_DVR_Logout(int lUserID)
        {
            lock (locker)
            {
                return users.Remove(lUserID) || Refuse(NET_DVR_PARAMETER_ERROR);
            }
        }

        public static bool NET_DVR_Get_MULTI_STREAM_COMPRESSIONCFG(int lUserID, uint dwCommand, uint dwCount, ref NET_DVR_MULTI_STREAM_COMPRESSIONCFG_COND lpInBuffer, uint dwInBufferSize, ref uint lpStatusList, ref NET_DVR_MULTI_STREAM_COMPRESSIONCFG lpOutBuffer, uint dwOutBufferSize)
        {
            lock (locker)
            {
                NET_DVR_MULTI_STREAM_COMPRESSIONCFG config;
                if (!users.TryGetValue(lUserID, out config))
                {
                    return Refuse(NET_DVR_PARAMETER_ERROR);
                }
                lpOutBuffer = config;
                return true;
            }
        }

        public static bool NET_DVR_Set_MULTI_STREAM_COMPRESSIONCFG(int lUserID, uint dwCommand, uint dwCount, ref NET_DVR_MULTI_STREAM_COMPRESSIONCFG_COND lpInBuffer, uint dwInBufferSize, ref uint lpStatusList, ref NET_DVR_MULTI_STREAM_COMPRESSIONCFG lpInParamBuffer, uint dwInParamBufferSize)
        {
            lock (locker)
            {
                if (!users.ContainsKey(lUserID))
                {
                    return Refuse(NET_DVR_PARAMETER_ERROR);
                }
                users[lUserID] = lpInParamBuffer;
                return true;
            }
        }

        public static int NET_DVR_RealPlay_V40(int iUserID, ref NET_DVR_PREVIEWINFO lpPreviewInfo, REALDATACALLBACK fRealDataCallBack_V30, IntPtr pUser)
        {
            lock (locker)
            {
                if (!users.ContainsKey(iUserID))
                {
                    return Fail(NET_DVR_PARAMETER_ERROR);
                }
                int handle = nextID++;
                bool main = lpPreviewInfo.dwStreamType == 0;
                Preview preview = new Preview { UserID = iUserID, Width = main ? 1280 : 640, Height = main ? 720 : 360 };
                previews[handle] = preview;
                new Thread(() => Deliver(handle, preview)) { IsBackground = true }.Start();
                return handle;
            }
        }

        public static bool NET_DVR_SetESRealPlayCallBack(int iRealHandle, FPlayESCallBack fPlayESCallBack, IntPtr pUser)
        {
            lock (locker)
            {
                Preview preview;
                if (!previews.TryGetValue(iRealHandle, out preview))
                {
                    return Refuse(NET_DVR_PARAMETER_ERROR);
                }
                preview.Callback = fPlayESCallBack;
                return true;
            }
        }

        public static bool NET_DVR_StopRealPlay(int iRealHandle)
        {
            lock (locker)
            {
                Preview preview;
                if (!previews.TryGetValue(iRealHandle, out preview))
                {
                    return Refuse(NET_DVR_PARAMETER_ERROR);
                }
                preview.Running = false;
                previews.Remove(iRealHandle);
                return true;
            }
        }

        public static bool NET_DVR_MakeKeyFrame(int lUserID, int lChannel)
        {
            return AskKeyFrame(lUserID);
        }

        public static bool NET_DVR_MakeKeyFrameSub(int lUserID, int lChannel)
        {
            return AskKeyFrame(lUserID);
        }

        private static bool AskKeyFrame(int userID)
        {
            lock (locker)
            {
                foreach (Preview preview in previews.Values)
                {
                    if (preview.UserID == userID)
                    {
                        preview.KeyFrameAsked = true;
                    }
                }
                return users.ContainsKey(userID);
            }
        }

        private static int Fail(uint error)
        {
            lastError = error;
            return -1;
        }

        private static bool Refuse(uint error)
        {
            lastError = error;
            return false;
        }

        private static void Deliver(int handle, Preview preview)
        {
            for (int n = 0; preview.Running; n++)
            {
                FPlayESCallBack callback = preview.Callback;
                if (callback != null)
                {
                    bool key = preview.KeyFrameAsked || n % 25 == 0;
                    preview.KeyFrameAsked = false;
                    int pixels = preview.Width * preview.Height;
                    byte[] video = new byte[16 + pixels * 3 / 2];
                    video[2] = 1;
                    video[3] = 0x65;
                    BitConverter.GetBytes(preview.Width).CopyTo(video, 4);
                    BitConverter.GetBytes(preview.Height).CopyTo(video, 8);
                    video[12] = 1;
                    for (int i = 0; i < pixels; i++)
                    {
                        video[16 + i] = (byte)(i % preview.Width + 4 * n);
                    }
                    for (int i = 16 + pixels; i < video.Length; i++)
                    {
                        video[i] = 128;
                    }
                    Send(handle, callback, key ? 1u : 3u, video);

                    byte[] audio = new byte[320];
                    for (int i = 0; i < audio.Length; i++)
                    {
                        audio[i] = (byte)(0x80 ^ (int)(40 * Math.Sin((n * audio.Length + i) * 2 * Math.PI * 440 / 8000)));
                    }
                    Send(handle, callback, 10, audio);
                }
                Thread.Sleep(40);
            }
        }

        private static void Send(int handle, FPlayESCallBack callback, uint type, byte[] data)
        {
            GCHandle pinned = GCHandle.Alloc(data, GCHandleType.Pinned);
            try
            {
                NET_DVR_PACKET_INFO_EX packet = new NET_DVR_PACKET_INFO_EX { dwPacketType = type, dwPacketSize = (uint)data.Length, pPacketBuffer = pinned.AddrOfPinnedObject() };
                callback(handle, ref packet, IntPtr.Zero);
            }
            finally
            {
                pinned.Free();
            }
        }
    }

    /// <summary>The device SDK's player: it keeps ports but decodes and shows nothing.</summary>
    public static class PlayCtrl
    {
        public const uint STREAME_REALTIME = 0;

        public delegate void DECCBFUN(int nPort, IntPtr pBuf, int nSize, ref FRAME_INFO pFrameInfo, int nReserved1, int nReserved2);

        [StructLayout(LayoutKind.Sequential)]
        public struct FRAME_INFO
        {
            public int nWidth;
            public int nHeight;
            public int nStamp;
            public int nType;
            public int nFrameRate;
            public uint dwFrameNum;
        }

        private static int nextPort;

        public static bool PlayM4_GetPort(ref int nPort)
        {
            nPort = Interlocked.Increment(ref nextPort);
            return true;
        }

        public static uint PlayM4_GetLastError(int nPort)
        {
            return 0;
        }

        public static bool PlayM4_SetStreamOpenMode(int nPort, uint nMode)
        {
            return true;
        }

        public static bool PlayM4_OpenStream(int nPort, IntPtr pFileHeadBuf, uint nSize, uint nBufPoolSize)
        {
            return true;
        }

        public static bool PlayM4_SetDisplayBuf(int nPort, uint nNum)
        {
            return true;
        }

        public static bool PlayM4_SetOverlayMode(int nPort, int bOverlay, uint colorKey)
        {
            return true;
        }

        public static bool PlayM4_SetDecCallBackEx(int nPort, DECCBFUN DecCBFun, IntPtr pDest, int nBufLen)
        {
            return true;
        }

        public static bool PlayM4_Play(int nPort, IntPtr hWnd)
        {
            return true;
        }
    }
}
