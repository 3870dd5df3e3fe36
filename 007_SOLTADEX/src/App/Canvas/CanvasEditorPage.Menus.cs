/*
 * Builds the canvas editor page's context menus. It creates a main edit menu with two nested
 * submenus, plus three narrow menus whose items route to line-width, line-style and zoom handlers.
 * Every header, icon asset name, tag, padding value and the click event name is looked up by
 * integer key through ResourceStringLoader rather than written inline. Each item's click command
 * calls the matching page handler, and InitializeContextMenu runs once every menu field has been
 * assigned.
 */
using CPF;
using CPF.Controls;
using CPF.Drawing;
using CPF.Shapes;
using App.Localization;

namespace App.Canvas
{
    partial class CanvasEditorPage : CPF.Controls.Control
    {
        void InitializeMenus()
        {
            // One event name serves every item below, so all the Commands.Add calls react to the
            // same event; changing this key rewires every entry at once.
            string clickEvent = ResourceStringLoader.LoadResourceString(4468);
            // The looked-up text is cast to Thickness. The value is read once and shared by every
            // padded item, so they all get the same spacing.
            Thickness itemMargin = (Thickness)ResourceStringLoader.LoadResourceString(10710);

            FirstItem = new AppMenuItem() { Icon = SOLTADEX.Linux.CpfRenderHelper.FindAssetsBitmap(ResourceStringLoader.LoadResourceString(10638)), Header = ResourceStringLoader.LoadResourceString(10654) };
            // Each lambda forwards the sender and event arguments unchanged to the page handler.
            // The handler therefore sees the menu item as its sender.
            FirstItem.Commands.Add(clickEvent, (_s, _e) => OnCutClicked(_s, _e));

            SecondItem = new AppMenuItem() { Icon = SOLTADEX.Linux.CpfRenderHelper.FindAssetsBitmap(ResourceStringLoader.LoadResourceString(10662)), Header = ResourceStringLoader.LoadResourceString(10678) };
            SecondItem.Commands.Add(clickEvent, (_s, _e) => OnCopyClicked(_s, _e));

            ThirdItem = new AppMenuItem() { Icon = SOLTADEX.Linux.CpfRenderHelper.FindAssetsBitmap(ResourceStringLoader.LoadResourceString(10686)), Header = ResourceStringLoader.LoadResourceString(10702) };
            ThirdItem.Commands.Add(clickEvent, (_s, _e) => OnPasteClicked(_s, _e));

            // Unlike the three items above, this one also gets the shared padding. Among the main
            // menu's direct entries it is the only padded one.
            FourthItem = new AppMenuItem();
            FourthItem.Padding = itemMargin;
            FourthItem.Icon = SOLTADEX.Linux.CpfRenderHelper.FindAssetsBitmap(ResourceStringLoader.LoadResourceString(10728));
            FourthItem.Header = ResourceStringLoader.LoadResourceString(10744);
            FourthItem.Commands.Add(clickEvent, (_s, _e) => OnDeleteClicked(_s, _e));

            GroupFirstItem = new AppMenuItem() { Icon = SOLTADEX.Linux.CpfRenderHelper.FindAssetsBitmap(ResourceStringLoader.LoadResourceString(10764)), Header = ResourceStringLoader.LoadResourceString(10784) };
            GroupFirstItem.Padding = itemMargin;
            GroupFirstItem.Commands.Add(clickEvent, (_s, _e) => OnBringToFrontClicked(_s, _e));

            GroupSecondItem = new AppMenuItem() { Icon = SOLTADEX.Linux.CpfRenderHelper.FindAssetsBitmap(ResourceStringLoader.LoadResourceString(10796)), Header = ResourceStringLoader.LoadResourceString(10816) };
            GroupSecondItem.Padding = itemMargin;
            GroupSecondItem.Commands.Add(clickEvent, (_s, _e) => OnSendToBackClicked(_s, _e));

            GroupThirdItem = new AppMenuItem() { Icon = SOLTADEX.Linux.CpfRenderHelper.FindAssetsBitmap(ResourceStringLoader.LoadResourceString(10828)), Header = ResourceStringLoader.LoadResourceString(10848) };
            GroupThirdItem.Padding = itemMargin;
            GroupThirdItem.Commands.Add(clickEvent, (_s, _e) => OnRaiseOneStepClicked(_s, _e));

            GroupFourthItem = new AppMenuItem() { Icon = SOLTADEX.Linux.CpfRenderHelper.FindAssetsBitmap(ResourceStringLoader.LoadResourceString(10860)), Header = ResourceStringLoader.LoadResourceString(10880) };
            GroupFourthItem.Padding = itemMargin;
            GroupFourthItem.Commands.Add(clickEvent, (_s, _e) => OnLowerOneStepClicked(_s, _e));

            // The four ordering items must exist before this point because they are placed into
            // this submenu's Items. The parent header has no click command of its own.
            GroupItem = new AppMenuItem()
            {
                Header = ResourceStringLoader.LoadResourceString(10752),
                Items = new UIElement[] { GroupFirstItem, GroupSecondItem, GroupThirdItem, GroupFourthItem }
            };

            // These three submenu items have a header but no icon. Each still gets the shared
            // padding.
            SecondGroupFirstItem = new AppMenuItem() { Header = ResourceStringLoader.LoadResourceString(10942) };
            SecondGroupFirstItem.Padding = itemMargin;
            SecondGroupFirstItem.Commands.Add(clickEvent, (_s, _e) => OnRotateRightClicked(_s, _e));

            SecondGroupSecondItem = new AppMenuItem() { Header = ResourceStringLoader.LoadResourceString(10950) };
            SecondGroupSecondItem.Padding = itemMargin;
            SecondGroupSecondItem.Commands.Add(clickEvent, (_s, _e) => OnRotateHalfTurnClicked(_s, _e));

            SecondGroupThirdItem = new AppMenuItem() { Header = ResourceStringLoader.LoadResourceString(10960) };
            SecondGroupThirdItem.Padding = itemMargin;
            SecondGroupThirdItem.Commands.Add(clickEvent, (_s, _e) => OnRotateLeftClicked(_s, _e));

            // This is the only item in the method given a Name and PresenterFor pointing at this
            // page.
            SecondGroupItem = new AppMenuItem()
            {
                Name = ResourceStringLoader.LoadResourceString(10892),
                PresenterFor = this,
                Header = ResourceStringLoader.LoadResourceString(10934),
                Items = new UIElement[] { SecondGroupFirstItem, SecondGroupSecondItem, SecondGroupThirdItem }
            };

            LastItem = new AppMenuItem() { Header = ResourceStringLoader.LoadResourceString(10970) };
            LastItem.Commands.Add(clickEvent, (_s, _e) => OnSetBackImageClicked(_s, _e));

            // The order of this array is the order shown in the main menu: four edit entries, the
            // two submenus, then LastItem.
            MainMenu = new ContextMenu()
            {
                Items = new UIElement[] { FirstItem, SecondItem, ThirdItem, FourthItem, GroupItem, SecondGroupItem, LastItem }
            };

            // The Tag key used here is used again for fourthExtraItem's Tag, so both items carry
            // the same tag value.
            StartItem = new AppMenuItem() { Header = ResourceStringLoader.LoadResourceString(10982), Tag = ResourceStringLoader.LoadResourceString(7442) };
            StartItem.Commands.Add(clickEvent, (_s, _e) => OnLineWidth1Clicked(_s, _e));

            // The icon key used here is used again for ThirdMenuFirstItem and fourthExtraItem, so
            // those three items show the same bitmap.
            StartNextItem = new AppMenuItem() { Icon = SOLTADEX.Linux.CpfRenderHelper.FindAssetsBitmap(ResourceStringLoader.LoadResourceString(10988)), Header = ResourceStringLoader.LoadResourceString(11008), Tag = ResourceStringLoader.LoadResourceString(11014) };
            StartNextItem.Commands.Add(clickEvent, (_s, _e) => OnLineWidth2Clicked(_s, _e));

            StartLastItem = new AppMenuItem() { Header = ResourceStringLoader.LoadResourceString(11020), Tag = ResourceStringLoader.LoadResourceString(7448) };
            StartLastItem.Commands.Add(clickEvent, (_s, _e) => OnLineWidth3Clicked(_s, _e));

            // PrimaryMenu, SecondaryMenu and ExtraMenu are all fixed at width 90. MainMenu is
            // given no width here.
            PrimaryMenu = new ContextMenu()
            {
                Width = 90,
                Items = new UIElement[] { StartItem, StartNextItem, StartLastItem }
            };

            // This first line-style item has an icon while its sibling has none. No padding is set
            // on either.
            ThirdMenuFirstItem = new AppMenuItem() { Icon = SOLTADEX.Linux.CpfRenderHelper.FindAssetsBitmap(ResourceStringLoader.LoadResourceString(10988)), Header = ResourceStringLoader.LoadResourceString(11026) };
            ThirdMenuFirstItem.Commands.Add(clickEvent, (_s, _e) => OnDashedLineClicked(_s, _e));

            ThirdMenuSecondItem = new AppMenuItem() { Header = ResourceStringLoader.LoadResourceString(11034) };
            ThirdMenuSecondItem.Commands.Add(clickEvent, (_s, _e) => OnSolidLineClicked(_s, _e));

            SecondaryMenu = new ContextMenu()
            {
                Width = 90,
                Items = new UIElement[] { ThirdMenuFirstItem, ThirdMenuSecondItem }
            };

            // The zoom items are locals, not fields. After this method they can be reached only
            // through ExtraMenu.Items.
            var firstExtraItem = new AppMenuItem() { Header = ResourceStringLoader.LoadResourceString(11042), Tag = ResourceStringLoader.LoadResourceString(11052) };
            firstExtraItem.Commands.Add(clickEvent, (_s, _e) => OnZoomItem1Clicked(_s, _e));

            var secondExtraItem = new AppMenuItem() { Header = ResourceStringLoader.LoadResourceString(11064), Tag = ResourceStringLoader.LoadResourceString(11074) };
            secondExtraItem.Commands.Add(clickEvent, (_s, _e) => OnZoomItem2Clicked(_s, _e));

            var thirdExtraItem = new AppMenuItem() { Header = ResourceStringLoader.LoadResourceString(11084), Tag = ResourceStringLoader.LoadResourceString(11094) };
            thirdExtraItem.Commands.Add(clickEvent, (_s, _e) => OnZoomItem3Clicked(_s, _e));

            // Only the last zoom item has an icon. It reuses a Tag key already used by StartItem.
            var fourthExtraItem = new AppMenuItem() { Header = ResourceStringLoader.LoadResourceString(3046), Tag = ResourceStringLoader.LoadResourceString(7442), Icon = SOLTADEX.Linux.CpfRenderHelper.FindAssetsBitmap(ResourceStringLoader.LoadResourceString(10988)) };
            fourthExtraItem.Commands.Add(clickEvent, (_s, _e) => OnZoomItem4Clicked(_s, _e));

            ExtraMenu = new ContextMenu()
            {
                Width = 90,
                Items = new UIElement[] { firstExtraItem, secondExtraItem, thirdExtraItem, fourthExtraItem }
            };

            // Runs last, after MainMenu, PrimaryMenu, SecondaryMenu, ExtraMenu and their item
            // fields are all assigned. Anything it reads from them is therefore already built.
            InitializeContextMenu();
        }
    }
}
