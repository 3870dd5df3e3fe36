/*
 * Holds the editor page's public events and view-state properties. Both events store handlers in
 * private fields through a lock-free compare-and-swap loop. The boolean properties turn flags into
 * the visibility of child elements, and compact mode also resizes the page, while IsLocked only
 * reads its backing field.
 */
using CPF.Controls;
using ESBasic;
using Extensions;
using System.Threading;

namespace App.Canvas {
    internal partial class CanvasEditorPage : CPF.Controls.Control {
        /// <summary>
        /// Handlers live in dismissedHandlers. Each add or remove builds a new delegate list and
        /// retries until no other thread has replaced the field in between, so concurrent
        /// subscriptions are not lost.
        /// </summary>
        public event CbGeneric Dismissed {
            add {
                CbGeneric current = dismissedHandlers;
                CbGeneric previous;
                do {
                    previous = current;
                    CbGeneric combined = (CbGeneric)System.Delegate.Combine(previous, value);
                    // CompareExchange returns the value it found. If that differs from previous,
                    // another thread changed the field, and the loop retries with the newer list.
                    current = Interlocked.CompareExchange(ref dismissedHandlers, combined, previous);
                } while (current != previous);
            }
            remove {
                CbGeneric current = dismissedHandlers;
                CbGeneric previous;
                do {
                    previous = current;
                    CbGeneric remaining = (CbGeneric)System.Delegate.Remove(previous, value);
                    current = Interlocked.CompareExchange(ref dismissedHandlers, remaining, previous);
                } while (current != previous);
            }
        }

        /// <summary>
        /// Uses the same compare-and-swap pattern as Dismissed, but backed by
        /// readOnlyChangedCallback.
        /// </summary>
        public event CbGeneric Toggled {
            add {
                CbGeneric current = readOnlyChangedCallback;
                CbGeneric previous;
                do {
                    previous = current;
                    CbGeneric combined = (CbGeneric)System.Delegate.Combine(previous, value);
                    current = Interlocked.CompareExchange(ref readOnlyChangedCallback, combined, previous);
                } while (current != previous);
            }
            remove {
                CbGeneric current = readOnlyChangedCallback;
                CbGeneric previous;
                do {
                    previous = current;
                    CbGeneric remaining = (CbGeneric)System.Delegate.Remove(previous, value);
                    current = Interlocked.CompareExchange(ref readOnlyChangedCallback, remaining, previous);
                } while (current != previous);
            }
        }

        public bool IsShown {
            // This is true only when contentGrid is exactly Visible; any other visibility value
            // reads as false.
            get { return contentGrid.Visibility == CPF.Visibility.Visible; }
        }

        public bool IsCompact {
            set {
                contentGrid.Visibility = ControlExtensions.ToVisibility(value);
                // Width keeps the current rendered size, and height drops by 30 when value is
                // true: an actual height of 400 becomes 370, otherwise it stays 400.
                int width = (int)ActualSize.Width;
                int height = value ? (int)ActualSize.Height - 30 : (int)ActualSize.Height;
                Width = width;
                Height = height;
            }
        }

        public bool IsExpanded {
            get { return isExpanded; }
            set {
                isExpanded = value;
                // headerPanel and Label19 follow the same flag together.
                headerPanel.Visibility = ControlExtensions.ToVisibility(value);
                Label19.Visibility = ControlExtensions.ToVisibility(value);
            }
        }

        public bool IsLocked {
            get { return isLocked; }
        }
    }
}
