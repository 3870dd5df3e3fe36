/*
 * Carries a position as a System.Drawing.Point together with a Closed flag. The nullable-point
 * constructor unwraps its argument, and only the property setter can change Closed.
 */
using Newtonsoft.Json;
using System;

namespace SOLTADEX.Paint
{
    /// <summary>
    /// 位置改变。
    /// </summary>
    public class PositionChangedContract
    {
        #region 属性
        private System.Drawing.Point _Position;
        /// <summary>
        /// 位置。
        /// </summary>
        public System.Drawing.Point Position
        {
            get { return _Position; }
            set { _Position = value; }
        }
        /// <summary>
        /// Neither constructor sets this, so it stays false unless it is assigned through the
        /// property.
        /// </summary>
        private Boolean _Closed;
        /// <summary>
        /// 是否闭合。
        /// </summary>
        public Boolean Closed
        {
            get { return _Closed; }
            set { _Closed = value; }
        }
        #endregion

        #region 构造/析构
        /// <summary>
        /// 构造函数。
        /// </summary>
        public PositionChangedContract()
        {
        }
        /// <summary>
        /// 构造函数。
        /// </summary>
        public PositionChangedContract(System.Drawing.Point? pos)
        {
            // Reading Value on a null argument throws InvalidOperationException, so callers must
            // pass a point that has a value.
            _Position = pos.Value;
        }
        #endregion
    }
}
