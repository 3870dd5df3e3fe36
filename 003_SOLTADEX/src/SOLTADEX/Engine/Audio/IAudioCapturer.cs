using System;

using ESBasic;

namespace SOLTADEX.Engine.Audio
{
    /// <summary>
    /// Produces captured audio as byte arrays through AudioCaptured. Errors are reported through
    /// CaptureError and are not thrown to the caller. Disposing releases the capture device.
    /// </summary>
    public interface IAudioCapturer:IDisposable
    {
        /// <summary>启动采集
        /// </summary>
        void Start();

        /// <summary>停止采集
        /// </summary>
        void Stop();

        /// <summary>是否正在采集
        /// </summary>
        bool IsCapturing { get; }

        /// <summary>捕获到数据事件
        /// </summary>
        event CbGeneric<byte[]> AudioCaptured;

        /// <summary>捕获出错
        /// </summary>
        event CbGeneric<Exception> CaptureError;

        /// <summary>数据是否来自于OMCS，或者来自于非OMCS的设备
        /// </summary>
        bool DataFromSOLTADEX { get; }
    }
}
