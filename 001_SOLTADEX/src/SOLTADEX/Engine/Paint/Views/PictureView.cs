/*
 * A rectangular view that carries a picture as a raw byte array alongside its inherited rectangle
 * geometry.
 */
using System;


namespace SOLTADEX.Engine.Paint.Views
{
    [Serializable]
    public class PictureView : BaseRectangleView
    {
        private byte[] imageData;
        public byte[] ImageData
        {
            get { return imageData; }
            set { imageData = value; }
        }
    }
}
