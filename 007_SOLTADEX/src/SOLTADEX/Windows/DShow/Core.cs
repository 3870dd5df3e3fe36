using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

namespace SOLTADEX.Engine.DShow.Core
{
    /// <summary>
    /// The DirectShow layer Windows.Camera lists and probes cameras through (Windows only). Each
    /// COM interface declares its methods in vtable order up to the last one called.
    /// </summary>
    internal static class FilterCategory
    {
        public static readonly Guid VideoInputDevice = new Guid("860BB310-5D01-11d0-BD3B-00A0C911CE86");
    }

    internal static class PinCategory
    {
        public static readonly Guid Capture = new Guid("fb6c4281-0353-11d1-905f-0000c0cc16ba");
    }

    internal static class CoClassIds
    {
        public static readonly Guid SystemDeviceEnum = new Guid("62BE5D10-60EB-11d0-BD3B-00A0C911CE86");
        public static readonly Guid CaptureGraphBuilder2 = new Guid("BF87B6E1-8C27-11d0-B3F0-00AA003761C5");
        public static readonly Guid FilterGraph = new Guid("E436EBB3-524F-11CE-9F53-0020AF0BA770");
        public static readonly Guid SampleGrabber = new Guid("C1F400A0-3F08-11d3-9F0B-006008039E37");
    }

    internal static class MediaSubTypes
    {
        public static readonly Guid RGB24 = new Guid("e436eb7d-524f-11ce-9f53-0020af0ba770");
        public static readonly Guid RGB32 = new Guid("e436eb7e-524f-11ce-9f53-0020af0ba770");
        public static readonly Guid YUY2 = FourCC(0x32595559);
        public static readonly Guid NV12 = FourCC(0x3231564E);
        public static readonly Guid MJPG = FourCC(0x47504A4D);
        public static readonly Guid HDYC = FourCC(0x43594448);
        public static readonly Guid UYVY = FourCC(0x59565955);
        public static readonly Guid I420 = FourCC(0x30323449);
        public static readonly Guid YV12 = FourCC(0x32315659);

        private static Guid FourCC(int code)
        {
            return new Guid(code, 0x0000, 0x0010, 0x80, 0x00, 0x00, 0xaa, 0x00, 0x38, 0x9b, 0x71);
        }
    }

    /// <summary> AM_MEDIA_TYPE; Dispose frees its format block. </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal class MediaTypeInfo : IDisposable
    {
        public Guid majorType;
        public Guid subType;
        [MarshalAs(UnmanagedType.Bool)] public bool fixedSizeSamples;
        [MarshalAs(UnmanagedType.Bool)] public bool temporalCompression;
        public int sampleSize;
        public Guid formatType;
        public IntPtr unkPtr;
        public int formatSize;
        public IntPtr formatPtr;

        public void Dispose()
        {
            if (this.formatPtr != IntPtr.Zero)
            {
                Marshal.FreeCoTaskMem(this.formatPtr);
                this.formatPtr = IntPtr.Zero;
                this.formatSize = 0;
            }
            if (this.unkPtr != IntPtr.Zero)
            {
                Marshal.Release(this.unkPtr);
                this.unkPtr = IntPtr.Zero;
            }
        }
    }

    /// <summary> VIDEO_STREAM_CONFIG_CAPS, filled by IAMStreamConfig.GetStreamCaps. </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal class CapabilityCallback
    {
        public Guid Guid;
        public int VideoStandard;
        public Size InputSize;
        public Size MinCroppingSize;
        public Size MaxCroppingSize;
        public int CropGranularityX, CropGranularityY, CropAlignX, CropAlignY;
        public Size MinOutputSize;
        public Size MaxOutputSize;
        public int OutputGranularityX, OutputGranularityY, StretchTapsX, StretchTapsY, ShrinkTapsX, ShrinkTapsY;
        public long MinFrameInterval;
        public long MaxFrameInterval;
        public int MinBitsPerSecond, MaxBitsPerSecond;
    }

    /// <summary> VIDEOINFOHEADER, the format block of a video media type. </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct FormatStructure
    {
        public Rectangle SrcRect;
        public Rectangle TargetRect;
        public int BitRate;
        public int BitErrorRate;
        public long AvgTimePerFrame;
        public int Size, Width, Height;
        public short Planes, BitCount;
        public int Compression, ImageSize, XPelsPerMeter, YPelsPerMeter, ClrUsed, ClrImportant;
    }

