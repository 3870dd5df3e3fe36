/*
 * A picture shape that keeps its image as encoded bytes, which are serialized, alongside a decoded
 * SoltadexImage, which is left out of JSON. Setting ImageData clears the decoded copy. The Image
 * getter then decodes the bytes again on first read. Rotate turns the base rectangle and the
 * image, then re-encodes the bytes so the two stay in step.
 */
using BitmapConversion;
using Newtonsoft.Json;
using SOLTADEX.Passive;
using System;
using System.Drawing;
using System.Runtime.CompilerServices;

namespace SOLTADEX.Paint
{
    [Serializable]
    public class PictureView : BaseRectangleView
    {
        private byte[] imageData;
        /// <summary>
        /// Cached decoded image; it is null after ImageData is set, after Dispose, and after
        /// deserialization until Image is read.
        /// </summary>
        private SoltadexImage image;

        public override ViewType ViewType
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return ViewType.Picture;
            }
        }

        public byte[] ImageData
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {                
                return imageData;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {                
                imageData = value;
                // Clearing the cache makes the next read of Image decode the new bytes instead of
                // returning the old picture.
                this.image = null;
            }
        }

        [JsonIgnore]
        public SoltadexImage Image
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                SoltadexImage result;
                // Decoding happens only when the cache is empty and bytes exist; with null bytes
                // the getter returns null.
                if (this.image == null && this.imageData != null)
                {
                    this.image = BitmapFactory.BytesToSoltadexImage(this.imageData);
                }
                result = image;
                return result;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public PictureView()
        {
        }

        /// <summary>
        /// The image is kept as its bytes too, so the view carries it when serialized.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public PictureView(Rectangle rect, SoltadexImage image)
            : base(rect, false)
        {
            this.image = image;
            this.imageData = BitmapFactory.SoltadexImageToBytes(image);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public PictureView(SoltadexImage image)
            : this(new Rectangle(new Point(0, 0), image.Size), image)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public PictureView(SoltadexImage image, Point location)
            : this(new Rectangle(location, image.Size), image)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Draw(ISysRender g)
        {
            // Without an image nothing is drawn, not even the border or the selection boundary.
            if (Image == null)
            {
                return;
            }
            // The border goes down first, then the image over the same rectangle, then the
            // selection boundary on top.
            g.DrawRectangle(LineColor, Rectangle, LineWidth, LineDash);
            g.DrawImage(Image, Rectangle);
            DrawBoundaryOnSelected(g);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Dispose()
        {
            base.Dispose();
            // Only the decoded copy is dropped; the bytes remain, so a later read of Image would
            // decode them again.
            this.image = null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Rotate(RotateAngle angle)
        {
            base.Rotate(angle);
            // Reading Image rather than the field decodes the bytes first if the cache is empty.
            // The angle is passed to BitmapFactory.Rotate as an int, and the bytes are re-encoded
            // so serialization carries the rotated picture.
            this.image = BitmapFactory.Rotate(this.Image, (int)angle);
            this.imageData = BitmapFactory.SoltadexImageToBytes(this.image);
        }
    }
}
