/*
 * Holds a curve's state as plain settable properties with no logic: ID, selection, line style,
 * text content, colors and points.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using ESBasic;

namespace SOLTADEX.Service4Web
{
    public class CurveView2
    {
        public string ID { get; set; }
        public bool Selected { get; set; }

        public bool LineDash { get; set; }
        public bool CheckBoundary { get; set; }
        public float LineWidth { get; set; }
        public Color LineColor { get; set; }

        public string Content { get; set; }

        public Color Color4Moving { get; set; }

        /// <summary>
        /// No list is created by default, so this stays null until a caller assigns one.
        /// </summary>
        public List<Point> Points { get; set; }
    }
}
