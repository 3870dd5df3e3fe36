/*
 * Static helpers that bridge application values to the CPF drawing library. One loads an embedded
 * image from a fixed resource root into a Bitmap. Three convert points and rectangles between
 * System.Drawing and CPF types. A text-fitting routine shortens a string to a pixel width by
 * measuring growing prefixes through the shared measuring helper, which gives a zero size for
 * empty text.
 */
using CPF;
using CPF.Controls;
using CPF.Drawing;
using CPF.Styling;
using System;
using System.Numerics;

namespace SOLTADEX.Linux
{
    /// <summary>
    /// CPF库里面一些辅助函数
    /// </summary>
    public static class CpfRenderHelper
    {
        /// <summary>
        /// 资源目录
        /// </summary>
        public const string ResourcesCatalog = "res://SOLTADEX.Linux/Resources/";

        /// <summary>
        /// 通过本地的图片路径生成CPF类型的Bitmap对象
        /// </summary>
        /// <param name="filePath">路径</param>
        /// <returns>CPF类型的Bitmap对象</returns>
        public static Bitmap FindAssetsBitmap(string filePath)
        {
            try
            {
                Bitmap img_return;
                string name = string.Format(ResourcesCatalog + "assets/img/{0}", filePath);
                Image img = null;

                // img is read straight after this call, so a bitmap is returned only if the
                // callback has already set img by then; otherwise the method yields null.
                ResourceManager.GetImage(name, (image) =>
                {
                    img = image;
                });
                if (img == null)
                {
                    img_return = null;
                }
                else
                {
                    img_return = new Bitmap(img);
                }
                return img_return;
            }
            catch (Exception ex)
            {
                // Any failure is shown to the user in a message box and turned into a null result,
                // so callers must check for null rather than catch.
                MessageBox.Show(ex.Message);
                return null;
            }
        }

        /// <summary>
        /// 将System的点转为CPF的点
        /// </summary>
        /// <param name="point">待转化点</param>
        /// <returns>CPF类型的点</returns>
        public static CPF.Drawing.Point Convert4System_Point(System.Drawing.Point point)
        {
            return new CPF.Drawing.Point(point.X, point.Y);
        }

        /// <summary>
        /// 将CPF的点转为System的点
        /// </summary>
        /// <param name="point">待转化点</param>
        /// <returns>System类型的点</returns>
        public static System.Drawing.Point Convert4CPF_Point(CPF.Drawing.Point point)
        {
            // The float coordinates are cast to int, which truncates toward zero: 3.7 becomes 3
            // and -3.7 becomes -3.
            return new System.Drawing.Point((int)point.X, (int)point.Y);
        }

        /// <summary>
        /// 将Rectangle转为Rect
        /// </summary>
        /// <param name="rectangle">待转化区域</param>
        /// <returns>CPF类型的区域</returns>
        public static Rect Convert4Rectangle(System.Drawing.Rectangle rectangle)
        {
            // Each int field is widened to float to match the Rect constructor.
            float x=rectangle.X;
            float y=rectangle.Y;
            float width=rectangle.Width;
            float height=rectangle.Height;
            return new Rect(x, y, width, height);
        }
        
        /// <summary>
        /// 依照宽度截断文本,超出部分以省略号表示
        /// </summary>
        /// <param name="s">文本</param>
        /// <param name="font">字体</param>
        /// <param name="AllWidth">宽度范围</param>
        /// <returns>截断后的文本</returns>
        public static string LimitText(string s, Font font, int AllWidth)
        {
            Size size = MeasureText(s, font);
            // Text strictly narrower than the limit comes back unchanged; text exactly as wide as
            // the limit counts as too wide and goes on to trimming.
            if (size.Width < AllWidth)
            {
                return s;
            }
            else
            {
                string tx = string.Empty;
                char[] cs = s.ToCharArray();
                // Prefixes grow one character at a time, with one measuring call per prefix tried.
                for (int i = 0; i < cs.Length - 1; i++)
                {
                    tx += cs[i].ToString();
                    Size s2 = MeasureText(tx, font);
                    if (s2.Width >= AllWidth)
                    {
                        // At the first prefix that reaches the limit, its last two characters are
                        // dropped and an ellipsis is added: if "abcd" is the first such prefix,
                        // the result is "ab...". Math.Max stops a one-character prefix from giving
                        // a negative length, so that case yields just "...".
                        tx = tx.Substring(0, Math.Max(0, tx.Length - 2));
                        tx += "...";
                        return tx;
                    }
                }
                // This is reached when no prefix tried reaches the limit, for example with empty
                // text and a limit of zero or below, where the loop never runs and an empty string
                // is returned.
                return tx;
            }
        }
        /// <summary>
        /// 字符尺寸
        /// </summary>
        /// <param name="text">文本</param>
        /// <param name="font">字体</param>
        /// <param name="maxWidth">最大宽度,0 表示不限</param>
        /// <returns>文本尺寸</returns>
        internal static Size MeasureText(string text, Font font, int maxWidth = 0)
        {
            Size size;
            // Null or empty text gets a zero size without calling the drawing factory.
            if (string.IsNullOrEmpty(text))
            {
                size = new Size(0, 0);
            }
            else if (maxWidth == 0)
            {
                // A maxWidth of 0 selects the overload that takes no width, matching the
                // documented meaning of 0 as unlimited.
                size = DrawingFactory.Default.MeasureString(text, font);
            }
            else
            {
                size = DrawingFactory.Default.MeasureString(text, font, maxWidth);
            }
            return size;
        }
    }
}
