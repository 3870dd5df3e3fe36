/*
 * Displays video frames in a CPF control. DrawImage wraps an RGBA buffer as a bitmap, stores it
 * with its rectangles and parameters, and requests a repaint; OnRender then paints the latest
 * frame and the parameter text. PanelSizeChanged is raised both when the desired size changes and
 * when a render sees a size different from the last one recorded.
 */
using CPF.Drawing;
using BitmapConversion;
using SOLTADEX.Passive;
using SOLTADEX.Passive.Video;
using System;
using System.Drawing;

namespace SOLTADEX.Linux
{
    [CPF.Design.DesignerLoadStyle("res://$safeprojectname$/Stylesheet1.css")]
    public class CameraPanel : CPF.Controls.Control, ICameraPanel
    {

        public event ESBasic.CbGeneric PanelSizeChanged;

        protected override void InitializeComponent()
        {
            this.DesiredSizeChanged += (a, b) =>
            {
                this.PanelSizeChanged?.Invoke();
                this.lastActualSize = this.PanelSize;
            };
        }

        /// <summary>
        /// Last size reported to PanelSizeChanged handlers, used by OnRender to detect resizes.
        /// </summary>
        private System.Drawing.Size lastActualSize;
        public System.Drawing.Size PanelSize
        {
            get { return new System.Drawing.Size((int)this.ActualSize.Width, (int)this.ActualSize.Height); }
        }

        private CPF.Drawing.Bitmap frame;
        private VideoParameters videoParameters;
        private CPF.Drawing.Rect SourceRect;
        private CPF.Drawing.Rect DestRect;
        private CPF.Drawing.Point textPoint;
        private CPF.Drawing.Brush brush;
        private CPF.Drawing.Font textFont;
        public void DrawImage(byte[] rgba, System.Drawing.Size imgSize, System.Drawing.Rectangle dest, VideoParameters para)
        {
            // The previous bitmap is kept so it can be disposed only after the new frame is in
            // place and a repaint requested.
            CPF.Drawing.Bitmap old = this.frame;
            CPF.Drawing.Bitmap map = BitmapFactory.CreateBitmap(rgba, imgSize.Width, imgSize.Height);
            CPF.Drawing.Rect r = new CPF.Drawing.Rect(dest.X, dest.Y, dest.Width, dest.Height);
            // The first rectangle comes from dest; the second spans the whole image, e.g.
            // 0,0,640,480 for a 640x480 frame.
            this.SourceRect = r;
            this.DestRect = new CPF.Drawing.Rect(0, 0, imgSize.Width, imgSize.Height);
            this.frame = map;
            this.videoParameters = para;
            this.Invalidate();
            if (old != null)
            {
                old.Dispose();
            }
        }
        protected override void OnRender(DrawingContext dc)
        {
            base.OnRender(dc);
            if (this.frame != null)
            {
                dc.DrawImage(this.frame, this.SourceRect, this.DestRect);
                if (this.videoParameters != null)
                {
                    dc.DrawString(textPoint, brush, this.videoParameters.ToString(), textFont);
                }
            }
            // Recording the new size before invoking the event makes the handler fire once per
            // size change.
            if (!(this.lastActualSize.Width == ActualSize.Width && this.lastActualSize.Height == ActualSize.Height))
            {
                this.lastActualSize = this.PanelSize;
                var a =  this.PanelSizeChanged;
                a?.Invoke();
            }
        }

        public IntPtr GetWindowHandle()
        {
            // Returns IntPtr.Zero; no native handle is exposed.
            return IntPtr.Zero;
        }

        public void PrepairRendering(bool useGpu)
        {

        }

        public void ClearImage()
        {

        }

        public Rectangle Translate4GpuRender(Rectangle rectFromCurPanelOrigin)
        {
            // Returns the rectangle unchanged.
            return rectFromCurPanelOrigin;
        }
    }
}
