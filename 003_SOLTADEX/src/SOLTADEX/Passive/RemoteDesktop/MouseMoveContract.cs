using System.Drawing;

namespace SOLTADEX.Passive.RemoteDesktop
{
    /// <summary>
    /// 鼠标移动协议
    /// </summary>
    public class MouseMoveContract
    {
        /// <summary>
        /// Point is a value type, so the contract holds its own copy; changing the caller's Point
        /// later does not move this target, and the default is the origin (0,0).
        /// </summary>
        private Point location;

        /// <summary>
        /// 实例化
        /// </summary>
        public MouseMoveContract() : this(new Point(0, 0)) { }

        /// <summary>
        /// 实例化
        /// </summary>
        public MouseMoveContract(Point _location)
        {
            this.location = _location;
        }

        /// <summary>
        /// 目标点
        /// </summary>
        public Point Location
        {
            get { return location; }
            // No range check is made, so negative or off-screen coordinates are stored as given.
            set { location = value; }
        }
    }
}
