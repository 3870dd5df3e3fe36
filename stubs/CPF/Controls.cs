// A plain stand-in for the cross-platform UI framework CPF, which can't be had: only what this tree calls, with the least behaviour that lets it run.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using CPF.Drawing;

namespace CPF.Controls
{
    public enum Orientation
    {
        Vertical,
        Horizontal,
    }

    public enum VerticalAlignment
    {
        Stretch,
        Center,
    }

    public enum Stretch
    {
        None,
        UniformToFill,
    }

    public enum BorderType
    {
        BorderThickness,
    }

    public class Control : UIElement
    {
        public object CommandContext { get => GetValue<object>(); set => SetValue(value); }

        public ViewFill Foreground { get => GetValue<ViewFill>(); set => SetValue(value); }

        public string FontFamily { get => GetValue<string>(); set => SetValue(value); }

        public float FontSize { get => GetValue<float>(); set => SetValue(value); }

        public ViewFill BorderFill { get => GetValue<ViewFill>(); set => SetValue(value); }

        public Thickness BorderThickness { get => GetValue<Thickness>(); set => SetValue(value); }

        public BorderType BorderType { get => GetValue<BorderType>(); set => SetValue(value); }

        public ThicknessField Padding { get => GetValue<ThicknessField>(); set => SetValue(value); }

        /// <summary>The first descendant whose PresenterFor is this control, with the given Name and type; null if none.</summary>
        public T FindPresenterByName<T>(string name) where T : UIElement
        {
            return Find<T>(this, name);
        }

        private T Find<T>(UIElement parent, string name) where T : UIElement
        {
            foreach (UIElement child in parent.Children)
            {
                T match = child as T;
                if (match != null && child.PresenterFor == this && child.Name == name)
                {
                    return match;
                }
                match = Find<T>(child, name);
                if (match != null)
                {
                    return match;
                }
            }
            return null;
        }
    }

    public class View : Control
    {
        /// <summary>Names a style sheet to apply; no styles are applied here, the path is only kept.</summary>
        public void LoadStyleFile(string path, bool reload = true)
        {
            StyleFiles.Add(path);
        }

        internal List<string> StyleFiles { get; } = new List<string>();
    }

    public class ClosingEventArgs : EventArgs
    {
        public bool Cancel { get; set; }
    }

    /// <summary>
    /// A top-level window. Show/ShowDialog initialise it; nothing appears on a screen. Setting
    /// DialogResult closes the window; Close raises Closing and, unless cancelled, ends ShowDialog's
    /// task with DialogResult.
    /// </summary>
    public class Window : View
    {
        private System.Threading.Tasks.TaskCompletionSource<object> dialog;

        public string Title { get => GetValue<string>(); set => SetValue(value); }

        public bool TopMost { get => GetValue<bool>(); set => SetValue(value); }

        public PixelPoint Position { get => GetValue<PixelPoint>(); set => SetValue(value); }

        /// <summary>The screen the window is on: the first screen.</summary>
        public CPF.Platform.Screen Screen => CPF.Platform.Screen.AllScreens[0];

        public bool IsClosed { get; private set; }

        public object DialogResult
        {
            get => GetValue<object>();
            set
            {
                SetValue(value);
                Close();
            }
        }

        public event EventHandler<ClosingEventArgs> Closing;

        public void Show()
        {
            IsClosed = false;
            Initialize();
        }

        /// <summary>Shows the window; the task ends, with DialogResult, when the window closes.</summary>
        public System.Threading.Tasks.Task<object> ShowDialog(Window owner)
        {
            dialog = new System.Threading.Tasks.TaskCompletionSource<object>();
            var task = dialog.Task;
            Show();
            return task;
        }

        /// <summary>Shows the window and returns DialogResult as it stands once initialised; with no one to answer, it does not wait.</summary>
        public object ShowDialogSync(Window owner)
        {
            Show();
            return DialogResult;
        }

        public void Close()
        {
            if (IsClosed)
            {
                return;
            }
            var args = new ClosingEventArgs();
            Closing?.Invoke(this, args);
            if (args.Cancel)
            {
                return;
            }
            IsClosed = true;
            var pending = dialog;
            dialog = null;
            pending?.TrySetResult(DialogResult);
        }
    }

    /// <summary>The frame (title bar and edges) round a window's content; here it just holds the content.</summary>
    public class WindowFrame : Control
    {
        public WindowFrame(Window window, UIElement content)
        {
            Window = window;
            Width = "100%";
            Height = "100%";
            if (content != null)
            {
                Children.Add(content);
            }
        }

        public Window Window { get; }
    }

    public class ContentControl : Control
    {
        /// <summary>Text or an element; an element becomes the only child.</summary>
        public object Content
        {
            get => GetValue<object>();
            set
            {
                if (SetValue(value))
                {
                    Children.Clear();
                    UIElement element = value as UIElement;
                    if (element != null)
                    {
                        Children.Add(element);
                    }
                }
            }
        }
    }

    public class Button : ContentControl
    {
    }

    public class ScrollViewer : ContentControl
    {
        public float HorizontalOffset { get => GetValue<float>(); set => SetValue(value); }

        public float VerticalOffset { get => GetValue<float>(); set => SetValue(value); }
    }

    public class Border : Control
    {
        /// <summary>The element inside the border; it becomes the only child.</summary>
        public UIElement Child
        {
            get => GetValue<UIElement>();
            set
            {
                if (SetValue(value))
                {
                    Children.Clear();
                    if (value != null)
                    {
                        Children.Add(value);
                    }
                }
            }
        }

