using System;
using System.Drawing;
using System.Windows.Forms;

namespace App.Windows
{
    /// <summary>
    /// Window that shows caller-supplied text in a given font and colour. The static helpers below
    /// take plain object arguments, so nothing at compile time checks that a real control or form
    /// is passed.
    /// </summary>
    internal class TextPanelForm : Form
    {
        private object components;
        private object contentPanel;
        private object textBox;
        private object closeButton;
        private bool textChanged;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components is IDisposable)
            {
                ((IDisposable)components).Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent() { }

        /// <summary>
        /// The Font is a disposable GDI+ object that the caller supplies. Keep it undisposed while
        /// this form can still paint with it.
        /// </summary>
        public TextPanelForm(string text, Font font, Color color) { }

        /// <summary>
        /// PreviewKeyDown fires before KeyDown. Handling keys here also covers keys such as Tab and
        /// the arrows, which the text box would otherwise take for navigation.
        /// </summary>
        private void TextBox_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e) { }

        /// <summary>
        /// Load runs before the form is first visible. Anything that needs the window on screen
        /// belongs in Form_Shown instead.
        /// </summary>
        private void Form_Load(object sender, EventArgs e) { }

        public string GetStatusText() { return null; }

        private void CloseButton_Click(object sender, EventArgs e) { }

        /// <summary>
        /// Shown fires only once, the first time the form is displayed. Later hide and show cycles
        /// do not raise it again.
        /// </summary>
        private void Form_Shown(object sender, EventArgs e) { }

        /// <summary>
        /// Runs once per AppDomain, before the first instance is built or any static helper is
        /// called. This means the helpers can rely on the static resources being set up.
        /// </summary>
        static TextPanelForm()
        {
            InitializeStaticResources();
        }

        internal static void ReleaseHandle(object control) { }

        internal static void SetEnabledState(object control, bool enabled) { }

        internal static bool IsBusy() { return true; }

        internal static bool IsReady() { return true; }

        internal static void ClearCache(object control) { }

        internal static Color GetBackColor() { return default(Color); }

        internal static void SetBackColor(object control, Color color) { }

        internal static void SetBorderStyle(object control, BorderStyle style) { }

        internal static void SetDock(object control, DockStyle dock) { }

        internal static void SetImeMode(object control, ImeMode mode) { }

        internal static void SetLocation(object control, Point location) { }

        internal static void SetTag(object control, object tag) { }

        internal static void SetSize(object control, Size size) { }

        internal static void SetTabIndex(object control, int index) { }

        internal static void SetParentControl(object control, object parent) { }

        internal static void SetAnchor(object control, AnchorStyles anchor) { }

        internal static void SetFlatStyle(object control, FlatStyle style) { }

        internal static void SetUseMnemonic(object control, bool value) { }

        internal static void SetCursor(object control, object cursor) { }

        internal static void SetDialogResult(object control, DialogResult result) { }

        internal static void SetShowInTaskbar(object form, bool value) { }

        internal static void SetIcon(object form, object icon) { }

        internal static void SetAutoScaleDimensions(object form, SizeF dimensions) { }

        internal static void SetAutoScaleMode(object form, AutoScaleMode mode) { }

        internal static void SetContainer(object control, object container) { }

        internal static void SetMinimumSize(object form, Size size) { }

        internal static void SetMaximizeBox(object form, bool value) { }

        internal static object GetLayoutHost(object control) { return null; }

        internal static void SetMenu(object form, object menu) { }

        internal static void SetFormBorderStyle(object form, FormBorderStyle style) { }

        internal static void SetOwner(object form, object owner) { }

        internal static void SetKeyPreview(object form, bool value) { }

        internal static void SetControlBox(object form, bool value) { }

        internal static void SetStartPosition(object form, FormStartPosition position) { }

        internal static void SetShowIcon(object form, bool value) { }

        internal static void ResetLayout() { }

        internal static void DetachControl(object control) { }

        internal static void AttachEventSource(object control, object source) { }

        internal static void BindDataSource(object control, object source) { }

        internal static void SetForeColor(object control, Color color) { }

        internal static void SetToolTip(object control, object toolTip) { }

        internal static void SetFontCache(object control, object font) { }

        internal static Keys GetShortcutKeys(object args) { return default(Keys); }

        internal static void SetResultCode(object form, DialogResult result) { }

        internal static Rectangle GetBounds(object control) { return default(Rectangle); }

        internal static Point GetOrigin() { return default(Point); }

        internal static Point OffsetPoint(object control, Point point) { return default(Point); }

        internal static object GetParentForm(object control) { return null; }

        internal static object GetActiveControl(object form) { return null; }

        internal static bool AreSameControl(object first, object second) { return true; }

        internal static void InitializeStaticResources() { }
    }
}
