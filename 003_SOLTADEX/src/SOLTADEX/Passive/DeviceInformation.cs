namespace SOLTADEX.Passive
{
    using System.Collections.Generic;
    using SOLTADEX.Tools;

    /// <summary>
    /// 一个多媒体设备：它在设备列表中的序号与名称。
    /// </summary>
    public class DeviceInformation
    {
        public DeviceInformation(int index, string name)
        {
            this.Index = index;
            this.Name = name;
        }

        /// <summary> The position in the list it was read from, which is the device index the connectors take. </summary>
        public int Index { get; private set; }

        public string Name { get; private set; }

        /// <summary> Device lists show the name. </summary>
        public override string ToString()
        {
            return this.Name;
        }
    }

    /// <summary> 摄像头及其支持的分辨率。 </summary>
    public class CameraInformation : DeviceInformation
    {
        public CameraInformation(int index, string name, string devicePath, List<CameraCapability> capabilities)
            : base(index, name)
        {
            this.DevicePath = devicePath;
            this.Capabilities = capabilities;
        }

        public string DevicePath { get; private set; }

        public List<CameraCapability> Capabilities { get; private set; }
    }

    /// <summary> 麦克风。 </summary>
    public class MicrophoneInformation : DeviceInformation
    {
        public MicrophoneInformation(int index, string name) : base(index, name) { }
    }

    /// <summary> 扬声器。 </summary>
    public class SpeakerInformation : DeviceInformation
    {
        public SpeakerInformation(int index, string name) : base(index, name) { }
    }
}
