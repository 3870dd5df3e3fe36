/*
 * Declares one drawable, cloneable and disposable shape. It has style values, each with a change
 * event keyed by view ID, plus geometry and selection. It draws in place or as a preview, and is
 * edited by move, resize and rotation. A resize starts from HotPointTest, whose IResizeAction is
 * passed to both DrawOnResizing and Resize.
 */
using System.Drawing;
using System;
using ESBasic;
using ESBasic.ObjectManagement.Managers;
using SOLTADEX.Passive;

namespace SOLTADEX.Paint
{
    public interface IView : ICloneable, IDisposable
    {
        event CbGeneric<string, Color> FilledColorChanged;

        event CbGeneric<string, Color> LineColorChanged;

        event CbGeneric<string, Boolean> LineDashChanged;

        event CbGeneric<string, float> LineWidthChanged;

        event CbGeneric<string, Boolean> SelectedChanged;

        event CbGeneric<string, TextFont> TextFontChanged;

        event CbGeneric<string, string> ContentChanged;
        
        Boolean CheckBoundary { get; set; }

        Color FilledColor { get; set; }

        /// <summary>
        /// Each style has both a settable property and a Set method; which of the two raises the
        /// change event is up to the implementation.
        /// </summary>
        void SetFilledColor(Color color);

        Color LineColor { get; set; }

        void SetLineColor(Color color);

        float LineWidth { get; set; }

        void SetLineWidth(float width);

        Boolean LineDash { get; set; }

        void SetLineDash(Boolean isDash);

        TextFont TextFont { get; set; }

        void SetTextFont(TextFont font);

        string Content { get; set; }

        void SetContent(string content);

        /// <summary>
        /// This string ID is what pages, works and their events use to name the view.
        /// </summary>
        string ID { get; set; }

        Point Center { get; }

        Rectangle Bounds { get; }

        Boolean Selected { get; set; }

        Color Color4Moving { get; set; }

        Rectangle? CanvasBoundary { get; set; }

        Boolean AllowRotate { get; }

        void Draw(ISysRender g);

        /// <summary>
        /// Draws the view as it would stand after being dragged from start to ptNow.
        /// </summary>
        void DrawOnMoving(ISysRender g, Point start, Point ptNow);

        /// <summary>
        /// Draws the view as it would stand after the handle of action is dragged to ptNow.
        /// </summary>
        void DrawOnResizing(IResizeAction action, ISysRender g, Point ptNow);

        Boolean Contains(Point pt);

        void Move(int deltX, int deltY);

        void Resize(IResizeAction action, Point ptNow);

        void Rotate(RotateAngle angle);

        IResizeAction HotPointTest(Point pt);

        void OnClick(IPaintPanel panel, CoordinateTransformatter transformatter);

        /// <summary>
        /// Takes the same start and current points as DrawOnMoving.
        /// </summary>
        Rectangle GetInflateRegion(Point start, Point ptNow);
    }
}
