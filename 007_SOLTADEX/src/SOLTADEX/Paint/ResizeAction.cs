using System;

namespace SOLTADEX.Paint
{
    #region action

    /// <summary>
    /// 矩形框调整操作
    /// </summary>
    [Serializable]
    public class RectResizeAction : BaseResizeAction
    {
        /// <summary>
        /// 矩形框热点位置
        /// </summary>
        public RectHotPointPosition RectHotPointPosition { get; set; }
    }

    /// <summary>
    /// 基于的单点的热点操作
    /// </summary>
    [Serializable]
    public class SinglePointResizeAction : BaseResizeAction
    {
        /// <summary>
        /// 被调整的点序号（基于0）
        /// </summary>
        public int SinglePointIndex { get; set; }
    }
    #endregion
}
