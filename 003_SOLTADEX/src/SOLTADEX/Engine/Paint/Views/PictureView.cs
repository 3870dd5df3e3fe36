/*
 * Paints a GDI+ image into a view rectangle and rotates or flips that image in place. Constructors
 * take an explicit rectangle or derive one from the image size, placed at the origin or at a given
 * point. Quarter turns also pass the angle on to the base rotation, while flips change only the
 * image.
 */
namespace SOLTADEX.Engine.Paint.Views
{ 
    using System;
    using System.Drawing;
    /// <summary>
    /// 图片视图类
    /// </summary>
    [Serializable]
    public class PictureView : BaseRectangleView
    {
        Image _image;

        public Image Image
        {
            get { return _image; }
        }

        public PictureView(Rectangle rect, Image _image)
            : base(rect)
        {
            this._image = _image;
        }

        /// <summary>
        /// Places the view at the origin with the image's own size, so a 200x100 image gives
        /// Rectangle(0, 0, 200, 100).
        /// </summary>
        public PictureView(Image _image)
            : this(new Rectangle(0, 0, _image.Width, _image.Height), _image)
        {
        }

        public PictureView(Image _image, Point pt)
            : this(new Rectangle(pt, _image.Size), _image)
        {
        }

        public override void Draw(Graphics g)
        {
            // DrawImage scales the image to fill Rect, so a rectangle whose size differs from the
            // image stretches it.
            g.DrawImage(_image, base.Rect);
        }
        #region IDisposable 成员

        public override void Dispose()
        {
        }

        #endregion IDisposable 成员

        #region 旋转
        /// <summary>
        /// RotateFlip changes the referenced Image object itself, so every holder of that same
        /// Image sees the result.
        /// </summary>
        public override void Rotate(RotateAngle angle)
        {
            switch (angle)
            {
                case RotateAngle.TurnLeft:
                    _image.RotateFlip(RotateFlipType.Rotate270FlipNone);
                    base.Rotate(angle);
                    break;
                case RotateAngle.TurnRight:
                    _image.RotateFlip(RotateFlipType.Rotate90FlipNone);
                    base.Rotate(angle);
                    break;
                case RotateAngle.VFilp:
                    _image.RotateFlip(RotateFlipType.RotateNoneFlipX);
                    break;
                case RotateAngle.HFilp:
                    _image.RotateFlip(RotateFlipType.RotateNoneFlipY);
                    break;
                default:
                    break;
            }

        }
        #endregion 旋转
    }
}
