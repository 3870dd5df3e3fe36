/*
 * Defines two serializable resize actions on a view: one aimed at a rectangle grip and one at a
 * numbered point. Each fills the target, its ID and a cursor on the BaseResizeAction members they
 * share.
 */
using System;
using SOLTADEX.Passive;

namespace SOLTADEX.Paint
{
    #region action

    /// <summary>
    /// 矩形框调整操作
    /// </summary>
    [Serializable]
    public class RectResizeAction : BaseResizeAction
    {
        public RectResizeAction()
        {
        }

        /// <summary>
        /// 针对目标视图的某个热点
        /// </summary>
        public RectResizeAction(IView target, RectHotPointPosition position, SoltadexCursor cursor)
        {
            // target.ID is read right after Target is assigned, so a null target throws a
            // NullReferenceException here.
            this.Target = target;
            this.ViewID = target.ID;
            this.RectHotPointPosition = position;
            this.Cursor = cursor;
        }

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
        public SinglePointResizeAction()
        {
        }

        /// <summary>
        /// 针对目标视图的第index个点（基于0）
        /// </summary>
        public SinglePointResizeAction(IView target, int index)
        {
            this.Target = target;
            this.ViewID = target.ID;
            this.SinglePointIndex = index;
            // Point drags always get the cross cursor, while the rectangle action takes its cursor
            // as an argument.
            this.Cursor = SoltadexCursor.Cross;
        }

        /// <summary>
        /// 被调整的点序号（基于0）
        /// </summary>
        public int SinglePointIndex { get; set; }
    }
    #endregion
}
