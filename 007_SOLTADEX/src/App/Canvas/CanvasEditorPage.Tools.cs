/*
 * CanvasEditorPage sets up a ViewCanvas, fills its menu headers and button tooltips with localized
 * strings, and routes toolbar actions to that canvas. On initialization it loads the unlocked set
 * of texts first. It then creates the canvas from Host and subscribes two right-click callbacks:
 * one opens MainMenu for a clicked view and the other opens ContextMenu02 for blank space.
 * ApplyLocalization stores the lock flag in isLocked and picks one of two id sets, and both sets
 * write the same 40 members. Most private tool methods forward to the canvas, either setting its
 * current ViewType or calling its sort and laser-pointer methods. They and GetCanvas all rely on
 * the canvas field that OnInitialized assigns.
 */
namespace App.Canvas
{
    using System.Drawing;
    using App.Localization;
    using CPF.Controls;
    using SOLTADEX.Paint;

    /// <summary>
    /// 画布工具条控件类
    /// </summary>
    internal partial class CanvasEditorPage : CPF.Controls.Control
    {
        /// <summary>
        /// 设置锁定状态，并刷新菜单项标题与按钮提示文本。
        /// </summary>
        /// <param name="locked">true为锁定状态。</param>
        public void ApplyLocalization(bool locked)
        {
            // The flag is stored before any text is loaded. If a later load throws, isLocked
            // already holds the new state while only some of the texts have changed.
            isLocked = locked;
            // The switch is on a bool, so case true is the locked set and default covers false.
            // Both branches assign the same 40 headers and tooltips, so changing state overwrites
            // every text and leaves nothing over from the other set.
            switch (isLocked)
            {
                // Some resource ids are reused on purpose within a branch. 11320 is shared by
                // ThirdItem and Label23, and 11564 by Label21 and
                // ToolButton09, so each pair shows the same text.
                case true:
                    // Each header or tooltip gets the string ResourceStringLoader returns for one
                    // numeric id. The ids are passed as they stand, and calling the method again
                    // with the same flag reads all 40 strings once more.
                    FirstItem.Header = ResourceStringLoader.LoadResourceString(11298);
                    SecondItem.Header = ResourceStringLoader.LoadResourceString(11308);
                    ThirdItem.Header = ResourceStringLoader.LoadResourceString(11320);
                    FourthItem.Header = ResourceStringLoader.LoadResourceString(11334);
                    GroupItem.Header = ResourceStringLoader.LoadResourceString(11350);
                    GroupSecondItem.Header = ResourceStringLoader.LoadResourceString(11366);
                    GroupFirstItem.Header = ResourceStringLoader.LoadResourceString(11392);
                    GroupThirdItem.Header = ResourceStringLoader.LoadResourceString(11412);
                    GroupFourthItem.Header = ResourceStringLoader.LoadResourceString(11432);
                    SecondGroupItem.Header = ResourceStringLoader.LoadResourceString(11458);
                    LastItem.Header = ResourceStringLoader.LoadResourceString(11474);
                    Label22.Header = ResourceStringLoader.LoadResourceString(11516);
                    Label23.Header = ResourceStringLoader.LoadResourceString(11320);
                    Label21.Header = ResourceStringLoader.LoadResourceString(11564);
                    Label24.Header = ResourceStringLoader.LoadResourceString(11592);
                    Label25.Header = ResourceStringLoader.LoadResourceString(11616);
                    Label19.Header = ResourceStringLoader.LoadResourceString(11648);
                    headerPanel.Header = ResourceStringLoader.LoadResourceString(11668);
                    ToolButton01.ToolTip = ResourceStringLoader.LoadResourceString(11710);
                    ToolButton02.ToolTip = ResourceStringLoader.LoadResourceString(11722);
                    ToolButton03.ToolTip = ResourceStringLoader.LoadResourceString(11736);
                    ToolButton04.ToolTip = ResourceStringLoader.LoadResourceString(11764);
                    ToolButton05.ToolTip = ResourceStringLoader.LoadResourceString(11786);
                    ToolButton06.ToolTip = ResourceStringLoader.LoadResourceString(11804);
                    ToolButton07.ToolTip = ResourceStringLoader.LoadResourceString(11824);
                    ToolButton08.ToolTip = ResourceStringLoader.LoadResourceString(11836);
                    ToolButton09.ToolTip = ResourceStringLoader.LoadResourceString(11564);
                    ToolButton10.ToolTip = ResourceStringLoader.LoadResourceString(11850);
                    ToolButton11.ToolTip = ResourceStringLoader.LoadResourceString(11880);
                    primaryButton.ToolTip = ResourceStringLoader.LoadResourceString(11910);
                    secondaryButton.ToolTip = ResourceStringLoader.LoadResourceString(11944);
                    ToolButton14.ToolTip = ResourceStringLoader.LoadResourceString(11996);
                    ToolButton15.ToolTip = ResourceStringLoader.LoadResourceString(12048);
                    ToolButton16.ToolTip = ResourceStringLoader.LoadResourceString(12072);
                    ThirdMenuFirstItem.Header = ResourceStringLoader.LoadResourceString(12116);
                    ThirdMenuSecondItem.Header = ResourceStringLoader.LoadResourceString(12140);
                    ToolButton17.ToolTip = ResourceStringLoader.LoadResourceString(12166);
                    StartItem.Header = ResourceStringLoader.LoadResourceString(12190);
                    StartNextItem.Header = ResourceStringLoader.LoadResourceString(12210);
                    StartLastItem.Header = ResourceStringLoader.LoadResourceString(12226);
                    break;
                // The unlocked branch reuses ids the same way: 10702 for ThirdItem and
                // Label23, and 11230 for Label21 and ToolButton09. If one
                // member of a pair changes, check whether the other should change with it.
                default:
                    // This is the branch OnInitialized uses for the first load. Its texts stay on
                    // screen until ApplyLocalization(true) is called.
                    FirstItem.Header = ResourceStringLoader.LoadResourceString(10654);
                    SecondItem.Header = ResourceStringLoader.LoadResourceString(10678);
                    ThirdItem.Header = ResourceStringLoader.LoadResourceString(10702);
                    FourthItem.Header = ResourceStringLoader.LoadResourceString(10744);
                    GroupItem.Header = ResourceStringLoader.LoadResourceString(10752);
                    GroupSecondItem.Header = ResourceStringLoader.LoadResourceString(10816);
                    GroupFirstItem.Header = ResourceStringLoader.LoadResourceString(10784);
                    GroupThirdItem.Header = ResourceStringLoader.LoadResourceString(10848);
                    GroupFourthItem.Header = ResourceStringLoader.LoadResourceString(10880);
                    SecondGroupItem.Header = ResourceStringLoader.LoadResourceString(10934);
                    // The order differs from the locked branch, since Label23 comes
                    // before LastItem here. The order has no effect because each assignment is
                    // independent.
                    Label23.Header = ResourceStringLoader.LoadResourceString(10702);
                    LastItem.Header = ResourceStringLoader.LoadResourceString(10970);
                    Label22.Header = ResourceStringLoader.LoadResourceString(11242);
                    Label21.Header = ResourceStringLoader.LoadResourceString(11230);
                    Label24.Header = ResourceStringLoader.LoadResourceString(11254);
                    Label25.Header = ResourceStringLoader.LoadResourceString(11286);
                    Label19.Header = ResourceStringLoader.LoadResourceString(11166);
                    headerPanel.Header = ResourceStringLoader.LoadResourceString(11198);
                    ToolButton01.ToolTip = ResourceStringLoader.LoadResourceString(12246);
                    ToolButton02.ToolTip = ResourceStringLoader.LoadResourceString(12254);
                    ToolButton03.ToolTip = ResourceStringLoader.LoadResourceString(12262);
                    ToolButton04.ToolTip = ResourceStringLoader.LoadResourceString(12272);
                    ToolButton05.ToolTip = ResourceStringLoader.LoadResourceString(12280);
                    ToolButton06.ToolTip = ResourceStringLoader.LoadResourceString(12288);
                    ToolButton07.ToolTip = ResourceStringLoader.LoadResourceString(12298);
                    ToolButton08.ToolTip = ResourceStringLoader.LoadResourceString(12308);
                    ToolButton09.ToolTip = ResourceStringLoader.LoadResourceString(11230);
                    ToolButton10.ToolTip = ResourceStringLoader.LoadResourceString(12320);
                    ToolButton11.ToolTip = ResourceStringLoader.LoadResourceString(12330);
                    primaryButton.ToolTip = ResourceStringLoader.LoadResourceString(12338);
                    secondaryButton.ToolTip = ResourceStringLoader.LoadResourceString(12354);
                    ToolButton14.ToolTip = ResourceStringLoader.LoadResourceString(12372);
                    ToolButton15.ToolTip = ResourceStringLoader.LoadResourceString(12414);
                    ToolButton16.ToolTip = ResourceStringLoader.LoadResourceString(12426);
                    ThirdMenuFirstItem.Header = ResourceStringLoader.LoadResourceString(11026);
                    ThirdMenuSecondItem.Header = ResourceStringLoader.LoadResourceString(11034);
                    ToolButton17.ToolTip = ResourceStringLoader.LoadResourceString(12438);
                    StartItem.Header = ResourceStringLoader.LoadResourceString(10982);
                    StartNextItem.Header = ResourceStringLoader.LoadResourceString(11008);
                    StartLastItem.Header = ResourceStringLoader.LoadResourceString(11020);
                    break;
            }
        }

