/*
 * Holds a filled shape's state as plain settable properties with no logic: ID, selection, fill and
 * outline style, text content, colors and points.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using ESBasic;

namespace SOLTADEX.Service4Web
{
    public class TriangleView2
    {
        public string ID { get; set; }
        public bool Selected { get; set; }

        public Color FilledColor { get; set; }
        public float LineWidth { get; set; }
        public Color LineColor { get; set; }

        public string Content { get; set; }

        public Color Color4Moving { get; set; }

        /// <summary>
        /// Starts out null; callers must assign the list before reading it.
        /// </summary>
        public List<Point> Points { get; set; }
    }
}
