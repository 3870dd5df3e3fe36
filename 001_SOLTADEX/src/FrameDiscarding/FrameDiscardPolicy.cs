using FramePolicies;
using SOLTADEX;
using SOLTADEX.Passive;
using SOLTADEX.Passive.Audio;
using AudioEngineHost;
using Multimedia;
using Signaling;


namespace FrameDiscarding
{
    /// <summary>
    /// 麦克风采样丢弃策略。
    /// </summary>
    internal class FrameDiscardPolicy : FramePolicyBase
    {
        private FrameDisardedMode discardMode;
        private MultimediaDeviceType deviceType;
        private int frameCounter;

        /// <summary>
        /// 返回True，表示需要发送此采样；False：表示需要将此采样丢弃。
        /// </summary>
        /// <returns></returns>
        public bool ShouldSendFrame()
        {
            bool reached;
            // DontDiscard always sends. DiscardWhenNeed sends only while the server is
            // unreachable, so it drops every frame while connected.
            if (this.discardMode == FrameDisardedMode.DontDiscard)
            {
                return true;
            }

            if (this.discardMode == FrameDisardedMode.DiscardWhenNeed)
            {
                return this.IsServerDisconnected();
            }

            // While disconnected every frame is sent and the counter restarts, so thinning starts
            // fresh once the link is back.
            if (this.IsServerDisconnected())
            {
                this.frameCounter = 0;
                return true;
            }

            this.frameCounter++;
            if (this.discardMode == FrameDisardedMode.DiscardALittle)
            {
                // DiscardALittle sends every 2nd frame. Any other mode sends every 4th, so frames
                // 1 to 3 are dropped and frame 4 is sent.
                reached = (this.frameCounter % 2 == 0);
            }
            else
            {
                reached = (this.frameCounter % 4 == 0);
            }

            if (reached)
            {
                this.frameCounter = 0;
                return true;
            }
            else
            {
                return false;
            }
        }

        private bool IsServerDisconnected()
        {
            try
            {
                MultimediaSession session = (MultimediaSession)(object)(MultimediaManagerFactory.GetSingleton());
                MultimediaClient client = session.GetDeviceClient(this.deviceType);
                if (client.IsServerConnected())
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
            catch
            {
                return true;
            }
        }
    }

}