    [ComImport, Guid("56a86895-0ad4-11ce-b03a-0020af0ba770"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IBaseFilter
    {
    }

    [ComImport, Guid("56a868a9-0ad4-11ce-b03a-0020af0ba770"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IGraphBuilder
    {
    }

    [ComImport, Guid("36b73882-c2c8-11cf-8b46-00805f6cef60"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IFilterGraph2
    {
        [PreserveSig] int AddFilter([In] IBaseFilter filter, [In, MarshalAs(UnmanagedType.LPWStr)] string name);
    }

    [ComImport, Guid("93E5A4E0-2D50-11d2-ABFA-00A0C9C6E38D"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface ICaptureGraphBuilder2
    {
        [PreserveSig] int SetFiltergraph([In] IGraphBuilder graph);
        [PreserveSig] int GetFiltergraph([Out] out IGraphBuilder graph);
        [PreserveSig] int SetOutputFileName([In, MarshalAs(UnmanagedType.LPStruct)] Guid type, [In, MarshalAs(UnmanagedType.LPWStr)] string file, [Out] out IBaseFilter mux, [Out] out IntPtr sink);
        [PreserveSig] int FindInterface([In, MarshalAs(UnmanagedType.LPStruct)] Guid category, [In, MarshalAs(UnmanagedType.LPStruct)] Guid type, [In] IBaseFilter filter, [In, MarshalAs(UnmanagedType.LPStruct)] Guid riid, [Out, MarshalAs(UnmanagedType.IUnknown)] out object result);
        [PreserveSig] int RenderStream([In, MarshalAs(UnmanagedType.LPStruct)] Guid category, [In, MarshalAs(UnmanagedType.LPStruct)] Guid type, [In, MarshalAs(UnmanagedType.IUnknown)] object source, [In] IBaseFilter compressor, [In] IBaseFilter renderer);
    }

    [ComImport, Guid("C6E13340-30AC-11d0-A18C-00A0C9118956"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IAMStreamConfig
    {
        [PreserveSig] int SetFormat([In, MarshalAs(UnmanagedType.LPStruct)] MediaTypeInfo mediaType);
        [PreserveSig] int GetFormat([Out] out IntPtr mediaType);
        [PreserveSig] int GetNumberOfCapabilities([Out] out int count, [Out] out int size);
        [PreserveSig] int GetStreamCaps([In] int index, [Out, MarshalAs(UnmanagedType.LPStruct)] out MediaTypeInfo mediaType, [In, Out, MarshalAs(UnmanagedType.LPStruct)] CapabilityCallback caps);
    }

    [ComImport, Guid("6B652FFF-11FE-4fce-92AD-0266B5D7C78F"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface ISampleGrabber
    {
        [PreserveSig] int SetOneShot([In, MarshalAs(UnmanagedType.Bool)] bool oneShot);
        [PreserveSig] int SetMediaType([In, MarshalAs(UnmanagedType.LPStruct)] MediaTypeInfo mediaType);
        [PreserveSig] int GetConnectedMediaType([Out, MarshalAs(UnmanagedType.LPStruct)] MediaTypeInfo mediaType);
        [PreserveSig] int SetBufferSamples([In, MarshalAs(UnmanagedType.Bool)] bool bufferThem);
    }

    [ComImport, Guid("56a868b1-0ad4-11ce-b03a-0020af0ba770"), InterfaceType(ComInterfaceType.InterfaceIsDual)]
    internal interface IMediaControl
    {
        [PreserveSig] int Run();
        [PreserveSig] int Pause();
        [PreserveSig] int Stop();
        [PreserveSig] int GetState(int timeout, out int state);
        [PreserveSig] int RenderFile(string fileName);
        [PreserveSig] int AddSourceFilter(string fileName, [MarshalAs(UnmanagedType.IDispatch)] out object filter);
        [PreserveSig] int get_FilterCollection([MarshalAs(UnmanagedType.IDispatch)] out object collection);
        [PreserveSig] int get_RegFilterCollection([MarshalAs(UnmanagedType.IDispatch)] out object collection);
        [PreserveSig] int StopWhenReady();
    }

    [ComImport, Guid("29840822-5B84-11D0-BD3B-00A0C911CE86"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface ICreateDevEnum
    {
        [PreserveSig] int CreateClassEnumerator([In, MarshalAs(UnmanagedType.LPStruct)] Guid category, [Out] out IEnumMoniker enumerator, [In] int flags);
    }

    [ComImport, Guid("55272A00-42CB-11CE-8135-00AA004BB851"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IPropertyBag
    {
        [PreserveSig] int Read([In, MarshalAs(UnmanagedType.LPWStr)] string propertyName, [In, Out, MarshalAs(UnmanagedType.Struct)] ref object value, [In] IntPtr errorLog);
    }

    /// <summary> A capture device: its friendly name, and its moniker's display name as its path. </summary>
    internal class VideoDevice
    {
        public string Name;
        public string DevicePath;

        [DllImport("ole32.dll")]
        private static extern int CreateBindCtx(int reserved, out IBindCtx ctx);

        [DllImport("ole32.dll", CharSet = CharSet.Unicode)]
        private static extern int MkParseDisplayName(IBindCtx ctx, string name, ref int eaten, out IMoniker moniker);

        /// <summary> Binds the device at this path to its capture filter (an IBaseFilter). </summary>
        public static object CreateFilter(string devicePath)
        {
            IBindCtx ctx;
            Marshal.ThrowExceptionForHR(CreateBindCtx(0, out ctx));
            int eaten = 0;
            IMoniker moniker;
            Marshal.ThrowExceptionForHR(MkParseDisplayName(ctx, devicePath, ref eaten, out moniker));
            Guid filterId = typeof(IBaseFilter).GUID;
            object filter;
            moniker.BindToObject(ctx, null, ref filterId, out filter);
            return filter;
        }
    }

    /// <summary> The devices of one category, in the system device enumerator's order. </summary>
    internal class VideoDeviceCollection : List<VideoDevice>
    {
        public VideoDeviceCollection(Guid category)
        {
            ICreateDevEnum devEnum = (ICreateDevEnum)Activator.CreateInstance(Type.GetTypeFromCLSID(CoClassIds.SystemDeviceEnum));
            IEnumMoniker monikers;
            // S_FALSE (1) and a null enumerator: no device of the category.
            if (devEnum.CreateClassEnumerator(category, out monikers, 0) != 0 || monikers == null)
            {
                return;
            }
            IMoniker[] one = new IMoniker[1];
            while (monikers.Next(1, one, IntPtr.Zero) == 0)
            {
                string path;
                one[0].GetDisplayName(null, null, out path);
                Guid bagId = typeof(IPropertyBag).GUID;
                object bag;
                one[0].BindToStorage(null, null, ref bagId, out bag);
                object name = null;
                ((IPropertyBag)bag).Read("FriendlyName", ref name, IntPtr.Zero);
                this.Add(new VideoDevice { Name = (string)name, DevicePath = path });
                Marshal.ReleaseComObject(bag);
                Marshal.ReleaseComObject(one[0]);
            }
            Marshal.ReleaseComObject(monikers);
        }

        public VideoDevice GetDevice(int index)
        {
            return index >= 0 && index < this.Count ? this[index] : null;
        }
    }

    /// <summary> One size, frame rate and pixel format a capture pin offers. </summary>
    internal class StreamCapability
    {
        public Size VideoSize;
        public int MaxFrameRate;
        public Guid MediaSubType;

        public static StreamCapability[] GetCapabilities(IAMStreamConfig config)
        {
            int count, size;
            Marshal.ThrowExceptionForHR(config.GetNumberOfCapabilities(out count, out size));
            List<StreamCapability> list = new List<StreamCapability>();
            for (int i = 0; i < count; i++)
            {
                MediaTypeInfo media;
                CapabilityCallback caps = new CapabilityCallback();
                if (config.GetStreamCaps(i, out media, caps) != 0)
                {
                    continue;
                }
                // The interval is in 100-nanosecond units: 333,333 gives 30 frames a second.
                list.Add(new StreamCapability { VideoSize = caps.InputSize, MaxFrameRate = caps.MinFrameInterval > 0 ? (int)(10000000L / caps.MinFrameInterval) : 0, MediaSubType = media.subType });
                media.Dispose();
            }
            return list.ToArray();
        }
    }
}
