namespace SOLTADEX.Paint
{
    /// <summary>
    /// The values are fixed numbers, so existing numbers must not change; append new ones at the
    /// end.
    /// </summary>
    public enum ViewType
    {
        None = 0,
        Operation = 1,
        Line = 2,
        DirectionLine = 3,
        BidirectionLine = 4,
        Rectangle = 5,
        Ellipse = 6,
        Triangle = 7,
        Elbow = 8,
        Text = 9,
        Picture = 10,
        Curve = 11,
        Square = 12
    }

}

namespace SOLTADEX.Passive
{
    /// <summary>
    /// 图形直线带箭头的样式
    /// </summary>
    public enum LineArrowStyle
    {
        None = 0,
        Direction = 1,
        Bidirection = 2,
        /// <summary>
        /// A head on the end point of the segment drawn, as Direction.
        /// </summary>
        End = Direction
    }
}

namespace SOLTADEX.Paint
{

    /// <summary>
    /// The direction of the first segment of an elbow connector.
    /// </summary>
    public enum ElbowType
    {
        Vertical = 0,
        Horizontal = 1      
    }
}
