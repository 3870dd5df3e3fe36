/*
 * Answers a connection request with a ConnectResult, the video size, whether the user may control
 * the device, whether only output is allowed, the machine type and a Tag string. Only Result can
 * be set through a constructor. The other values stay at their defaults (an empty Size, false, the
 * default enum value and null) until their setters are called.
 */
using System.Drawing;
using SOLTADEX.Passive;
using SOLTADEX.Passive.Video;

namespace SOLTADEX.Contracts
{
    public class ConnectResponseContract
    {
        /// <summary>
        /// 成功与否
        /// </summary>
        public ConnectResult Result
        {
            get { return result; }
            set { result = value; }
        }
        private ConnectResult result;
      

        /// <summary>
        /// 视频尺寸
        /// </summary>
        public System.Drawing.Size VideoSize
        {
            get { return videoSize; }
            set { videoSize = value; }
        }
        /// <summary>
        /// System.Drawing.Size is a struct, so an unset value is 0 by 0 rather than null.
        /// </summary>
        private System.Drawing.Size videoSize;

        /// <summary>
        /// 使用者是否允许控制设备
        /// </summary>
        public bool AllowControl
        {
            get { return allowControl; }
            set { allowControl = value; }
        }
        private bool allowControl;

        /// <summary>
        /// 是否只允许设备输出数据给使用者
        /// </summary>
        public bool Output
        {
            get { return output; }
            set { output = value; }
        }
        private bool output;
        
        public MachineType MachineType
        {
            get { return machineType; }
            set { machineType = value; }
        }
        private MachineType machineType;

        public ConnectResponseContract()
        {

        }

        /// <summary>
        /// Sets only the result; VideoSize, AllowControl, Output, MachineType and Tag must be
        /// assigned separately.
        /// </summary>
        public ConnectResponseContract(ConnectResult res)
        {
            this.result = res;
        }

        /// <summary>
        /// 标记（用于维护保证与连接请求的唯一对应）。
        /// </summary>
        public string Tag
        {
            get { return tag; }
            set { tag = value; }
        }
        public string tag;
    }    
}