        /// <summary>
        /// 获取右键菜单。
        /// </summary>
        /// <returns>右键菜单</returns>
        public CPF.Controls.ContextMenu GetContextMenu()
        {
            // Returns the same ContextMenu02 instance that blank-space right-clicks open. Changes
            // a caller makes to the returned menu show up in that context menu as well.
            return ContextMenu02;
        }

        /// <summary>
        /// 获取视图画布。
        /// </summary>
        /// <returns></returns>
        public SOLTADEX.Paint.ViewCanvas GetCanvas()
        {
            // Returns the field as it is. In this part canvas is assigned only in OnInitialized,
            // so a call made before initialization gets whatever the field held then.
            return canvas;
        }

        /// <summary>
        /// 控件初始化。
        /// </summary>
        protected override void OnInitialized()
        {
            // Base initialization runs first, so the control's inherited setup is complete before
            // the texts and the canvas are set up here.
            base.OnInitialized();
            // Starts in the unlocked state. ApplyLocalization touches only menu items and buttons,
            // never canvas, so it can safely run before the canvas exists.
            ApplyLocalization(false);
            // The canvas is built from this control's Host. Every tool, sort and laser-pointer
            // method below goes through this field, so they depend on this line having run.
            canvas = new SOLTADEX.Paint.ViewCanvas(Host);
            // The callbacks are attached right after construction and are bound to this ViewCanvas
            // instance only. If OnInitialized ran again, a new canvas would get its own
            // subscriptions.
            canvas.CallViewContextMenu +=
                new ESBasic.CbGeneric<System.Drawing.Point, SOLTADEX.Paint.IView>(OnViewContextMenuRequested);
            // A right-click on empty space routes to OnBlankContextMenuRequested, which opens
            // ContextMenu02. The two handlers are attached separately so each case gets its own
            // menu.
            canvas.CallBlankContextMenu +=
                new ESBasic.CbGeneric<System.Drawing.Point>(OnBlankContextMenuRequested);
        }

