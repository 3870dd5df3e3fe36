/*
 * Picks a GPU vendor once, when the class is first used, then builds video encoders and decoders
 * from the AdvancedOptions singleton. Both factory methods map the configured codec type to an
 * FFmpeg codec index. They return a pass-through Empty implementation when the codec type is None,
 * and otherwise an FFmpeg-backed instance that gets the shared preferred GPU type.
 */
using ESBasic.Loggers;
using SOLTADEX.Passive;
using SOLTADEX.Passive.Core;
using System;
using System.Collections.Generic;
using System.Drawing;
using VideoEncoding;

class CodecFactory
{
    #region 初始化GpuType
    /// <summary>
    /// Set only by the static constructor and read by both factory methods, so all codecs built
    /// here share one GPU vendor choice.
    /// </summary>
    static GpuType preferredGpuType;

    static CodecFactory()
    {
        // Stays _Unknown when no recognised GPU is reported.
        preferredGpuType = GpuType._Unknown;
        GpuType[] gpuTypes = new GpuType[10];
        // The helper fills the 10-slot buffer and returns how many entries it wrote; only that
        // many are read below.
        int gpuCount = ArrayHelper.GetGpuTypes(gpuTypes);
        List<GpuType> knownGpuTypes = new List<GpuType>();
        for (int i = 0; i < gpuCount; i++)
        {
            if (gpuTypes[i] == GpuType._Unknown)
            {
                continue;
            }

            knownGpuTypes.Add(gpuTypes[i]);
        }

        if (knownGpuTypes.Count > 0)
        {
            // The first known vendor is the default, e.g. [Unknown, Intel] gives Intel.
            preferredGpuType = knownGpuTypes[0];
        }

        // NVIDIA wins over any earlier vendor, e.g. [Intel, NVIDIA] gives NVIDIA.
        if (knownGpuTypes.Contains(GpuType.NVIDIA))
        {
            preferredGpuType = GpuType.NVIDIA;
        }
    }
    #endregion

    #region 编码器
    static internal IVideoEncoder CreateVideoEncoder(IAgileLogger logger, CaptureSource source, Size videoSize, int frameRate, int bitRate)
    {
        int codecIndex;
        // H264New maps to index 0 and every other type to 1; None also gets 1, but the index is
        // unused in that case.
        if (AdvancedOptions.GetSingleton().VideoCodecType == SOLTADEX.VideoCodecType.H264New)
        {
            codecIndex = 0;
        }
        else
        {
            codecIndex = 1;
        }
        FFMpegVCodecType codecType = (FFMpegVCodecType)codecIndex;


        int threadCount = AdvancedOptions.GetSingleton().VideoEncodeThreadCount;

        IVideoEncoder encoder;
        if (AdvancedOptions.GetSingleton().VideoCodecType == SOLTADEX.VideoCodecType.None)
        {
            encoder = new EmptyVideoEncoder();
        }
        else
        {
            int keyFrameInterval;
            if (CaptureSource.Desktop == source)
            {
                // The interval is in frames: the option value times the manager's maximum frame
                // rate, not the frameRate argument, so 4 and 15 give 60.
                keyFrameInterval = AdvancedOptions.GetSingleton().MaxInterval4DesktopKeyFrame * MultimediaManagerFactory.GetSingleton().MaxDesktopFrameRate;
            }
            else
            {
                keyFrameInterval = AdvancedOptions.GetSingleton().MaxInterval4CameraKeyFrame * MultimediaManagerFactory.GetSingleton().MaxCameraFrameRate;
            }

            bool yuv444First;

            // YUV 4:4:4 preference applies only to desktop capture; camera encoders always get
            // false.
            if (CaptureSource.Desktop == source)
            {
                if (AdvancedOptions.GetSingleton().Yuv444First4Desktop)
                {
                    yuv444First = true;
                }
                else
                {
                    yuv444First = false;
                }
            }
            else
            {
                yuv444First = false;
            }

            bool gpuEnabled;

            if (CaptureSource.Desktop == source)
            {
                gpuEnabled = AdvancedOptions.GetSingleton().GpuEnabled4EncodeDesktop;
            }
            else
            {
                gpuEnabled = AdvancedOptions.GetSingleton().GpuEnabled4EncodeCamera;
            }

            encoder = new FfmpegVideoEncoder(logger, yuv444First, gpuEnabled, preferredGpuType, codecType, threadCount, videoSize, frameRate, bitRate, keyFrameInterval);
        }

        return encoder;
    }

    #endregion


    #region 解码器
    /// <summary>
    /// Mirrors the encoder's codec mapping, so both sides agree only if they read the same
    /// VideoCodecType setting; hwnd is handed to the FFmpeg decoder.
    /// </summary>
    static public IVideoDecoder CreateVideoDecoder(IAgileLogger logger, Size videoSize, IntPtr hwnd)
    {
        int codecIndex;
        if (AdvancedOptions.GetSingleton().VideoCodecType == SOLTADEX.VideoCodecType.H264New)
        {
            codecIndex = 0;
        }
        else
        {
            codecIndex = 1;
        }
        FFMpegVCodecType codecType = (FFMpegVCodecType)codecIndex;


        int threadCount = AdvancedOptions.GetSingleton().VideoDecodeThreadCount;

        // Unlike encoding, one GPU option covers all decode sources.
        bool gpuEnabled = AdvancedOptions.GetSingleton().GpuEnabled4Decode;
        GpuType gpuType = preferredGpuType;

        IVideoDecoder decoder;

        if (AdvancedOptions.GetSingleton().VideoCodecType == SOLTADEX.VideoCodecType.None)
        {
            decoder = new EmptyVideoDecoder();
        }
        else
        {
            decoder = new FFmpegVideoDecoder(logger, hwnd, gpuEnabled, gpuType, codecType, threadCount, videoSize);
        }

        return decoder;
    }

    #endregion
}
