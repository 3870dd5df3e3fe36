// A plain stand-in for the cross-platform UI framework CPF, which can't be had: only what this tree calls, with the least behaviour that lets it run.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace CPF
{
    /// <summary>
    /// Base of every CPF object: a per-object property store that raises PropertyChanged when a
    /// stored value changes, and the per-object command table (event name to handlers).
    /// </summary>
    public class CpfObject
    {
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public event EventHandler<CPFPropertyChangedEventArgs> PropertyChanged;

        /// <summary>Handlers bound to event names; UIElement.RaiseEvent calls the ones bound to the raised event.</summary>
        public CommandCollection Commands { get; } = new CommandCollection();

        /// <summary>The stored value of the property, or default(T) when none was stored.</summary>
        protected T GetValue<T>([CallerMemberName] string propertyName = null)
        {
            object value;
            if (values.TryGetValue(propertyName, out value) && value is T)
            {
                return (T)value;
            }
            return default(T);
        }

        /// <summary>Stores the value; when it differs from the stored one OnPropertyChanged is called. Returns whether it changed.</summary>
        protected bool SetValue<T>(T value, [CallerMemberName] string propertyName = null)
        {
            object oldValue;
            values.TryGetValue(propertyName, out oldValue);
            if (Equals(oldValue, value))
            {
                return false;
            }
            values[propertyName] = value;
            OnPropertyChanged(propertyName, oldValue, value);
            return true;
        }

        /// <summary>Sets a starting value without raising anything.</summary>
        internal void SetDefault(string propertyName, object value)
        {
            values[propertyName] = value;
        }

        protected virtual void OnPropertyChanged(string propertyName, object oldValue, object newValue)
        {
            PropertyChanged?.Invoke(this, new CPFPropertyChangedEventArgs(propertyName, oldValue, newValue));
        }
    }

    public class CPFPropertyChangedEventArgs : EventArgs
    {
        public CPFPropertyChangedEventArgs(string propertyName, object oldValue, object newValue)
        {
            PropertyName = propertyName;
            OldValue = oldValue;
            NewValue = newValue;
        }

        public string PropertyName { get; }

        public object OldValue { get; }

        public object NewValue { get; }
    }

    /// <summary>Event name to handlers; written with collection initialisers as { "Click", handler }.</summary>
    public class CommandCollection : IEnumerable
    {
        private readonly List<KeyValuePair<string, Action<CpfObject, object>>> items = new List<KeyValuePair<string, Action<CpfObject, object>>>();

        public void Add(string eventName, Action<CpfObject, object> handler)
        {
            items.Add(new KeyValuePair<string, Action<CpfObject, object>>(eventName, handler));
        }

        /// <summary>Calls, in the order added, every handler bound to the event name.</summary>
        internal void Invoke(CpfObject sender, string eventName, object args)
        {
            foreach (var item in items.ToArray())
            {
                if (item.Key == eventName)
                {
                    item.Value(sender, args);
                }
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return items.GetEnumerator();
        }
    }

    public class RoutedEventArgs : EventArgs
    {
        public bool Handled { get; set; }
    }

    public enum Visibility
    {
        Visible,
        Collapsed,
    }

    /// <summary>A mouse pointer shape; only the named ones in Cursors exist.</summary>
    public class Cursor
    {
        internal Cursor(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public override string ToString()
        {
            return Name;
        }
    }

    public static class Cursors
    {
        public static Cursor Arrow { get; } = new Cursor("Arrow");

        public static Cursor Wait { get; } = new Cursor("Wait");

        public static Cursor Hand { get; } = new Cursor("Hand");

        public static Cursor Cross { get; } = new Cursor("Cross");

        public static Cursor No { get; } = new Cursor("No");

        public static Cursor DragCopy { get; } = new Cursor("DragCopy");

        public static Cursor SizeAll { get; } = new Cursor("SizeAll");

        public static Cursor SizeNorthSouth { get; } = new Cursor("SizeNorthSouth");

        public static Cursor SizeWestEast { get; } = new Cursor("SizeWestEast");

        public static Cursor TopLeftCorner { get; } = new Cursor("TopLeftCorner");

        public static Cursor TopRightCorner { get; } = new Cursor("TopRightCorner");
    }

    /// <summary>
    /// An attached property such as Grid.RowIndex: the value lives in the element's Attacheds table,
    /// keyed by this object. Invoke(element, value) sets it, Invoke(element) reads it.
    /// </summary>
    public class Attached<T>
    {
        public Attached(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public void Invoke(UIElement element, T value)
        {
            element.Attacheds[this] = value;
        }

        public T Invoke(UIElement element)
        {
            object value;
            if (element.Attacheds.TryGetValue(this, out value) && value is T)
            {
                return (T)value;
            }
            return default(T);
        }
    }

    public static class CollectionExtensions
    {
        /// <summary>The items, one by one.</summary>
        public static IEnumerable<T> ToItems<T>(this IEnumerable<T> source)
        {
            foreach (T item in source)
            {
                yield return item;
            }
        }
    }
}
