/*
 * Turns menu clicks and command events on the canvas editor page into calls on the shared canvas
 * field: z-order, rotation, clipboard, clearing and deleting, line dash and width, zoom,
 * background image and drawing tool choice. The menu handlers clear the icon of every item in
 * their menu, put one asset bitmap on the clicked item, and then read that item's Tag as the value
 * to apply. The tooltip setters send their text through MainThreadInvoker before writing a
 * button's ToolTip. The Raise methods call optional callback delegates and do nothing when none is
 * set.
 */
using SOLTADEX;
using CPF;
using CPF.Controls;
using CPF.Drawing;
using SOLTADEX.Paint;
using CPF.Input;
using ESBasic;
using App.Localization;
using MainThreadLaunchers;

namespace App.Canvas
{
	#pragma warning disable CS1591 
	partial class CanvasEditorPage : CPF.Controls.Control
	{
		private void ActivateOperationView()
		{
// A read-only canvas keeps its current view type; only an editable one switches to the operation
// view.
if (canvas.ReadOnly)
{
    return;
}

canvas.SetCurrentViewType(SOLTADEX.Paint.ViewType.Operation);
		}

		private void BringSelectionToFront()
		{
canvas.TopMostSelectedViews();
		}

		private void SendSelectionToBack()
		{
canvas.BottomMostSelectedViews();
		}

		private void RaiseSelectionOneStep()
		{
canvas.TopStepSelectedViews();
		}

		private void LowerSelectionOneStep()
		{
canvas.BottomStepSelectedViews();
		}

		private void RotateSelectedViewRight()
		{
// Only the first selected view is rotated, here by R90; the other two rotate methods differ only
// in the angle they pass.
canvas.RotateFirstSelectedView(SOLTADEX.RotateAngle.R90);
		}

		private void RotateSelectedViewHalfTurn()
		{
canvas.RotateFirstSelectedView(SOLTADEX.RotateAngle.R180);
		}

		private void RotateSelectedViewLeft()
		{
canvas.RotateFirstSelectedView(SOLTADEX.RotateAngle.R270);
		}

		private void CopySelection()
		{
canvas.CopySelectedViews();
		}

		private void PasteFromClipboard()
		{
var data = CPF.Input.Clipboard.GetData(CPF.Input.DataFormat.Image);

canvas.PasteCopyViews();
		}

		private void CutSelection()
		{
canvas.CutSelectedViews();
		}

		private void ClearCanvas()
		{
canvas.Clear();
		}

		private void DeleteSelection()
		{
canvas.RemoveSelectedViews();
		}

		private void OnSolidLineSelected(object sender, MouseButtonEventArgs e)
		{
foreach (AppMenuItem item in SecondaryMenu.Items)
{
    item.Icon = null;
}
((AppMenuItem)sender).Icon = SOLTADEX.Linux.CpfRenderHelper.FindAssetsBitmap(ResourceStringLoader.LoadResourceString(10988));

SetLineDashMode(true);
		}

		private void SetLineDashMode(bool flag)
		{
// Keeps the two items of the third menu exclusive: true checks the second item and unchecks the
// first, false does the reverse, and the same flag goes to the canvas.
ThirdMenuFirstItem.IsChecked = !flag;
ThirdMenuSecondItem.IsChecked = flag;

canvas.SetLineDash(flag);
		}

		private void OnDashedLineSelected(object sender, MouseButtonEventArgs e)
		{
foreach (AppMenuItem item in SecondaryMenu.Items)
{
    item.Icon = null;
}
((AppMenuItem)sender).Icon = SOLTADEX.Linux.CpfRenderHelper.FindAssetsBitmap(ResourceStringLoader.LoadResourceString(10988));

SetLineDashMode(false);
		}

		private void ApplyLineDashToSelection()
		{
canvas.SetLineDash4SelectedViews();
		}

		private void SetLineWidth(int index)
		{
canvas.SetLineWidth(index);
		}

		private void OnLineWidthSelected(object sender, MouseButtonEventArgs e)
		{
foreach (AppMenuItem item in PrimaryMenu.Items)
{
    item.Icon = null;
}
AppMenuItem selectedItem = (AppMenuItem)sender;

selectedItem.Icon = SOLTADEX.Linux.CpfRenderHelper.FindAssetsBitmap(ResourceStringLoader.LoadResourceString(10988));
// The Tag must hold integer text; a missing Tag or non-numeric text throws before the width
// changes, though the icon is already moved.
int index = int.Parse(selectedItem.Tag.ToString());

SetLineWidth(index);
		}

		private void ApplyLineWidthToSelection()
		{
canvas.SetLineWidth4SelectedViews();
		}

		public void SetPrimaryTooltipText(string text)
		{
// Hands the text to ApplyPrimaryTooltip through MainThreadInvoker, so callers on any thread reach
// the button the same way.
MainThreadInvoker.RunWithValue<string>(new CbGeneric<string>(ApplyPrimaryTooltip), text);
		}

