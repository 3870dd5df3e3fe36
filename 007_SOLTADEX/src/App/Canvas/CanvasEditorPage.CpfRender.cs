using CPF;
using CPF.Drawing;
using CPF.Animation;
using PanelControls;

namespace App.Canvas
{
    internal partial class CanvasEditorPage : CPF.Controls.Control
    {
		
		
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal void InitializeContextMenu()
        {
			{
// Each entry is built, given its click handler, and stored in its own field before the menu is
// assembled. Every entry registers its handler under the same command name string.
var owner15=this;
AppMenuItem item15=new AppMenuItem{Icon= SOLTADEX.Linux.CpfRenderHelper.FindAssetsBitmap(App.Localization.ResourceStringLoader.LoadResourceString(11106)),Header=App.Localization.ResourceStringLoader.LoadResourceString(5412)};item15.Commands.Add(App.Localization.ResourceStringLoader.LoadResourceString(4468), OnViewsChanged);owner15.Label15=item15;
var owner16=this;
AppMenuItem item16=new AppMenuItem{Header=App.Localization.ResourceStringLoader.LoadResourceString(5424)};item16.Commands.Add(App.Localization.ResourceStringLoader.LoadResourceString(4468), OnZoomChanged);owner16.Label16=item16;
var owner17=this;
// Only this entry and item22 get the extra padding value.
AppMenuItem item17=new AppMenuItem{Icon= SOLTADEX.Linux.CpfRenderHelper.FindAssetsBitmap(App.Localization.ResourceStringLoader.LoadResourceString(11126)),Header=App.Localization.ResourceStringLoader.LoadResourceString(5436)};item17.Padding= App.Localization.ResourceStringLoader.LoadResourceString(10710);item17.Commands.Add(App.Localization.ResourceStringLoader.LoadResourceString(4468), OnPageLoaded);owner17.Label17=item17;
var owner18=this;
AppMenuItem item18=new AppMenuItem{Header=App.Localization.ResourceStringLoader.LoadResourceString(5448)};item18.Commands.Add(App.Localization.ResourceStringLoader.LoadResourceString(4468), OnContentChanged);owner18.Label18=item18;
var owner19=this;
AppMenuItem item19=new AppMenuItem{Icon= SOLTADEX.Linux.CpfRenderHelper.FindAssetsBitmap(App.Localization.ResourceStringLoader.LoadResourceString(11146)),Header=App.Localization.ResourceStringLoader.LoadResourceString(11166)};item19.Commands.Add(App.Localization.ResourceStringLoader.LoadResourceString(4468), OnSelectionChanged);owner19.Label19=item19;
var owner20=this;
// This entry is stored in headerPanel, not a Label field. It shares its icon key with item24, so
// changing that resource changes both icons.
AppMenuItem item20=new AppMenuItem{Icon= SOLTADEX.Linux.CpfRenderHelper.FindAssetsBitmap(App.Localization.ResourceStringLoader.LoadResourceString(11178)),Header=App.Localization.ResourceStringLoader.LoadResourceString(11198)};item20.Commands.Add(App.Localization.ResourceStringLoader.LoadResourceString(4468), OnToolCommand);owner20.headerPanel=item20;
var owner21=this;
AppMenuItem item21=new AppMenuItem{Icon= SOLTADEX.Linux.CpfRenderHelper.FindAssetsBitmap(App.Localization.ResourceStringLoader.LoadResourceString(11210)),Header=App.Localization.ResourceStringLoader.LoadResourceString(11230)};item21.Commands.Add(App.Localization.ResourceStringLoader.LoadResourceString(4468), OnPointPickerClicked);owner21.Label21=item21;
var owner22=this;
AppMenuItem item22=new AppMenuItem{Header=App.Localization.ResourceStringLoader.LoadResourceString(11242)};item22.Padding= App.Localization.ResourceStringLoader.LoadResourceString(10710);item22.Commands.Add(App.Localization.ResourceStringLoader.LoadResourceString(4468), OnClearBackgroundClicked);owner22.Label22=item22;
var owner23=this;
AppMenuItem item23=new AppMenuItem{Icon= SOLTADEX.Linux.CpfRenderHelper.FindAssetsBitmap(App.Localization.ResourceStringLoader.LoadResourceString(10686)),Header=App.Localization.ResourceStringLoader.LoadResourceString(10702)};item23.Commands.Add(App.Localization.ResourceStringLoader.LoadResourceString(4468), OnPasteMenuClicked);owner23.Label23=item23;
var owner24=this;
AppMenuItem item24=new AppMenuItem{Icon= SOLTADEX.Linux.CpfRenderHelper.FindAssetsBitmap(App.Localization.ResourceStringLoader.LoadResourceString(11178)),Header=App.Localization.ResourceStringLoader.LoadResourceString(11254)};item24.Commands.Add(App.Localization.ResourceStringLoader.LoadResourceString(4468), OnClearCanvasClicked);owner24.Label24=item24;
var owner25=this;
AppMenuItem item25=new AppMenuItem{Icon= SOLTADEX.Linux.CpfRenderHelper.FindAssetsBitmap(App.Localization.ResourceStringLoader.LoadResourceString(11266)),Header=App.Localization.ResourceStringLoader.LoadResourceString(11286)};item25.Commands.Add(App.Localization.ResourceStringLoader.LoadResourceString(4468), OnBackgroundRefreshClicked);owner25.Label25=item25;
 // The array order is the on-screen order of the eleven entries. Reordering it moves entries
 // without touching their handlers.
 var contextMenu=new CPF.Controls.ContextMenu();contextMenu.Items=new CPF.UIElement[] {owner15.Label15, owner16.Label16, owner17.Label17,owner18.Label18, owner19.Label19,owner20.headerPanel,owner21.Label21,owner22.Label22,owner23.Label23,owner24.Label24, owner25.Label25};this.ContextMenu02= contextMenu;};
		}
		
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		void BindTemplateParts()
		{
// Each part is found by a name read from the resource table. A part renamed in the template needs
// the matching resource string changed, not this code.
ToolButton17 = base.FindPresenterByName<CPF.Controls.Button>(App.Localization.ResourceStringLoader.LoadResourceString(10472));
Host = base.FindPresenterByName<PanelControls.RenderPanel>(App.Localization.ResourceStringLoader.LoadResourceString(10612));
ToolButton08 = base.FindPresenterByName<CPF.Controls.Button>(App.Localization.ResourceStringLoader.LoadResourceString(9442));
ToolButton10 = base.FindPresenterByName<CPF.Controls.Button>(App.Localization.ResourceStringLoader.LoadResourceString(9662));
ToolButton03 = base.FindPresenterByName<CPF.Controls.Button>(App.Localization.ResourceStringLoader.LoadResourceString(8264));
primaryButton = base.FindPresenterByName<CPF.Controls.Button>(App.Localization.ResourceStringLoader.LoadResourceString(9880));
ToolButton06 = base.FindPresenterByName<CPF.Controls.Button>(App.Localization.ResourceStringLoader.LoadResourceString(9228));
secondaryButton = base.FindPresenterByName<CPF.Controls.Button>(App.Localization.ResourceStringLoader.LoadResourceString(9992));
ToolButton15 = base.FindPresenterByName<CPF.Controls.Button>(App.Localization.ResourceStringLoader.LoadResourceString(10222));
ToolButton14 = base.FindPresenterByName<CPF.Controls.Button>(App.Localization.ResourceStringLoader.LoadResourceString(10104));
ToolButton05 = base.FindPresenterByName<CPF.Controls.Button>(App.Localization.ResourceStringLoader.LoadResourceString(9122));
ToolButton11 = base.FindPresenterByName<CPF.Controls.Button>(App.Localization.ResourceStringLoader.LoadResourceString(9772));
// contentGrid and ContentGrid are separate fields that differ only in case and are bound to
// different part names.
contentGrid = base.FindPresenterByName<CPF.Controls.Grid>(App.Localization.ResourceStringLoader.LoadResourceString(6126));
ToolButton07 = base.FindPresenterByName<CPF.Controls.Button>(App.Localization.ResourceStringLoader.LoadResourceString(9336));
ContentGrid = base.FindPresenterByName<CPF.Controls.Grid>(App.Localization.ResourceStringLoader.LoadResourceString(10600));
ToolButton02 = base.FindPresenterByName<CPF.Controls.Button>(App.Localization.ResourceStringLoader.LoadResourceString(7862));
ToolButton09 = base.FindPresenterByName<CPF.Controls.Button>(App.Localization.ResourceStringLoader.LoadResourceString(9552));
ToolButton01 = base.FindPresenterByName<CPF.Controls.Button>(App.Localization.ResourceStringLoader.LoadResourceString(7744));
ToolButton04 = base.FindPresenterByName<CPF.Controls.Button>(App.Localization.ResourceStringLoader.LoadResourceString(8390));
ToolButton16 = base.FindPresenterByName<CPF.Controls.Button>(App.Localization.ResourceStringLoader.LoadResourceString(10356));
		}
		
		
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void AddHandler(ESBasic.CbGeneric handler)
		{
				// Lock-free add. Read the field, build a new combined delegate, and publish it
				// only if the field still holds what was read. If another thread changed it in
				// between, the exchange fails and the loop retries with the fresh value, so no
				// concurrent add or remove is lost.
				while (true) {
					var snapshot=selectionChangedCallback;
					var expected=snapshot;
					// Combine never changes the existing delegate and returns a new one. If the
					// field is null, it returns handler itself, so the first add needs no special
					// case. Adding the same handler twice lists it twice, and it then runs twice.
					var updated=(ESBasic.CbGeneric)System.Delegate.Combine(expected, handler);
					var observed=System.Threading.Interlocked.CompareExchange(ref selectionChangedCallback, updated, expected);
					// The cast to object forces a reference comparison. The delegate == operator
					// compares invocation lists by value, while CompareExchange signals success by
					// returning the exact instance passed as the comparand.
					if((object)observed==(object)expected)
						break;
				}
		}
		
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void RemoveHandler(ESBasic.CbGeneric handler)
		{
				// Same retry loop as AddHandler, but removing instead of combining.
				while (true) {
					var snapshot=selectionChangedCallback;
					var expected=snapshot;
					// Remove takes out only the last occurrence of handler. Removing the only
					// handler leaves null. Removing one that is not present returns the same
					// instance, so the exchange succeeds and nothing changes.
					var updated=(ESBasic.CbGeneric)System.Delegate.Remove(expected, handler);
					var observed=System.Threading.Interlocked.CompareExchange(ref selectionChangedCallback, updated, expected);
					if((object)observed==(object)expected)
						break;
				}
		}
		
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void AddListener(ESBasic.CbGeneric handler)
		{
				// Same lock-free add as AddHandler, applied to pageLoadedCallback.
				while (true) {
					var snapshot=pageLoadedCallback;
					var expected=snapshot;
					var updated=(ESBasic.CbGeneric)System.Delegate.Combine(expected, handler);
					var observed=System.Threading.Interlocked.CompareExchange(ref pageLoadedCallback, updated, expected);
					if((object)observed==(object)expected)
						break;
				}
		}
		
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void RemoveListener(ESBasic.CbGeneric handler)
		{
				// Same lock-free remove as RemoveHandler, applied to pageLoadedCallback.
				while (true) {
					var snapshot=pageLoadedCallback;
					var expected=snapshot;
					var updated=(ESBasic.CbGeneric)System.Delegate.Remove(expected, handler);
					var observed=System.Threading.Interlocked.CompareExchange(ref pageLoadedCallback, updated, expected);
					if((object)observed==(object)expected)
						break;
				}
		}
		
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void AddObserver(ESBasic.CbGeneric handler)
		{
				// Same lock-free add as AddHandler, applied to viewsChangedCallback.
				while (true) {
					var snapshot=viewsChangedCallback;
					var expected=snapshot;
					var updated=(ESBasic.CbGeneric)System.Delegate.Combine(expected, handler);
					var observed=System.Threading.Interlocked.CompareExchange(ref viewsChangedCallback, updated, expected);
					if((object)observed==(object)expected)
						break;
				}
		}
		
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void RemoveObserver(ESBasic.CbGeneric handler)
		{
				// Same lock-free remove as RemoveHandler, applied to viewsChangedCallback.
				while (true) {
					var snapshot=viewsChangedCallback;
					var expected=snapshot;
					var updated=(ESBasic.CbGeneric)System.Delegate.Remove(expected, handler);
					var observed=System.Threading.Interlocked.CompareExchange(ref viewsChangedCallback, updated, expected);
					if((object)observed==(object)expected)
						break;
				}
		}
		
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void AddSubscriber(ESBasic.CbGeneric handler)
		{
				// Same lock-free add as AddHandler, applied to zoomChangedCallback.
				while (true) {
					var snapshot=zoomChangedCallback;
					var expected=snapshot;
					var updated=(ESBasic.CbGeneric)System.Delegate.Combine(expected, handler);
					var observed=System.Threading.Interlocked.CompareExchange(ref zoomChangedCallback, updated, expected);
					if((object)observed==(object)expected)
						break;
				}
		}
		
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void RemoveSubscriber(ESBasic.CbGeneric handler)
		{
				// Same lock-free remove as RemoveHandler, applied to zoomChangedCallback.
				while (true) {
					var snapshot=zoomChangedCallback;
					var expected=snapshot;
					var updated=(ESBasic.CbGeneric)System.Delegate.Remove(expected, handler);
					var observed=System.Threading.Interlocked.CompareExchange(ref zoomChangedCallback, updated, expected);
					if((object)observed==(object)expected)
						break;
				}
		}
		
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void AddWatcher(ESBasic.CbGeneric handler)
		{
				// Same lock-free add as AddHandler, applied to dismissedHandlers.
				while (true) {
					var snapshot=dismissedHandlers;
					var expected=snapshot;
					var updated=(ESBasic.CbGeneric)System.Delegate.Combine(expected, handler);
					var observed=System.Threading.Interlocked.CompareExchange(ref dismissedHandlers, updated, expected);
					if((object)observed==(object)expected)
						break;
				}
		}
		
    }
}
