/*
 * Small extension helpers for CPF controls and windows: a control's bounds as a System.Drawing
 * rectangle, a bool turned into a visibility, an image's encoded bytes written to a new file, and
 * a modal child shown centred over its parent.
 */
using CPF;
using CPF.Controls;
using CPF.Drawing;
using System.IO;
using System.Threading.Tasks;

namespace Extensions
{
    internal static class ControlExtensions
    {
        public static System.Drawing.Rectangle GetBoundsOnScreen(this Control control)
        {
            Point ptTopLeft = control.TransformPoint(new Point(0, 0));
            Size sz = control.ActualSize;
            // Position and size are truncated to whole numbers, so 10.7 becomes 10.
            return new System.Drawing.Rectangle((int)ptTopLeft.X, (int)ptTopLeft.Y, (int)sz.Width, (int)sz.Height);
        }

        public static CPF.Visibility ToVisibility(this bool value)
        {
            return value ? CPF.Visibility.Visible : CPF.Visibility.Collapsed;
        }

        public static void SaveToFile(this Image img, string fileName)
        {
            // CreateNew makes this throw IOException when the file already exists, so an existing
            // file is never overwritten.
            using (FileStream file = new FileStream(fileName, FileMode.CreateNew))
            {
                byte[] datas = BitmapEncoder.ToBytes(img);
                file.Write(datas, 0, datas.Length);
                file.Flush();
                file.Close();
            }
        }

        //打开的子窗口依赖，跟母窗口在一起
        public static Task<object> ShowCentered(this Window child, Window mother)
        {
            child.TopMost = true;
            Task<object> r = child.ShowDialog(mother);
            // Centring runs after ShowDialog has been started, and TopMost is cleared again before
            // the task is returned.
            child.CenterOver(mother);
            child.TopMost = false;
            return r;
        }

        public static void CenterOver(this Window child, Window host)
        {
            if (child == null || host == null)
                return;
            // Offsets by half the size gap, using integer division. A host at (100,50) sized
            // 800x600 with a child of 400x300 gives (300,200).
            child.Position = new PixelPoint(host.Position.X + (int)(host.Width.Value - child.Width.Value) / 2,
                                       host.Position.Y + (int)(host.Height.Value - child.Height.Value) / 2);
        }
    }
}