        public CornerRadius CornerRadius { get => GetValue<CornerRadius>(); set => SetValue(value); }
    }

    public class TextBlock : Control
    {
        public string Text { get => GetValue<string>(); set => SetValue(value); }
    }

    public class TextBox : Control
    {
        public string Text { get => GetValue<string>() ?? ""; set => SetValue(value); }

        public void AppentText(string text)
        {
            Text = Text + text;
        }
    }

    public class Picture : UIElement
    {
        /// <summary>An image, or the text naming one.</summary>
        public object Source { get => GetValue<object>(); set => SetValue(value); }

        public Stretch Stretch { get => GetValue<Stretch>(); set => SetValue(value); }
    }

    public class ProgressBar : Control
    {
        public double Minimum { get => GetValue<double>(); set => SetValue(value); }

        public double Maximum { get => GetValue<double>(); set => SetValue(value); }

        public double Value { get => GetValue<double>(); set => SetValue(value); }
    }

    /// <summary>A row's height; the default (0) stands for a star row that takes what is left.</summary>
    public struct GridLength
    {
        public GridLength(float value)
        {
            Value = value;
        }

        public float Value { get; }

        public static implicit operator GridLength(float value)
        {
            return new GridLength(value);
        }
    }

    public class RowDefinition
    {
        public GridLength Height { get; set; }
    }

    public class Grid : UIElement
    {
        public static Attached<int> RowIndex { get; } = new Attached<int>(nameof(RowIndex));

        public static Attached<int> RowSpan { get; } = new Attached<int>(nameof(RowSpan));

        public Collection<RowDefinition> RowDefinitions { get; } = new Collection<RowDefinition>();
    }

    public class StackPanel : UIElement
    {
        public Orientation Orientation { get => GetValue<Orientation>(); set => SetValue(value); }
    }

    public class WrapPanel : UIElement
    {
    }

    /// <summary>A control holding a list of items (texts or elements). Setting Items copies the given ones in.</summary>
    public class ItemsControl<T> : Control
    {
        private IList items = new List<object>();

        public IList Items
        {
            get => items;
            set
            {
                var list = new List<object>();
                if (value != null)
                {
                    foreach (object item in value)
                    {
                        list.Add(item);
                    }
                }
                items = list;
                OnPropertyChanged(nameof(Items), null, list);
            }
        }
    }

    public class MenuItem : ItemsControl<MenuItem>
    {
        public object Header { get => GetValue<object>(); set => SetValue(value); }

        public object Icon { get => GetValue<object>(); set => SetValue(value); }

        public bool IsChecked { get => GetValue<bool>(); set => SetValue(value); }
    }

    public class ContextMenu : ItemsControl<MenuItem>
    {
        public bool IsOpen { get => GetValue<bool>(); set => SetValue(value); }
    }

    /// <summary>A drop-down list. Setting SelectedIndex raises SelectionChanged and runs the "SelectionChanged" commands.</summary>
    public class ComboBox : ItemsControl<object>
    {
        public ComboBox()
        {
            SetDefault(nameof(SelectedIndex), -1);
        }

        public int SelectedIndex
        {
            get => GetValue<int>();
            set
            {
                if (SetValue(value))
                {
                    SelectionChanged?.Invoke(this, EventArgs.Empty);
                    RaiseEvent(EventArgs.Empty, nameof(SelectionChanged));
                }
            }
        }

        /// <summary>The selected item; null when the index is outside the items.</summary>
        public object SelectedValue
        {
            get
            {
                int index = SelectedIndex;
                return index >= 0 && index < Items.Count ? Items[index] : null;
            }
        }

        /// <summary>The selected items: none or the one selected.</summary>
        public IEnumerable<object> SelectedItems
        {
            get
            {
                object value = SelectedValue;
                return value == null ? new object[0] : new[] { value };
            }
        }

        public bool IsDropDownOpen { get => GetValue<bool>(); set => SetValue(value); }

        public event EventHandler SelectionChanged;
    }

    /// <summary>A message box. With no one to answer, it answers at once with null (dismissed).</summary>
    public static class MessageBox
    {
        public static System.Threading.Tasks.Task<object> Show(string text, string title = null, Window owner = null)
        {
            System.Diagnostics.Trace.WriteLine(text, title ?? "MessageBox");
            return System.Threading.Tasks.Task.FromResult<object>(null);
        }
    }

    public class FileDialogFilter
    {
        public string Name { get; set; }

        /// <summary>Extensions separated by ';'.</summary>
        public string Extensions { get; set; }
    }

    /// <summary>An open-file dialog. With no one to choose, the task gives no files (an empty array).</summary>
    public class OpenFileDialog
    {
        public string Title { get; set; }

        public bool AllowMultiple { get; set; }

        public List<FileDialogFilter> Filters { get; set; } = new List<FileDialogFilter>();

        public System.Threading.Tasks.Task<string[]> ShowAsync(Window owner)
        {
            return System.Threading.Tasks.Task.FromResult(new string[0]);
        }
    }

    /// <summary>A save-file dialog. With no one to choose, the task gives null (no file).</summary>
    public class SaveFileDialog
    {
        public string Title { get; set; }

        public string InitialFileName { get; set; }

        public System.Threading.Tasks.Task<string> ShowAsync(Window owner)
        {
            return System.Threading.Tasks.Task.FromResult<string>(null);
        }
    }
}
