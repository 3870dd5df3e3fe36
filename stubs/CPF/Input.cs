// A plain stand-in for the cross-platform UI framework CPF, which can't be had: only what this tree calls, with the least behaviour that lets it run.
using System;
using CPF.Drawing;

namespace CPF.Input
{
    /// <summary>Keys; the numbers are the Windows virtual-key codes, as the tree uses (int)key as a key code.</summary>
    public enum Keys
    {
        Enter = 13,
        Escape = 27,
    }

    [Flags]
    public enum InputModifiers
    {
        None = 0,
        Control = 1,
    }

    public enum MouseButton
    {
        None,
        Left,
        Right,
    }

    public enum MouseButtonState
    {
        Released,
        Pressed,
    }

    public class MouseEventArgs : RoutedEventArgs
    {
        /// <summary>Where the pointer is, relative to the element.</summary>
        public Point Location { get; set; }

        public MouseButtonState LeftButton { get; set; }
    }

    public class MouseButtonEventArgs : MouseEventArgs
    {
        /// <summary>The button that went down or up.</summary>
        public MouseButton MouseButton { get; set; }
    }

    public class MouseWheelEventArgs : MouseEventArgs
    {
        public Vector Delta { get; set; }
    }

    public class KeyEventArgs : RoutedEventArgs
    {
        public Keys Key { get; set; }

        public InputModifiers Modifiers { get; set; }
    }

    public class GotFocusEventArgs : RoutedEventArgs
    {
    }

    /// <summary>The mouse pointer; Location is its screen position, set by whoever moves it.</summary>
    public class MouseDevice
    {
        public static PixelPoint Location { get; set; }
    }

    public enum DataFormat
    {
        Image,
    }

    /// <summary>The clipboard; nothing is ever on it here.</summary>
    public static class Clipboard
    {
        public static object GetData(DataFormat format)
        {
            return null;
        }
    }
}