        /// <summary>
        /// 上下文菜单回调函数。
        /// </summary>
        /// <param name="point">位置点。</param>
        /// <param name="view">视图。</param>
        private void OnViewContextMenuRequested(System.Drawing.Point point,
            SOLTADEX.Paint.IView view)
        {
            // A right-click on a view always opens MainMenu. Neither point nor view is used, so
            // the menu is the same whichever view was clicked and wherever it was clicked.
            MainMenu.IsOpen = true;
        }

        /// <summary>
        /// 上下文菜单回调函数。
        /// </summary>
        /// <param name="point">位置点。</param>
        private void OnBlankContextMenuRequested(System.Drawing.Point point)
        {
            // point is not used, so this handler only opens the menu and sets no position for it.
            ContextMenu02.IsOpen = true;
        }

        #region 点击事件函数

        /// <summary>
        /// 绘制直线。
        /// </summary>
        private void SelectLineTool()
        {            
            // Each tool method only sets the canvas's current view type and draws nothing itself.
            // What gets drawn after the selection is decided inside ViewCanvas.
            canvas.SetCurrentViewType(SOLTADEX.Paint.ViewType.Line);
        }

        /// <summary>
        /// 绘制矩形。
        /// </summary>
        private void SelectRectangleTool()
        {            
            // Same pattern as SelectLineTool. Only the ViewType value passed to the canvas differs
            // between the tool methods.
            canvas.SetCurrentViewType(SOLTADEX.Paint.ViewType.Rectangle);
        }

