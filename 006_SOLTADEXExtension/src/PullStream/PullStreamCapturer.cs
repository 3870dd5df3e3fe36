/*
 * Pulls a remote stream and republishes its frames through the video and audio capturer
 * interfaces. Construction creates a stream puller from PullerFactory, subscribes to its events
 * and initializes it with the stream URL, so frames arrive from then on. H.264 frames go through
 * VideoStart, which records the first frame size, then AddVideoFrame. PCM frames go to
 * AddAudioFrame. Both forwarders drop frames unless a single volatile flag is set, so Start,
 * StartVideo or StartAudio must run before any frame reaches subscribers. Stop clears that flag
 * and the recorded size, and Dispose closes the puller.
 */
using System;
using Oraycn.NPuller;
using System.Drawing;
using ESBasic;
using ESBasic.Helpers;
namespace SOLTADEX.Extension.PullStream
{
    public class PullStreamCapturer : Passive.Core.IVideoCapturer, IDisposable, Passive.Audio.IAudioCapturer
    {
        /// <summary>
        /// Created once in PullVideoStream and kept until Dispose closes it; its events are this
        /// class's only source of frames.
        /// </summary>
        private IStreamPuller streamPuller;

        /// <summary>
        /// 修正后的视频大小。
        /// </summary>
        public System.Drawing.Size VideoSizeRevised
        {
            get
            {
                // Returns the same recorded size as VideoSizeOrigin, which is Size.Empty until a
                // frame arrives after construction or Stop.
                return this.videoSize; ;
            }
        }

        /// <summary>
        /// 未经修正的视频大小。
        /// </summary>
        public System.Drawing.Size VideoSizeOrigin
        {
            get
            {
                return this.videoSize;
            }
        }

        #region 事件

        /// <summary>
        /// 通知产生了视频帧。
        /// </summary>
        public event CbGeneric<byte[], bool> VideoCaptured;
        /// <summary>
        /// 视频捕捉的出错事件。
        /// </summary>
        public event CbGeneric<Exception> VideoError;
        /// <summary>
        /// 视频大小改变的事件。
        /// </summary>
        public event CbGeneric<Size> VideoSizeChanged;
        /// <summary>
        /// 音频捕捉事件。
        /// </summary>
        public event CbGeneric<byte[]> AudioCaptured;
        /// <summary>
        /// 捕捉资源发生错误的事件
        /// </summary>
        public event CbGeneric<Exception> CaptureError;
        /// <summary>
        /// 音频捕捉出错的事件。
        /// </summary>
        public event CbGeneric<Exception> AudioError;
        /// <summary>
        /// 捕获到非压缩视频帧事件。
        /// </summary>
        public event CbGeneric<byte[]> Yuv420pCaptured;

        #endregion 事件

        #region 方法
        /// <summary>
        /// 改变输出视频的大小（改变视频分辨率）。
        /// </summary>
        /// <param name="newSize"></param>
        public void ChangeVideoSize(Size newSize)
        {
            // Only raises VideoSizeChanged; the recorded size and the pulled stream stay as they
            // were.
            if (this.VideoSizeChanged != null)
            {
                this.VideoSizeChanged(newSize);
            }
        }

        #endregion 方法

        /// <summary>
        /// 构造函数。
        /// </summary>
        /// <param name="ip"></param>
        /// <param name="port"></param>
        /// <param name="streamID"></param>
        public PullStreamCapturer(string ip, int port, string streamID)
        {
            // The host, port and stream ID are joined into an rtmp URL whose path is the hls
            // segment followed by the stream ID.
            string streamUrl = string.Format("rtmp://{0}:{1}/hls/{2}",ip,port.ToString(),streamID);
            PullVideoStream(streamUrl);
        }

        public PullStreamCapturer(string streamIP)
        {
            // The single string is passed unchanged to the puller as the complete stream URL.
            PullVideoStream(streamIP);
        }

        private void PullVideoStream(string streamIP)
        {
            // Every handler is attached before Initialize, so any frame the puller raises once it
            // starts already reaches this capturer.
            streamPuller = PullerFactory.CreatePuller();
            streamPuller.Disconnected += new CbSimple(StreamPuller_Disconnected);
            streamPuller.AudioParasGot += new CbGeneric<int, int, int>(StreamPuller_AudioParasGot);
            streamPuller.PcmFrameGot += new CbGeneric<byte[]>(StreamPuller_PcmFrameGot);
            streamPuller.H264FrameGot += new CbGeneric<byte[], System.Drawing.Size, bool>(StreamPuller_H264FrameGot);
            streamPuller.Initialize(streamIP);
        }

        private void StreamPuller_RgbFrameGot(Bitmap bitmap)
        {
            this.VideoStart(bitmap.Size);
            
            // The bitmap is turned into raw RGB24 bytes, and each such frame is forwarded as a key
            // frame.
            byte[] data = ImageHelper.GetRGB24CoreData(bitmap);
            this.AddVideoFrame(data, true);
        }

