/*
 * Records and sends short audio messages. Initialize loads capture and playback, StartCapture and
 * StopCapture bracket a recording that StopCapture returns, and Send posts it to a user. Messages
 * from others arrive through AudioMessageReceived.
 */
using System;
using ESBasic;
namespace SOLTADEX.Passive.ShortMessages
{
    /// <summary>
    /// 发送、接收ShortMessage。
    /// </summary>
    public interface IAudioMessageController : IDisposable
    {
        event CbGeneric<AudioMessage> AudioMessageReceived;

        bool Initialized { get; }

        bool IsCapturing { get; }

        IAudioMessagePlayer AudioMessagePlayer { get; }

        /// <summary>
        /// 初始化，加载音频录制、播放环节。
        /// </summary>
        void Initialize();                   

        void StartCapture();

        AudioMessage StopCapture();

        /// <summary>
        /// 发送音频消息。
        /// </summary>
        void Send(AudioMessage audioMessage, string destUserID);
    }
}
