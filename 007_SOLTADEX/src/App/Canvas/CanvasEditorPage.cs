/*
 * Declares a CPF control that holds references to its layout grid, a render panel host, a set of
 * buttons, menu items and context menus, a view canvas, six callback fields and two flags. The
 * only logic shown is a pair of accessors for the parent window. Both read and write that window
 * through the render panel host instead of storing it on this control, so the host must be
 * assigned before either accessor is used.
 */
namespace App.Canvas
{
    using CPF.Controls;
    using CPF.Design;
    using PanelControls;
    using System.Diagnostics;
    using System.Runtime.CompilerServices;

    [DesignerLoadStyle("res://SOLTADEX.Linux/Stylesheet1.css")]
    internal partial class CanvasEditorPage : Control
    {
        private Grid contentGrid;
        internal Grid ContentGrid;
        /// <summary>
        /// Both parent-window accessors go through this field. If it is null, they throw a
        /// NullReferenceException.
        /// </summary>
        internal RenderPanel Host;
        private Button ToolButton01;
        private Button ToolButton02;
        private Button ToolButton03;
        private Button ToolButton04;
        private Button ToolButton05;
        private Button ToolButton06;
        private Button ToolButton07;
        private Button ToolButton08;
        private Button ToolButton09;
        private Button ToolButton10;
        private Button ToolButton11;
        private Button primaryButton;
        private Button secondaryButton;
        private Button ToolButton14;
        private Button ToolButton15;
        private Button ToolButton16;
        private Button ToolButton17;
        private AppMenuItem FirstItem;
        private AppMenuItem SecondItem;
        private AppMenuItem ThirdItem;
        private AppMenuItem FourthItem;
        private AppMenuItem GroupItem;
        private AppMenuItem GroupFirstItem;
        private AppMenuItem GroupSecondItem;
        private AppMenuItem GroupThirdItem;
        private AppMenuItem GroupFourthItem;
        private AppMenuItem SecondGroupItem;
        private AppMenuItem SecondGroupFirstItem;
        private AppMenuItem SecondGroupSecondItem;
        private AppMenuItem SecondGroupThirdItem;
        private AppMenuItem LastItem;
        internal AppMenuItem Label15;
        internal AppMenuItem Label16;
        internal AppMenuItem Label17;
        internal AppMenuItem Label18;
        private AppMenuItem Label19;
        private AppMenuItem headerPanel;
        private AppMenuItem Label21;
        private AppMenuItem Label22;
        private AppMenuItem Label23;
        private AppMenuItem Label24;
        private AppMenuItem Label25;
        private AppMenuItem StartItem;
        private AppMenuItem StartNextItem;
        private AppMenuItem StartLastItem;
        private AppMenuItem ThirdMenuFirstItem;
        private AppMenuItem ThirdMenuSecondItem;
        private ContextMenu MainMenu;
        internal ContextMenu ContextMenu02;
        private ContextMenu PrimaryMenu;
        private ContextMenu SecondaryMenu;
        private ContextMenu ExtraMenu;
        private SOLTADEX.Paint.ViewCanvas canvas;
        /// <summary>
        /// This attribute hides the callback field from debugger variable windows. The same
        /// attribute is applied to each of the six callback fields that follow.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private ESBasic.CbGeneric selectionChangedCallback;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private ESBasic.CbGeneric pageLoadedCallback;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private ESBasic.CbGeneric viewsChangedCallback;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private ESBasic.CbGeneric zoomChangedCallback;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private ESBasic.CbGeneric dismissedHandlers;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private ESBasic.CbGeneric readOnlyChangedCallback;
        private bool isExpanded;
        private bool isLocked;

        /// <summary>
        /// Casts the host's stored parent window to Window. A null value comes back as null, but a
        /// non-Window object throws InvalidCastException. NoInlining keeps each call a separate
        /// stack frame.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining), SpecialName]
        public Window GetParentWindow() => 
            ((Window) this.Host.ParentWindow);

        /// <summary>
        /// The window is written straight to the host, so a later call to GetParentWindow returns
        /// whatever was last assigned to Host.ParentWindow, even if other code set it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining), SpecialName]
        public void SetParentWindow(Window window)
        {
            this.Host.ParentWindow = window;
        }
    }
}
