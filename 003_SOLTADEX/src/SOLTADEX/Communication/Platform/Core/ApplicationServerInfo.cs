/*
 * Describes one application server as the serializable configuration it inherits, plus runtime
 * status: a lifecycle state, start and last-update times, and an online user count. Code outside
 * this assembly can read the state but can change it only through the internal setter. The times
 * and the count are public properties with no checks.
 */
using System;
using SOLTADEX.Communication.Basic;



namespace SOLTADEX.Communication.Platform.Core
{
    /// <summary>
    /// 应用服务端信息
    /// </summary>
    [Serializable]
    public class ApplicationServerInfo : ServerConfiguration
    {
        ApplicationServerState state;
        DateTime startTime;
        DateTime lastUpdateTime;
        int onlineUserCount;

        public ApplicationServerInfo()
        {

        }


        public ApplicationServerInfo(ServerConfiguration config)
            : this()
        {

        }

        /// <summary>
        /// 地址
        /// </summary>
        public string Address
        {
            get
            {
                return this.IPAddress + "_" + this.TcpPort;
            }
        }

        public ApplicationServerState State
        {
            get
            {
                return this.state;
            }
        }

        internal void SetState(ApplicationServerState a_state)
        {
            this.state = a_state;
        }

        public DateTime StartTime
        {
            get
            {
                return this.startTime;
            }
            set
            {
                this.startTime = value;
            }
        }

        public DateTime LastUpdateTime
        {
            get
            {
                return this.lastUpdateTime;
            }
            set
            {
                this.lastUpdateTime = value;
            }
        }

        public int OnlineUserCount
        {
            get
            {
                return this.onlineUserCount;
            }
            set
            {
                this.onlineUserCount = value;
            }
        }
    }
}
