/*
 * Keeps a paint panel's laser-pointer state: the local and remote pointer colors, the local
 * visibility flag and the remote pointer's position, with events for pointer movement, visibility
 * and workspace scrolling. Setting the local color also derives the remote color through
 * ColorHelper.ReverseColor. The remote position is kept in canvas coordinates and shifted by the
 * panel's ScrollCanvasPos before it is raised. Dispose sets a closing flag and drops the pointer
 * subscribers.
 */
using System;
using System.Drawing;
using System.Management;
using ESBasic;
using ESBasic.Helpers;
using SOLTADEX.Passive;

using System.Runtime.CompilerServices;
namespace SOLTADEX.Paint
{
    /// <summary>
    /// 光笔和屏幕浏览的
    /// </summary>
    public class WorkSpaceDevice:IDisposable
    {
        /// <summary>
        /// Red locally and blue remotely are only defaults; the remote color changes whenever
        /// LaserPointerColor is set.
        /// </summary>
        private System.Drawing.Color localLaserPointerColor = Color.Red;
        private System.Drawing.Color remoteLaserPointerColor = Color.Blue;
        private IPaintPanel panel;
        private CoordinateTransformatter transformatter;
        public event CbGeneric<Point> LaserPointerPositionChanged;//可能是自己的，也可能是别人的
        private EventSafeTrigger pulseTrigger;
        /// <summary>
        /// Volatile so that a read on another thread sees the value Dispose writes.
        /// </summary>
        private volatile bool isClosing = false;
        private Point scrollPosition;
        public event CbGeneric<bool> LaserPointerVisibleChanged;
        public event CbGeneric<Point> WorkSpaceScrollPositionChanged;

        public bool SpringEventWhenScrollWorkSpace 
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
get; 
            [MethodImpl(MethodImplOptions.NoInlining)]
set; 
        } = true;

        /// <summary>
        /// 仅本地修改
        /// </summary>
        public bool LaserPointerVisible {
            [MethodImpl(MethodImplOptions.NoInlining)]
get; 
            [MethodImpl(MethodImplOptions.NoInlining)]
set;
        } = true;

        public Color LaserPointerColor {
            [MethodImpl(MethodImplOptions.NoInlining)]
get
            {
                return localLaserPointerColor;
            }
            // Setting this overwrites the remote color with the reverse of the new color, so a
            // custom remote color must be set after this one.
            [MethodImpl(MethodImplOptions.NoInlining)]
set
            {
                localLaserPointerColor = value;
                remoteLaserPointerColor = ColorHelper.ReverseColor(localLaserPointerColor);
            }
        }
        public Color RemoteLaserPointerColor 
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
get
            {
                return remoteLaserPointerColor;
            }
            // Changes only the remote color and leaves the local color as it is.
            [MethodImpl(MethodImplOptions.NoInlining)]
set
            {
                this.remoteLaserPointerColor = value;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
public WorkSpaceDevice(IPaintPanel _panel,CoordinateTransformatter formatter)
        {
            panel = _panel;

            transformatter = formatter;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
private void CheckLocalPointer(int value)
        {
            //看自己是否鼠标有按着
            LaserPointerVisible = LaserPointerVisible;
        }


/// <summary>
/// The position is built only when there is a subscriber, and it needs RemoteLaserPointerPosition
/// to have a value, since reading Value on a null Point? throws InvalidOperationException.
/// </summary>
[MethodImpl(MethodImplOptions.NoInlining)]
private void RaiseLaserPointerPositionChanged()
        {
            if (this.LaserPointerPositionChanged != null)
            {
                // Turns canvas coordinates into view coordinates: remote (300,200) with
                // ScrollCanvasPos (100,50) gives (200,150).
                Point remoteLaserPointerPos = new Point(this.RemoteLaserPointerPosition.Value.X - panel.ScrollCanvasPos.X,
                    this.RemoteLaserPointerPosition.Value.Y - panel.ScrollCanvasPos.Y);
                LaserPointerPositionChanged(remoteLaserPointerPos);//始终是对方的
            }
        }

        /// <summary>
        /// Only passes the position on to subscribers; it neither stores it in scrollPosition nor
        /// checks SpringEventWhenScrollWorkSpace.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
public void SetScrollPosition(Point position)
        {
            if (WorkSpaceScrollPositionChanged != null)
            {
                WorkSpaceScrollPositionChanged(position);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
private void DrawRemoteLaserPointer(ISysRender renderer)
        {
            Point remoteTextBoxPosition = new Point(this.RemoteLaserPointerPosition.Value.X - panel.ScrollCanvasPos.X,
                this.RemoteLaserPointerPosition.Value.Y - panel.ScrollCanvasPos.Y);
        }
        /// <summary>
        /// Holds canvas coordinates, or null while no remote position is known.
        /// </summary>
        public Point? RemoteLaserPointerPosition { [MethodImpl(MethodImplOptions.NoInlining)]
get; [MethodImpl(MethodImplOptions.NoInlining)]
set; }


        [MethodImpl(MethodImplOptions.NoInlining)]
public void ClearEvent()
        {
            // WorkSpaceScrollPositionChanged is not cleared, so its subscribers stay attached.
            LaserPointerPositionChanged = null;
            LaserPointerVisibleChanged = null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
public void Dispose()
        {
            // The flag is set before the subscribers are cleared.
            isClosing = true;
            ClearEvent();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
private void PulseLoop()
        {
        }
    }
}