        /// <summary>
        /// 绘制椭圆。
        /// </summary>
        private void SelectEllipseTool()
        {                    
            // Selecting a tool replaces the previously chosen view type, since each call sets a
            // single current type on the canvas.
            canvas.SetCurrentViewType(SOLTADEX.Paint.ViewType.Ellipse);
        }

        /// <summary>
        /// 绘制单箭头线。
        /// </summary>
        private void SelectDirectionLineTool()
        {            
            // DirectionLine and BidirectionLine, the next method's type, are separate view types.
            // Switching between them is just another SetCurrentViewType call.
            canvas.SetCurrentViewType(SOLTADEX.Paint.ViewType.DirectionLine);
        }

        /// <summary>
        /// 绘制双箭头线。
        /// </summary>
        private void SelectBidirectionLineTool()
        {            
            canvas.SetCurrentViewType(SOLTADEX.Paint.ViewType.BidirectionLine);
        }

        /// <summary>
        /// 绘制文本视图。
        /// </summary>
        private void SelectTextTool()
        {            
            // The text tool is chosen the same way as the shape tools. Nothing text-specific, such
            // as font or content, is set by this control.
            canvas.SetCurrentViewType(SOLTADEX.Paint.ViewType.Text);
        }

        /// <summary>
        /// 绘制三角形。
        /// </summary>
        private void SelectTriangleTool()
        {            
            // Triangle is passed directly. This method adds no extra state or configuration.
            canvas.SetCurrentViewType(SOLTADEX.Paint.ViewType.Triangle);
        }

        /// <summary>
        /// 绘制拐线。
        /// </summary>
        private void SelectElbowTool()
        {            
            // Elbow is set like every other tool, with no arguments beyond the view type.
            canvas.SetCurrentViewType(SOLTADEX.Paint.ViewType.Elbow);
        }        

        /// <summary>
        /// 以空位置调用取点。
        /// </summary>
        private void ClearPendingPoint()
        {            
            // A null position is passed on to InsertImage as is. Its result is not awaited, so
            // this method returns before that call finishes.
            InsertImage(null);
        }

        /// <summary>
        /// 绘制曲线。
        /// </summary>
        private void SelectCurveTool()
        {            
            // Curve is set last among the tool methods here. It follows the same single-call
            // pattern as the rest.
            canvas.SetCurrentViewType(SOLTADEX.Paint.ViewType.Curve);
        }      

        /// <summary>
        /// 将选中的视图水平对齐到最左侧视图。
        /// </summary>
        private void SortHorizontally()
        {
            // The alignment is done entirely by the canvas through SortH. This method passes no
            // selection or reference view, so the canvas decides which views take part.
            canvas.SortH();
        }

        /// <summary>
        /// 将选中的视图垂直对齐到最顶端视图。
        /// </summary>
        private void SortVertically()
        {
            // Vertical counterpart of SortHorizontally. It calls SortV with no arguments and
            // leaves all selection handling to the canvas.
            canvas.SortV();
        }

        /// <summary>
        /// 改变激光笔状态。
        /// </summary>
        private void ToggleLaserPointer()
        {           
            // This class keeps no laser-pointer flag of its own. The canvas holds the state and
            // changes it on each call, so the current state cannot be read from this control's
            // fields.
            canvas.ChangeLaserPointerState();
        }        
        #endregion
    }
}