		//tooltip提示文字
		private void ApplyPrimaryTooltip(string text)
		{
// The prefix depends on isLocked at the time the update runs, and the given text is appended after
// it.
primaryButton.ToolTip = (isLocked ? ResourceStringLoader.LoadResourceString(12474) : ResourceStringLoader.LoadResourceString(12460)) + text;
		}

		public void SetSecondaryTooltipText(string text)
		{
MainThreadInvoker.RunWithValue<string>(new CbGeneric<string>(ApplySecondaryTooltip), text);
		}

		public void ApplySecondaryTooltip(string text)
		{
// Mirrors ApplyPrimaryTooltip for the secondary button, choosing between its own pair of resource
// strings.
secondaryButton.ToolTip = (isLocked ? ResourceStringLoader.LoadResourceString(12514) : ResourceStringLoader.LoadResourceString(12500)) + text;
		}

		private void RaiseSelectionChanged()
		{
			// An unset callback is skipped, so raising before anyone subscribes is harmless.
			if (selectionChangedCallback != null) selectionChangedCallback();
		}

		private void RaisePageLoaded()
		{
			if (pageLoadedCallback != null) pageLoadedCallback();
		}

		private void OnZoomMenuClicked(object sender, MouseButtonEventArgs e)
		{
foreach (AppMenuItem item in ExtraMenu.Items)
{
    item.Icon = null;
}
AppMenuItem selectedItem = (AppMenuItem)sender;

selectedItem.Icon = SOLTADEX.Linux.CpfRenderHelper.FindAssetsBitmap(ResourceStringLoader.LoadResourceString(10988));
// Parses with the invariant culture, so a Tag written with a decimal point reads the same whatever
// the culture's separator. A missing or non-numeric Tag throws here.
float savedScale = float.Parse(selectedItem.Tag.ToString(), System.Globalization.CultureInfo.InvariantCulture);

PageZoomFactor scale;
// Scales the factor to a whole percent: a Tag of 1.5 gives 150, and 0.75 gives 75. The int cast
// truncates, so 0.333 gives 33, and any integer is cast to PageZoomFactor whether or not it names
// a member.
scale = (SOLTADEX.Paint.PageZoomFactor)(int)(savedScale*100);

canvas.SetScacle(scale);
		}

		private void ShowPointPicker()
		{
var bmp = InsertImage(null);
        }

		private void SetBackImageFromSelection()
		{
canvas.SetBackImageFirstSelectedView();
		}

		private void ClearBackgroundImage()
		{
canvas.ClearBackImage();
		}

		private void HandleSecondCommand(CPF.CpfObject sender, object e)
		{
this.SelectDirectionLineTool();
		}

		private void HandleThirdCommand(CPF.CpfObject sender, object e)
		{
this.SelectBidirectionLineTool();
		}

		private void HandleFourthCommand(CPF.CpfObject sender, object e)
		{
this.SelectRectangleTool();
		}

		private void HandleFifthCommand(CPF.CpfObject sender, object e)
		{
this.SelectEllipseTool();
		}

		private void HandleSixthCommand(CPF.CpfObject sender, object e)
		{
this.SelectTriangleTool();
		}

		private void HandleSeventhCommand(CPF.CpfObject sender, object e)
		{
this.SelectTextTool();
		}

		private void HandleEighthCommand(CPF.CpfObject sender, object e)
		{
this.SelectCurveTool();
		}

		private void HandleTenthCommand(CPF.CpfObject sender, object e)
		{
this.SelectElbowTool();
		}

		/// <summary>
		/// Unlike the other numbered handlers, this one selects no tool; it clears the pending
		/// point.
		/// </summary>
		private void HandleNinthCommand(CPF.CpfObject sender, object e)
		{
this.ClearPendingPoint();
		}

		private void RaiseViewsChanged()
		{
if (viewsChangedCallback != null)
    viewsChangedCallback();
		}

		private void RaiseZoomChanged()
		{
if (zoomChangedCallback != null)
    zoomChangedCallback();
		}

		private void OnOperationModeRequested(CPF.CpfObject sender, object e)
		{
this.ActivateOperationView();
		}

		private void RaisePageLoadedWhenReady()
		{
if (pageLoadedCallback != null)
    pageLoadedCallback();
		}

		private void RaiseReadOnlyChanged()
		{
if (readOnlyChangedCallback != null)
    readOnlyChangedCallback();
		}

		private void RunToolCommand()
		{
// Calls dismissedHandlers only when at least one handler is attached.
if (dismissedHandlers != null)
    dismissedHandlers();
		}

		private void HandleFirstCommand(CPF.CpfObject sender, object e)
		{
this.SelectLineTool();
		}

		private void OnProcessQueueRequested(CPF.CpfObject sender, object e)
		{
// Forwards the sender but passes null in place of the event argument.
this.SelectLineColor(sender, null);
		}

		private void OnReloadSettingsRequested(CPF.CpfObject sender, object e)
		{
this.UpdateFillColor();
		}

	#pragma warning restore CS1591
	}
}
