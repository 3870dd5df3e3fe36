/*
 * The part of a UI control that video code needs: its size, a size-change event, and repaint by
 * Refresh or Invalidate.
 */
using System;
using System.Drawing;

namespace SOLTADEX.Passive.OSPlatform
{
    /// <summary>
    /// 继承此接口的Control可以获取视频的参数。
    /// </summary>
    public interface IUserControl
    {
        event EventHandler SizeChanged;

        void Refresh();

        void Invalidate();

        Size Size { get; }
    }
}
