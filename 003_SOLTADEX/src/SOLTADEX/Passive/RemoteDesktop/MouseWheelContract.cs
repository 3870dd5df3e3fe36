namespace SOLTADEX.Passive.RemoteDesktop
{
    /// <summary>
    /// 鼠标滚轮协议
    /// </summary>
    public class MouseWheelContract
    {
        /// <summary>
        /// Zero is the default and means no scroll; the sign gives the direction.
        /// </summary>
        private int delta;

        /// <summary>
        /// 实例化
        /// </summary>
        public MouseWheelContract() : this(0) { }


        /// <summary>
        /// 实例化
        /// </summary>
        public MouseWheelContract(int _delta)
        {
            this.delta = _delta;
        }

        /// <summary>
        /// 滚轮增量
        /// </summary>
        public int Delta
        {
            get { return delta; }
            // Any int is accepted, including zero or negative values, with no clamping.
            set { delta = value; }
        }
    }
}
