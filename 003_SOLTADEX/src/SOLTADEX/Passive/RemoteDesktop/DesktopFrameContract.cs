namespace SOLTADEX.Passive.RemoteDesktop
{
    using System.Drawing;
    using System.Runtime.CompilerServices;
    using Newtonsoft.Json;

    /// <summary>
    /// 压缩图像数据。
    /// </summary>
    public class DesktopFrameContract
    {
        private Point _mosPosit;

        private byte[] _data;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public DesktopFrameContract()
        {
        }

        /// <summary>
        /// The array reference is stored as given, so changes the caller makes afterwards are
        /// visible in the frame.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public DesktopFrameContract(Point pos, byte[] data)
        {
            this._mosPosit = pos;
            this._data = data;
        }

        public Point MousePosition
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return this._mosPosit; }

            [MethodImpl(MethodImplOptions.NoInlining)]
            set { this._mosPosit = value; }
        }

        /// <summary>
        /// Can be null when the parameterless constructor is used, for example during
        /// deserialization.
        /// </summary>
        public byte[] FrameData
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return this._data; }

            [MethodImpl(MethodImplOptions.NoInlining)]
            set { this._data = value; }
        }

    }
}
