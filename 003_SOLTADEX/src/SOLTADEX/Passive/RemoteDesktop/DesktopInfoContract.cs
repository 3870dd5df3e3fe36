namespace SOLTADEX.Passive.RemoteDesktop
{
    using System.Drawing;
    using System.Runtime.CompilerServices;
    using System.Windows.Forms;
    using SOLTADEX.Passive.Video;
    using SOLTADEX.Passive.Core;
    using Newtonsoft.Json;

    /// <summary>
    /// 桌面信息。
    /// </summary>
    public class DesktopInfoContract
    {
        /// <summary>
        /// The field name is spelled this way, and the public property SrceenSize follows it; if
        /// the contract is serialized by property name, renaming it changes the data format.
        /// </summary>
        private Size _srceenSize;
        private bool _allowControl;
        private bool _output;
        private MachineType _type;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public DesktopInfoContract()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public DesktopInfoContract(Size size, bool _output, bool _allowControl,MachineType type)
        {
            // The arguments are passed as output before allowControl but stored in the opposite
            // order, so callers must keep the positional order.
            this._srceenSize = size;
            this._allowControl = _allowControl;
            this._output = _output;
            this._type = type;
        }

        /// <summary>
        /// 推送者的屏幕大小。
        /// </summary>
        public Size SrceenSize
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return this._srceenSize; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { this._srceenSize = value; }
        }

        public bool AllowControl
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return this._allowControl; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { this._allowControl = value; }
        }

        public bool Output
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return this._output; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { this._output = value; }
        }

        /// <summary>
        /// Unlike the other properties, this one has no NoInlining attribute.
        /// </summary>
        public MachineType ZMachineType
        {
            get { return _type; }
            set { _type = value; }
        } 

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static DesktopInfoContract DeserializeCompatitable(byte[] contract)
        {                      
            return Infrastructure.ObjectSerializer.DefaultSerializer().Deserialize<DesktopInfoContract>(contract, 0);    
        }
    }
}
