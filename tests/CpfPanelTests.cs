using CPF.Drawing;
using IoLu2Ej3bGrqR1Ks2aG;
using Xunit;

namespace SOLTADEX.Tests
{
    public class CpfPanelTests
    {
        [Fact]
        public void BitmapFactory_CreateBitmap_ReadsAFrameOfFourBytesAPixel()
        {
            byte[] frame = { 1, 2, 3, 255, 10, 20, 30, 128 };
            Bitmap bitmap = BitmapFactory.CreateBitmap(frame, 2, 1);
            Assert.Equal(2, bitmap.Width);
            Assert.Equal(1, bitmap.Height);
            byte a, r, g, b;
            using (BitmapLock bits = bitmap.Lock())
            {
                bits.GetPixel(1, 0, out a, out r, out g, out b);
            }
            Assert.Equal(new byte[] { 128, 30, 20, 10 }, new[] { a, r, g, b });
        }
    }
}
