using System;
using System.Collections.Generic;

namespace SOLTADEX.Service4Web
{
    /// <summary>
    /// 最大音量发言者通知.
    /// </summary>
    public class MaxVoiceSpeakerNotifiedContract : IBaseContract
    {
        /// <summary>
        /// 发言者的用户ID.
        /// </summary>
        public string UserID { get; set; }

        /// <summary>
        /// 音量分贝值.
        /// </summary>
        public int Decibel { get; set; }
    }

    /// <summary>
    /// 添加白板视图.
    /// </summary>
    public class AddWhiteBoardViewContract : IBaseContract
    {
        /// <summary>
        /// 要添加到的目标白板的ID号.
        /// </summary>
        public String DestID { get; set; }

        /// <summary>
        /// 视图.
        /// </summary>
        public SOLTADEX.Paint.IView View { get; set; }
    }

    /// <summary>
    /// 单页画板视图变化.
    /// </summary>
    public class PassiveViewChangedContract : IBaseContract
    {
        /// <summary>
        /// 目标画板的ID号.
        /// </summary>
        public String DestID { get; set; }

        /// <summary>
        /// 视图.
        /// </summary>
        public SOLTADEX.Paint.IView View { get; set; }
    }

    /// <summary>
    /// 白板视图请求.
    /// </summary>
    public class WhiteBoardViewContract : IBaseContract
    {
        /// <summary>
        /// 目标白板的ID号.
        /// </summary>
        public String DestID { get; set; }

        /// <summary>
        /// 视图ID.
        /// </summary>
        public String ViewID { get; set; }
    }

    /// <summary>
    /// 白板上的多个视图请求.
    /// </summary>
    public class WhiteBoardViewsContract : IBaseContract
    {
        /// <summary>
        /// 目标白板的ID号.
        /// </summary>
        public String DestID { get; set; }

        /// <summary>
        /// 视图ID.
        /// </summary>
        public List<string> ViewIDs { get; set; }
    }

    /// <summary>
    /// 移动白板上的几个视图.
    /// </summary>
    public class MoveSlectedViewsContract : IBaseContract
    {
        /// <summary>
        /// 目标白板的ID号.
        /// </summary>
        public String DestID { get; set; }

        /// <summary>
        /// 偏移量X.
        /// </summary>
        public int DeltX { get; set; }

        /// <summary>
        /// 偏移量Y.
        /// </summary>
        public int DeltY { get; set; }
    }

    /// <summary>
    /// 白板上的几个视图做平移.
    /// </summary>
    public class MoveViewsContract : MoveSlectedViewsContract
    {
        /// <summary>
        /// 当前选中的ViewID列表.
        /// </summary>
        public List<string> ViewIDs { get; set; }
    }

    /// <summary>
    /// 改变单点视图的尺寸.
    /// </summary>
    public class ResizeSinglePointViewContract : IBaseContract
    {
        /// <summary>
        /// 目标白板的ID号.
        /// </summary>
        public String DestID { get; set; }

        /// <summary>
        /// 目标视图ID.
        /// </summary>
        public string ViewID { get; set; }

        /// <summary>
        /// 正在拖动的热点索引.
        /// </summary>
        public int SinglePointIndex { get; set; }

        /// <summary>
        /// 结束位置X.
        /// </summary>
        public int EndX { get; set; }

        /// <summary>
        /// 结束位置Y.
        /// </summary>
        public int EndY { get; set; }
    }

    /// <summary>
    /// 改变矩形视图的尺寸.
    /// </summary>
    public class ResizeRectPointViewContract : IBaseContract
    {
        /// <summary>
        /// 目标白板的ID号.
        /// </summary>
        public String DestID { get; set; }

        /// <summary>
        /// 目标视图ID.
        /// </summary>
        public string ViewID { get; set; }

        /// <summary>
        /// 正在拖动的热点位置.
        /// </summary>
        public SOLTADEX.Paint.RectHotPointPosition PointPosition { get; set; }

        /// <summary>
        /// 结束位置X.
        /// </summary>
        public int EndX { get; set; }

        /// <summary>
        /// 结束位置Y.
        /// </summary>
        public int EndY { get; set; }
    }
}