        private void StreamPuller_H264FrameGot(byte[] h264Data, Size size, bool keyFrame)
        {
            // The size is recorded only if none is held yet; the frame bytes and key-frame flag
            // pass through unchanged.
            this.VideoStart(size);

            this.AddVideoFrame(h264Data, keyFrame);
        }

        private void StreamPuller_PcmFrameGot(byte[] data)
        {
            this.AddAudioFrame(data);
        }

        private void StreamPuller_AacFrameGot(byte[] data)
        {
            this.AddAudioFrame(data);
        }

        private void StreamPuller_AudioParasGot(int bitNum, int channel, int smaplerate)
        {

        }

        private void StreamPuller_Disconnected()
        {

        }

        #region IDispose
        /// <summary>
        /// 释放资源。
        /// </summary>
        public void Dispose()
        {
            // The puller is closed first, then Stop clears the capturing flag and the recorded
            // size.
            this.streamPuller.Close();
            this.Stop(); ;


        }
        #endregion IDispose

        #region  IVideoCapturer接口
        /// <summary>
        /// 对应的解码器无需视频帧含有头信息。
        /// </summary>
        bool Passive.OSPlatform.IVideoCapturer.IsEncodedVideoData
        {
            get
            {
                // Video is reported as encoded because the frames forwarded are the H.264 data
                // taken from the puller.
                return true;
            }
        }

        /// <summary>
        /// 开始运行Capture。
        /// </summary>
        public void Start()
        {
            // Only the flag changes; the puller keeps running, and frames that arrived before this
            // were discarded by the Add methods.
            this.isCapturing = true;

        }

        /// <summary>
        /// 停止运行Capture。
        /// </summary>
        public void Stop()
        {
            this.isCapturing = false;
            // Clearing the size lets VideoStart take the size of the first frame after the next
            // Start.
            this.videoSize = Size.Empty;
        }
        #endregion  IVideoCapturer接口

        #region  IAudioCapturer接口
        /// <summary>
        /// 捕获到视频帧。
        /// </summary>
        /// <param name="data"></param>
        internal void AddVideoFrame(byte[] data, bool keyFrame)
        {
            // Frames that arrive while not capturing are dropped, not buffered.
            if (!this.isCapturing)
            {
                return;
            }

            if (VideoCaptured != null)
            {
                this.VideoCaptured(data, keyFrame);
            }
        }

        internal void AddAudioFrame(byte[] data)
        {
            if (!this.isCapturing)
            {
                return;
            }

            if (this.AudioCaptured != null)
            {
                this.AudioCaptured(data);
            }
        }
        #endregion  IAudioCapturer接口

        internal void VideoStart(Size size)
        {
            // Only the first size sticks: if the first frame is 1280x720 and a later one is
            // 640x360, videoSize stays 1280x720 until Stop resets it.
            if (this.videoSize == Size.Empty)
            {
                this.videoSize = size;
            }
        }
        #region IScreenCapturer接口
        /// <summary>
        /// 开始视频捕获。
        /// </summary>
        /// <returns></returns>
        public void StartVideo()
        {
            this.Start();
        }

        /// <summary>
        /// 停止视频捕获。
        /// </summary>
        public void StopVideo()
        {
            this.Stop();
        }

        private Size videoSize = Size.Empty;
        #endregion IScreenCapturer接口

        #region  IVideoCapturer接口
        /// <summary>
        /// 视频是否正在被捕获。
        /// </summary>
        public bool IsVideoCapturing
        {
            get
            {
                return this.isCapturing;
            }
        }

        /// <summary>
        /// 是否支持RGBA的捕获格式。
        /// </summary>
        private bool outputRGBA = false;
        public bool OutputRGBA
        {
            get
            {
                return outputRGBA;
            }
            set
            {
                this.outputRGBA = value;
            }
        }

        /// <summary>
        /// 是否支持Yuv420p的输出格式。
        /// </summary>
        public bool SupportOutputYuv420p
        {
            get
            {
                return false;
            }
        }
        #endregion  IVideoCapturer接口

        #region  IAudioCapturer接口

        /// <summary>
        /// 开始捕获音频。
        /// </summary>
        public void StartAudio()
        {
            // Audio and video share one flag, so StopAudio also stops video frames and StopVideo
            // also stops audio.
            this.Start();
        }

        /// <summary>
        /// 停止捕获音频。
        /// </summary>
        public void StopAudio()
        {
            this.Stop();
        }


        public void ChangeFrameRate(int fps)
        {
          
        }

        /// <summary>
        /// 对应的解码器无需音频帧含有头信息。
        /// </summary>
        bool Passive.Audio.IAudioCapturer.IsEncodedAudioData
        {
            get
            {
                // Audio is reported as not encoded because the frames forwarded come from the
                // puller's PCM event.
                return false;
            }
        }

        /// <summary>
        /// 是否正在捕获音频。
        /// </summary>
        public bool IsAudioCapturing
        {
            get
            {
                return this.isCapturing;
            }
        }
        #endregion IAudioCapturer接口

        #region 成员
        /// <summary>
        /// Volatile so each check in the frame handlers sees the latest value written by Start or
        /// Stop, whichever thread runs them.
        /// </summary>
        private volatile bool isCapturing = false;
        #endregion 成员
    }
}
