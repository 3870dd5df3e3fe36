/*
 * Reads the system's DirectShow video input devices: their count, names, device paths and the
 * formats each one reports. It then answers questions built on those formats, such as whether a
 * size or a subtype and frame-rate pair is offered, which output subtype to prefer, and which
 * candidate size is nearest a target. It can also build and run a capture graph to see whether a
 * device actually starts. Almost every query goes through GetCameraCapability, which enumerates
 * devices again and creates a capture filter on each call, so one check can cost several
 * enumerations. Device indices are positions in the enumeration order and are passed between
 * calls. GetCameraCapability writes a static field shared by all indices, so its result for an
 * unknown index depends on earlier calls.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using SOLTADEX.Engine.DShow.Core;
using MediaTypes;
using SOLTADEX.Passive;
using SOLTADEX.Tools;

namespace SOLTADEX.Windows
{
    public static class Camera
    {
        static Camera()
        {
            // Starts empty, so a call with an unknown index before any successful lookup returns
            // an empty list.
            _supportMedia = new List<CameraCapability>();
            // Candidate sizes are ordered smallest to largest; MatchCameraVideoSize2 keeps this
            // order, which decides its ties and its first entry.
            _allVideoSize = new List<Size>() { new Size(320, 240), new Size(640, 480), new Size(1280, 720), new Size(1920, 1080), new Size(2560, 1440) };
        }
        /// <summary>
        /// 获取摄像头的数量
        /// </summary>
        public static int GetCameraCount()
        {
            // Enumerates again on every call, so the count follows devices being plugged in or
            // removed.
            var dshowDevice = new VideoDeviceCollection(FilterCategory.VideoInputDevice);
            return dshowDevice.Count;
        }

        /// <summary>
        /// 获取指定摄像头设备
        /// </summary>
        public static List<CameraInformation> GetCameras()
        {
            try
            {
                List<CameraInformation> cameraInfs = new List<CameraInformation>();
                var dshowDevice = new VideoDeviceCollection(FilterCategory.VideoInputDevice);
                // i is the enumeration position; GetCameraCapability(i) looks the same position up
                // in its own fresh enumeration, so both must see the same device order.
                int i = 0;
                foreach (var name in dshowDevice)
                {
                    List<CameraCapability> capabilites = GetCameraCapability(i);
                    cameraInfs.Add(new CameraInformation(i, name.Name, name.DevicePath, capabilites));
                    i++;
                }
                return cameraInfs;
            }
            catch (Exception)
            {
                // An exception from any device discards the cameras already gathered and returns
                // an empty list.
                return new List<CameraInformation>();
            }
        }
        /// <summary>
        /// Returned by reference for an unknown index, so a caller that changes that list also
        /// changes what later calls get.
        /// </summary>
        private static List<CameraCapability> _supportMedia;
        /// <summary>
        /// 获取摄像头支持的能力
        /// </summary>
        public static List<CameraCapability> GetCameraCapability(int cameraDeviceIndex)
        {
            List<CameraCapability> list = new List<CameraCapability>();
            try
            {
                var dshowDevice = new VideoDeviceCollection(FilterCategory.VideoInputDevice);
                var info = dshowDevice.GetDevice(cameraDeviceIndex);
                // An index outside the enumeration gives null here.
                if (info == null)
                {
                    return _supportMedia;
                }
                string devicePath = info.DevicePath;
                object source;
                IBaseFilter vcap;
                source = VideoDevice.CreateFilter(devicePath);
                vcap = (IBaseFilter)source;

                Type comType = null;
                object comObj = null;
                // A builder is created only to find the IAMStreamConfig on the filter's capture
                // pin; no filter graph is attached to it.
                comType = Type.GetTypeFromCLSID(CoClassIds.CaptureGraphBuilder2);
                comObj = Activator.CreateInstance(comType);
                var bulid = (ICaptureGraphBuilder2)comObj;
                bulid.FindInterface(PinCategory.Capture, MediaTypeGuids.Video, vcap, typeof(IAMStreamConfig).GUID, out var res);
                // Without a stream-config interface the list stays empty, and that empty list
                // still replaces the shared cache below.
                if (res != null)
                {
                    var confit = (IAMStreamConfig)res;
                    StreamCapability[] capis = StreamCapability.GetCapabilities(confit);
                    foreach (var capability in capis)
                    {
                        // One entry per reported stream capability, so one size offered in several
                        // subtypes appears once for each subtype.
                        list.Add(new CameraCapability(new Size(capability.VideoSize.Width, capability.VideoSize.Height), capability.MaxFrameRate, capability.MediaSubType));
                    }
                }
                // The last successful result is cached here so an unknown index returns the
                // previous camera's list instead of an empty one; this cache is shared by all
                // indices.
                _supportMedia = list;
                return list;
            }
            catch
            {
                // Any failure while building the filter or reading caps returns an empty list.
                return new List<CameraCapability>();
            }
        }

        /// <summary>
        /// 是否支持指定的分辨率
        /// </summary>
        public static bool Support(int cameraDeviceIndex, Size videoSize)
        {
            int fps = 0;
            // Same check with the frame rate discarded.
            return Support(cameraDeviceIndex, videoSize, out fps);
        }

        /// <summary>
        /// 是否支持指定的分辨率
        /// </summary>
        public static bool Support(int cameraDeviceIndex, Size videoSize, out int fps)
        {
            fps = 0;
            // Entries are scanned in the driver's reported order, and the first with an equal size
            // sets fps. Example: if 640x480 YUY2 at 15 comes before 640x480 MJPG at 30, fps is 15.
            List<CameraCapability> capabilities = GetCameraCapability(cameraDeviceIndex);
            if (capabilities.Count == 0)
            {
                return false;
            }
            foreach (var item in capabilities)
            {
                if (item.VideoSize == videoSize)
                {
                    fps = item.MaxFrameRate;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Light check that never starts a graph, so it can give NotExist, Invalid or Normal but
        /// never InUsing.
        /// </summary>
        internal static DeviceState GetDeviceState(int cameraDeviceIndex)
        {
            var state = DeviceState.NotExist;
            if (cameraDeviceIndex > -1)
            {
                // The count is read again here, so a negative or too-large index stays NotExist.
                if (cameraDeviceIndex < GetCameraCount())
                {
                    if (GetCameraCapability(cameraDeviceIndex).Count == 0)
                    {
                        state = DeviceState.Invalid;
                        return state;
                    }
                    var r = new VideoDeviceCollection(FilterCategory.VideoInputDevice);
                    var source = r.GetDevice(cameraDeviceIndex).DevicePath;
                    if (source == null || source == string.Empty)
                    {
                        state = DeviceState.Invalid;
                    }
                    else
                    {
                        state = DeviceState.Normal;//正常
                    }
                }
            }
            return state;
        }
        /// <summary>
        /// 相机设备状态
        /// </summary>
        public static DeviceState GetCameraState(int cameraDeviceIndex)
        {
            // Runs the same preliminary checks as GetDeviceState, then builds and runs a real
            // capture graph to tell a busy device from a free one.
            if (cameraDeviceIndex <= -1 || cameraDeviceIndex >= GetCameraCount())
            {
                return DeviceState.NotExist;
            }
            if (GetCameraCapability(cameraDeviceIndex).Count == 0)
            {
                return DeviceState.Invalid;
            }
            var devices = new VideoDeviceCollection(FilterCategory.VideoInputDevice);
            string devicePath = devices.GetDevice(cameraDeviceIndex).DevicePath;
            if (devicePath == null || devicePath == string.Empty)
            {
                return DeviceState.Invalid;
            }

            // The raw COM objects are kept apart from the interface casts so the finally block can
            // release each one that was created, whichever step failed.
            object comObj = null;
            object graphObj = null;
            object filterObj = null;
            object grabberObj = null;
            ICaptureGraphBuilder2 builder = null;
            IFilterGraph2 graph = null;
            IBaseFilter filter = null;
            IBaseFilter grabberF = null;
            ISampleGrabber grabber = null;
            IMediaControl mediaControl = null;
            try
            {

                var comType = Type.GetTypeFromCLSID(CoClassIds.CaptureGraphBuilder2);
                comObj = Activator.CreateInstance(comType);
                builder = (ICaptureGraphBuilder2)comObj;

                //Ach, build the filtergraph (Manual)
                var graphType = Type.GetTypeFromCLSID(CoClassIds.FilterGraph);
                graphObj = Activator.CreateInstance(graphType);
                graph = (IFilterGraph2)graphObj;
                // Attaching the graph lets RenderStream below add its connecting filters into this
                // same graph.
                builder.SetFiltergraph((IGraphBuilder)graph);

                //Add the capture filter
                filterObj = VideoDevice.CreateFilter(devicePath);
                filter = (IBaseFilter)filterObj;

                //Now we need to create a null renderer (or custom sample grabber)
                var grabberType = Type.GetTypeFromCLSID(CoClassIds.SampleGrabber);
                grabberObj = Activator.CreateInstance(grabberType);
                grabber = (ISampleGrabber)grabberObj;
                grabberF = (IBaseFilter)grabberObj;

                //Add capture filter to graph
                graph.AddFilter(filter, "cam");
                //Add SamepleGrabber filter to graph
                graph.AddFilter(grabberF, "grabber");

                //Set Media Type
                MediaTypeInfo media = new MediaTypeInfo();
                media.majorType = MediaTypeGuids.Video;
                // The subtype of the first reported capability; an empty capability list has
                // already returned Invalid above.
                media.subType = GetMediaSubType(cameraDeviceIndex);
                int hr = grabber.SetMediaType(media);
                // Zero is S_OK. Any other result, like a missing stream config or a zero
                // capability count, skips the run test and ends at Normal.
                if (hr == 0)
                {
                    grabber.SetBufferSamples(false);
                    grabber.SetOneShot(false);

                    //获取摄像机支持的分辨率
                    builder.FindInterface(PinCategory.Capture, MediaTypeGuids.Video, filter, typeof(IAMStreamConfig).GUID, out var sourcePin);
                    if (sourcePin != null)
                    {
                        var streamConfig = (IAMStreamConfig)sourcePin;
                        int count;
                        int size;
                        int resultC = streamConfig.GetNumberOfCapabilities(out count, out size);
                        if (resultC == 0 && count > 0)
                        {
                            //获取第一种分辨率
                            CapabilityCallback caps = new CapabilityCallback();
                            // Takes capability 0 and applies it as the output format; the
                            // PtrToStructure and StructureToPtr pair writes the same structure
                            // back to the same memory unchanged.
                            int b = streamConfig.GetStreamCaps(0, out media, caps);
                            FormatStructure v = (FormatStructure)Marshal.PtrToStructure(media.formatPtr, typeof(FormatStructure));
                            Marshal.StructureToPtr(v, media.formatPtr, false);
                            //设置摄像机数据输出的分辨率
                            int d = streamConfig.SetFormat(media);
                            //开始创建摄像机捕获数据的流
                            builder.RenderStream(PinCategory.Capture, MediaTypeGuids.Video, filter, null, grabberF);
                            //获取当前捕获到的数据的媒体类型
                            int e = grabber.GetConnectedMediaType(media);
                            media.Dispose();
                            //停止摄像机的输出
                            mediaControl = (IMediaControl)graphObj;
                            // IMediaControl is another interface on the graph object, so it needs
                            // no release of its own. Any nonzero result, S_FALSE included, is
                            // reported as InUsing.
                            int i = mediaControl.Run();
                            if (i != 0)
                            {
                                //摄像机可能正在使用中
                                return DeviceState.InUsing;
                            }
                            else
                            {
                                // Stops the graph once pending state changes finish; the device
                                // only had to start.
                                mediaControl.StopWhenReady();
                            }

                        }
                    }
                }
                return DeviceState.Normal;
            }
            catch (Exception)
            {
                // Any exception, including a failed COM cast or activation, is reported as
                // Invalid.
                return DeviceState.Invalid;
            }
            finally
            {
                builder = null;
                graph = null;
                filter = null;
                grabberF = null;
                grabber = null;
                mediaControl = null;
                // The finally block runs on every return path, including the InUsing return inside
                // try, and releases each created COM object once.
                if (graphObj != null)
                {
                    Marshal.ReleaseComObject(graphObj);
                    graphObj = null;
                }
                if (filterObj != null)
                {
                    Marshal.ReleaseComObject(filterObj);
                    filterObj = null;
                }
                if (grabberObj != null)
                {
                    Marshal.ReleaseComObject(grabberObj);
                    grabberObj = null;
                }
                if (comObj != null)
                {
                    Marshal.ReleaseComObject(comObj);
                    comObj = null;
                }
            }
        }

        /// <summary>
        /// Depends on the driver's reported order: the first capability decides the subtype.
        /// </summary>
        internal static Guid GetMediaSubType(int cameraDeviceIndex)
        {
            var list = GetCameraCapability(cameraDeviceIndex);
            if (list.Count == 0)
            {
                return Guid.Empty;
            }
            return list[0].MediaSubType;
        }

        internal static bool IsKnownMediaSubType(Guid subType)
        {

            // Nine subtypes are recognised; any other GUID, Guid.Empty included, gives false.
            if (subType == MediaSubTypes.HDYC || subType == MediaSubTypes.RGB24 || subType == MediaSubTypes.NV12 || subType == MediaSubTypes.RGB32 ||
                subType == MediaSubTypes.UYVY || subType == MediaSubTypes.I420 || subType == MediaSubTypes.YUY2 || subType == MediaSubTypes.YV12 ||
                subType == MediaSubTypes.MJPG)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Tries YUY2, NV12, MJPG and HDYC in that order and returns the first one offered at the
        /// exact size with enough frame rate. Example: 1920x1080 offered only as YUY2 at 5 and MJPG
        /// at 30, with minFPS 15, fails YUY2 and NV12 and returns MJPG. Guid.Empty means none
        /// matched.
        /// </summary>
        internal static Guid ChooseOutputFormat(int deviceIndex, Size videoSize, int minFPS)
        {
            bool c1 = SupportOutputFormat(deviceIndex, MediaSubTypes.YUY2, videoSize, minFPS);
            if (c1)
            {
                return MediaSubTypes.YUY2;
            }
            else if (SupportOutputFormat(deviceIndex, MediaSubTypes.NV12, videoSize, minFPS))
            {
                return MediaSubTypes.NV12;
            }
            else if (SupportOutputFormat(deviceIndex, MediaSubTypes.MJPG, videoSize, minFPS))
            {
                return MediaSubTypes.MJPG;
            }
            else if (SupportOutputFormat(deviceIndex, MediaSubTypes.HDYC, videoSize, minFPS))
            {
                return MediaSubTypes.HDYC;
            }
            return Guid.Empty;
        }

        /// <summary>
        /// 是否支持指定的相机输出格式，如果不支持，可以将格式设置为Guid.Empty，让系统选择
        /// </summary>
        public static bool SupportOutputFormat(int deviceIndex, Guid format, Size videoSize, int minFPS)
        {
            // A match needs an equal subtype, an equal size and MaxFrameRate of at least minFPS; a
            // minFPS of zero or less accepts any rate.
            List<CameraCapability> capabilities = GetCameraCapability(deviceIndex);
            foreach (CameraCapability capability in capabilities)
            {
                if (capability.MediaSubType == format)
                {
                    Size size = capability.VideoSize;
                    if (!size.Equals(videoSize))
                    {
                        continue;
                    }
                    if (capability.MaxFrameRate >= minFPS)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// 获取第一个可用的摄像头
        /// </summary>
        public static int GetFirstValidCamera()
        {
            // With no devices, or none passing, the result is -1.
            int cameraCount = GetCameraCount();
            if (cameraCount == 0)
            {
                return -1;
            }

            for (int i = 0; i < cameraCount; i++)
            {
                // Uses the light GetDeviceState, so a device in use by another program can still
                // be returned.
                if (GetDeviceState(i) != DeviceState.Invalid)
                {
                    return i;
                }
            }
            return -1;
        }

        //相机支持的分辨率
        private static List<Size> _allVideoSize;

        /// <summary>
        /// 匹配摄像机的SupportVideoSize
        /// </summary>
        public static Size MatchCameraVideoSize2(int cameraIndex, int targetSizeSum)
        {
            // Keeps the candidate sizes the camera lists in any subtype, in ascending order, then
            // picks the one whose width plus height is closest to targetSizeSum.
            List<CameraCapability> cameraCapabilities = GetCameraCapability(cameraIndex);
            List<Size> supportVideoSize = new List<Size>();
            foreach (var item in _allVideoSize)
            {
                CameraCapability capability = cameraCapabilities.Find((d) => { return d.VideoSize.Width == item.Width && d.VideoSize.Height == item.Height; });
                if (capability != null)
                {
                    supportVideoSize.Add(item);
                }
            }
            if (supportVideoSize.Count == 0)
            {
                // With no candidate listed, 640x480 is returned even if the camera does not report
                // it.
                return new Size(640, 480);
            }
            else if (supportVideoSize.Count == 1 || supportVideoSize[0].Width + supportVideoSize[0].Height == targetSizeSum)
            {
                return supportVideoSize[0];
            }
            else
            {
                Size best = supportVideoSize[0];
                // Example: with 640x480 (sum 1120) and 1280x720 (sum 2000) and a target of 1500,
                // the distances are 380 and 500, so 640x480 wins.
                int diffB = Math.Abs(best.Width + best.Height - targetSizeSum);
                int i = 1;
                while (i < supportVideoSize.Count)
                {
                    Size s = supportVideoSize[i];
                    int diffT = Math.Abs(s.Width + s.Height - targetSizeSum);
                    if (diffT == 0)
                    {
                        return s;
                    }
                    // Strictly less, so on a tie the earlier, smaller size stays. With a target of
                    // 1560 both distances are 440 and 640x480 is kept.
                    if (diffT < diffB)
                    {
                        diffB = diffT;
                        best = s;
                    }
                    i++;
                }
                return best;
            }
        }
    }
}
