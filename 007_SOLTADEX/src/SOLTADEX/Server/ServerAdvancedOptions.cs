/*
 * Holds server tuning values in one shared instance that the static constructor creates and
 * GetInstance returns. Three thresholds give the count of unsent video, audio and desktop frames
 * at which frame discarding starts, and their setters clamp negative values to zero. The discard
 * switch and the TCP socket buffer sizes are stored as given, with no checks.
 */
namespace SOLTADEX.Server
{
    /// <summary>
    /// 服务器高级参数。
    /// </summary>
    public class ServerAdvancedOptions
    {
        /// <summary>
        /// Created once in the static constructor, which runs before any static member is used, so
        /// GetInstance returns this same non-null object.
        /// </summary>
        private static ServerAdvancedOptions instance;
        /// <summary>
        /// The three threshold fields start at 0 until a setter assigns them.
        /// </summary>
        private int unCompletedCount4DiscardVideoFrame;
        private int unCompletedCount4DiscardAudioFrame;
        private int unCompletedCount4DiscardDesktopFrame;
        /// <summary>
        /// 弃帧（抛弃视频和桌面共享的帧）功能是否启用。
        /// </summary>
        public bool DiscardFrameRecoverEnabled;
        /// <summary>
        /// Buffer sizes start at 0 and, unlike the thresholds, accept any value, negatives
        /// included.
        /// </summary>
        private int socketSendBuffSize;
        private int socketReceiveBuffSize;

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static ServerAdvancedOptions GetInstance()
        {
            return instance;
        }

        /// <summary>
        /// 启动“弃帧”功能的未发送（完成）帧数（高级参数）。
        /// 启动后，屏幕共享视频帧的待发送数量≥该值时，则开始抛弃关键帧和非关键帧。
        /// 值越小，越容易抛弃，则用户观看感觉越差。
        /// </summary>
        public int UnCompletedCount4DiscardVideoFrame
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return unCompletedCount4DiscardVideoFrame;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                // Negatives are clamped, so setting -5 stores 0. Zero and positive values are
                // stored unchanged.
                if (value < 0)
                {
                    value = 0;
                }
                unCompletedCount4DiscardVideoFrame = value;
            }
        }
        /// <summary>
        /// 启动“弃帧”功能的未发送（完成）帧数（高级参数）。
        /// 启动后，音频帧的待发送数量≥该值时，则开始抛弃。
        /// 注意：如果丢弃音频帧，则极可能有断音、爆音现象。
        /// </summary>
        public int UnCompletedCount4DiscardAudioFrame
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return unCompletedCount4DiscardAudioFrame;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                // Same clamp as the video threshold.
                if (value < 0)
                {
                    value = 0;
                }
                unCompletedCount4DiscardAudioFrame = value;
            }
        }
        /// <summary>
        /// 启动“弃帧”功能的未发送（完成）帧数（高级参数）。
        /// 启动后，桌面共享帧的待发送数量≥该值时，则开始抛弃关键帧和非关键帧。
        /// 值越小，越容易抛弃，则用户观看感觉越差。
        /// </summary>
        public int UnCompletedCount4DiscardDesktopFrame
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return unCompletedCount4DiscardDesktopFrame;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                // Same clamp as the other two thresholds.
                if (value < 0)
                {
                    value = 0;
                }
                unCompletedCount4DiscardDesktopFrame = value;
            }
        }
        /// <summary>
        /// TCP Send Buff。
        /// </summary>
        public int SocketSendBuffSize
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return socketSendBuffSize;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                // No range check; the value is stored exactly as passed.
                socketSendBuffSize = value;
            }
        }

        /// <summary>
        /// TCP Receive Buff。
        /// </summary>
        public int SocketReceiveBuffSize
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return socketReceiveBuffSize;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                socketReceiveBuffSize = value;
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static ServerAdvancedOptions()
        {
            // The only place the shared instance is assigned.
            instance = new ServerAdvancedOptions();
        }
    }
}
