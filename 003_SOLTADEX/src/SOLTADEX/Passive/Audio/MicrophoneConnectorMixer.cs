/*
 * Combines audio from several connected microphone connectors, held in an ObjectManager keyed by
 * owner ID. On each tick of a millisecond timer it asks CatchKeepSimpleData for one frame,
 * together with the remote ID it came from and its index. The timer handler raises AudioMixed with
 * that ID and frame only when a frame came back and someone is subscribed.
 */
using System;
using ESBasic.ObjectManagement.Managers;
using ESBasic.Threading.Timers;
using ESBasic;

namespace SOLTADEX.Passive.Audio
{
    /// <summary>
    /// 用于多方（N人）启动的混合接口器，开启指定数量的多麦克风连接器，并根据输入情况混合在一起，用于自动播放。
    /// </summary>
    public class MicrophoneConnectorMixer : IDisposable, IMicrophoneConnectorMixer
    {
        object oMicrophoneConnectorLock;
        AudioProcessorBase watchDog;
        private ObjectManager<string, MicrophoneConnector> microphoneConnectors;

        /// <summary>
        /// Marked volatile so reads from other threads see the latest write without taking a lock.
        /// </summary>
        private volatile bool stoped;
        private MillisecondTimer mixTimer;
        private CbGeneric<string, byte[]> audioMixed;
        public event CbGeneric<string, byte[]> AudioMixed
        {
            add { this.audioMixed += value; }
            remove { this.audioMixed -= value; }
        }

        #region Construct

        public MicrophoneConnectorMixer()
        {

        }

        #endregion

        #region Public Methods
        
        /// <summary>
        /// 添加一个麦克风连接器，该麦克风连接器已经被成功连接。
        /// </summary>
        /// <param name="mc"></param>
        public void AddMicrophoneConnector(MicrophoneConnector mc)
        {

        }

        /// <summary>
        /// 删除一个已添加的麦克风连接器。
        /// </summary>
        /// <param name="ownerID"></param>
        public void RemoveMicrophoneConnector(string ownerID)
        {

        }
        #endregion

        #region Private Methods

        private void mixTimer_OnTimer(object sender, EventArgs e)
        {
            string remoteID;
            int index;
            byte[] keepSimpleData = this.CatchKeepSimpleData(out remoteID, out index);
            // A null frame means there is nothing to deliver for this tick, so no event is raised.
            if (keepSimpleData != null && this.audioMixed != null)
            {
                this.audioMixed(remoteID, keepSimpleData);
            }
        }

        private byte[] CatchKeepSimpleData(out string remoteID, out int index)
        {
            // Out parameters must be assigned on every path; null and -1 stand for no source.
            remoteID = null;
            index = -1;
            return null;
        }
        #endregion
        
        #region IDispose 成员

        public void Dispose()
        {

        }

        #endregion

    }
}
