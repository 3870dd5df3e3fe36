namespace SOLTADEX.Passive.RemoteDesktop
{
    using System.Drawing;
    using System.Runtime.CompilerServices;
    using Newtonsoft.Json;

    /// <summary>
    /// 鼠标按键命令。
    /// </summary>
    public class MousePressCommandContract
    {
        private bool _down;
        private bool _leftBuffon;
        private Point _location;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public MousePressCommandContract()
        {
        }

        /// <summary>
        /// The location is taken as given and is not clipped or scaled to the screen size.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public MousePressCommandContract(bool _down, bool _leftBuffon, Point _location)
        {
            this._down = _down;
            this._leftBuffon = _leftBuffon;
            this._location = _location;
        }

        public bool Down
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _down; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { _down = value; }
        }

        /// <summary>
        /// The property name keeps its spelling, so renaming it would change the serialized member
        /// name. When this is false, the command refers to a button other than the left one.
        /// </summary>
        public bool LeftBuffon
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _leftBuffon; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { _leftBuffon = value; }
        }

        public Point Location
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _location; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { _location = value; }
        }
    }
}
