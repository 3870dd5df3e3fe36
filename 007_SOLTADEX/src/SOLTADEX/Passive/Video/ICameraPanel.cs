using System;
using System.Drawing;
using ESBasic;

namespace SOLTADEX.Passive.Video
{
    /// <summary>
    /// 显示摄像头视频的面板。
    /// </summary>
    public interface ICameraPanel
    {
        event CbGeneric PanelSizeChanged;

        Size PanelSize { get; }

        IntPtr GetWindowHandle();

        void PrepairRendering(bool useGpu);

        /// <summary>
        /// The rectangle, given from the panel's origin, in the coordinates the GPU renderer draws in.
        /// </summary>
        Rectangle Translate4GpuRender(Rectangle rectFromCurPanelOrigin);

        /// <summary>
        /// Draws one decoded frame into dest; para, when not null, is shown over it.
        /// </summary>
        void DrawImage(byte[] rgba, Size imgSize, Rectangle dest, VideoParameters para);
    }
}
