using System.Drawing;

namespace SOLTADEX.Service4Web
{
    /// <summary>
    /// 颜色改变
    /// </summary>
    public class ColorChangedContract : ViewBaseContract
    {
        /// <summary>
        /// 颜色
        /// </summary>
        public Color Color { get; set; }
    }
}
