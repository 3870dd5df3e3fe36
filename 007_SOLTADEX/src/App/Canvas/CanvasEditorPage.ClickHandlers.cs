/*
 * Forwards the canvas editor page's menu clicks and change notifications to the page's editing,
 * ordering, rotation, zoom and event-raising methods. Each handler ignores or passes on its sender
 * and argument object. InsertImage runs a flow of file picker, image load, optional downscale and
 * canvas insertion, and returns the canvas's result string. UpdateFillColor shows a colour palette
 * dialog and applies the chosen colour only when the dialog reports success.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using CPF;
using CPF.Controls;
using CPF.Drawing;
using CPF.Input;
using SOLTADEX.Passive;
using App.Localization;
using Dialogs;
using Extensions;
using ColorPalette;
using BitmapConversion;


namespace App.Canvas
{
    internal partial class CanvasEditorPage : Control
    {
        /// <summary>
        /// Like every handler here, this is marked NoInlining, so the JIT keeps it as a separate
        /// method. A refresh request only reapplies the text font, and both arguments are ignored.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnRefreshRequested(CpfObject A_0, object A_1)
        {
            ChangeTextFont();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OpenToolMenu(CpfObject A_0, object A_1)
        {
            // Setting IsOpen to true shows the popup menu. If the menu is already open, it stays
            // open rather than toggling closed.
            this.PrimaryMenu.IsOpen = true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OpenShapeMenu(CpfObject A_0, object A_1)
        {
            this.SecondaryMenu.IsOpen = true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OpenColorMenu(CpfObject A_0, object A_1)
        {
            // The three menu openers each set one flag on a different menu, so opening one does
            // not close the others.
            this.ExtraMenu.IsOpen = true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnCutClicked(CpfObject A_0, object A_1)
        {
            CutSelection();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnCopyClicked(CpfObject A_0, object A_1)
        {
            CopySelection();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnPasteClicked(CpfObject A_0, object A_1)
        {
            // Both this handler and OnPasteMenuClicked call PasteFromClipboard, so toolbar paste
            // and menu paste behave the same.
            PasteFromClipboard();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnDeleteClicked(CpfObject A_0, object A_1)
        {
            DeleteSelection();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnBringToFrontClicked(CpfObject A_0, object A_1)
        {
            BringSelectionToFront();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnSendToBackClicked(CpfObject A_0, object A_1)
        {
            SendSelectionToBack();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnRaiseOneStepClicked(CpfObject A_0, object A_1)
        {
            RaiseSelectionOneStep();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnLowerOneStepClicked(CpfObject A_0, object A_1)
        {
            LowerSelectionOneStep();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnRotateRightClicked(CpfObject A_0, object A_1)
        {
            RotateSelectedViewRight();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnRotateHalfTurnClicked(CpfObject A_0, object A_1)
        {
            RotateSelectedViewHalfTurn();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnRotateLeftClicked(CpfObject A_0, object A_1)
        {
            RotateSelectedViewLeft();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnSetBackImageClicked(CpfObject A_0, object A_1)
        {
            SetBackImageFromSelection();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnLineWidth1Clicked(CpfObject A_0, object A_1)
        {
            // The three line-width handlers pass identical arguments on. Any difference between
            // widths must therefore come from the sender or the event args, not from which handler
            // ran. The cast throws InvalidCastException if the raised event carries another args
            // type.
            OnLineWidthSelected(A_0, (MouseButtonEventArgs)A_1);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnLineWidth2Clicked(CpfObject A_0, object A_1)
        {
            OnLineWidthSelected(A_0, (MouseButtonEventArgs)A_1);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnLineWidth3Clicked(CpfObject A_0, object A_1)
        {
            OnLineWidthSelected(A_0, (MouseButtonEventArgs)A_1);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnDashedLineClicked(CpfObject A_0, object A_1)
        {
            OnDashedLineSelected(A_0, (MouseButtonEventArgs)A_1);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnSolidLineClicked(CpfObject A_0, object A_1)
        {
            OnSolidLineSelected(A_0, (MouseButtonEventArgs)A_1);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnZoomItem1Clicked(CpfObject A_0, object A_1)
        {
            // The four zoom items share OnZoomMenuClicked in the same way, so the sender decides
            // which zoom level is chosen.
            OnZoomMenuClicked(A_0, (MouseButtonEventArgs)A_1);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnZoomItem2Clicked(CpfObject A_0, object A_1)
        {
            OnZoomMenuClicked(A_0, (MouseButtonEventArgs)A_1);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnZoomItem3Clicked(CpfObject A_0, object A_1)
        {
            OnZoomMenuClicked(A_0, (MouseButtonEventArgs)A_1);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnZoomItem4Clicked(CpfObject A_0, object A_1)
        {
            OnZoomMenuClicked(A_0, (MouseButtonEventArgs)A_1);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnViewsChanged(CpfObject A_0, object A_1)
        {
            RaiseViewsChanged();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnZoomChanged(CpfObject A_0, object A_1)
        {
            RaiseZoomChanged();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnPageLoaded(CpfObject A_0, object A_1)
        {
            RaisePageLoadedWhenReady();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnContentChanged(CpfObject A_0, object A_1)
        {
            // A content change is reported through RaiseReadOnlyChanged, not through a
            // content-specific notification.
            RaiseReadOnlyChanged();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnSelectionChanged(CpfObject A_0, object A_1)
        {
            RaiseSelectionChanged();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnToolCommand(CpfObject A_0, object A_1)
        {
            RunToolCommand();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnPointPickerClicked(CpfObject A_0, object A_1)
        {
            ShowPointPicker();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnClearBackgroundClicked(CpfObject A_0, object A_1)
        {
            ClearBackgroundImage();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnPasteMenuClicked(CpfObject A_0, object A_1)
        {
            PasteFromClipboard();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnClearCanvasClicked(CpfObject A_0, object A_1)
        {
            ClearCanvas();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnBackgroundRefreshClicked(CpfObject A_0, object A_1)
        {
            // The background refresh button saves the current page image rather than redrawing the
            // background.
            SaveCurrentPageImage();
        }

        /// <summary>
        /// 插入图片至白板
        /// </summary>
        /// <param name="location">在白板上的位置</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public async Task<string> InsertImage(System.Drawing.Point? location)
        {
            string text;
            // The picker title depends on isLocked, and each state loads its own resource string.
            string dialogTitle = this.isLocked ? ResourceStringLoader.LoadResourceString(57628) : ResourceStringLoader.LoadResourceString(28366);
            // These six filter strings are passed to the picker in this order.
            string[] filetypes = new string[]
            {
                ResourceStringLoader.LoadResourceString(57682),
                ResourceStringLoader.LoadResourceString(57692),
                ResourceStringLoader.LoadResourceString(57702),
                ResourceStringLoader.LoadResourceString(57712),
                ResourceStringLoader.LoadResourceString(57722),
                ResourceStringLoader.LoadResourceString(57734)
            };
            // Any exception from the picker, image loading, scaling or canvas insertion is caught
            // below. The user sees a message box, and the method returns null.
            try
            {
                string[] array = await FileDialogs.PickFiles(this.GetParentWindow(), dialogTitle, filetypes);
                // A cancelled dialog or an empty selection returns null without touching the
                // canvas.
                if (array == null || array.Length == 0)
                {
                    text = null;
                }
                else
                {
                    // Only the first picked path is used, even if the picker returned several.
                    string text2 = array[0];
                    if (text2 != null)
                    {
                        CPF.Drawing.Image image = Image.FromFile(text2);
                        // Each side is checked on its own, so one oversized dimension is enough to
                        // trigger scaling. For example, with a limit of 1000, a 1600x900 image is
                        // scaled, while an 800x600 image is inserted unchanged.
                        if (image.Width > SOLTADEX.Passive.AdvancedOptions.GetInstance().MaxImageLengthInsertWhiteBoard || image.Height > SOLTADEX.Passive.AdvancedOptions.GetInstance().MaxImageLengthInsertWhiteBoard)
                        {
                            image = BitmapFactory.ScaleToMaxLength(image, SOLTADEX.Passive.AdvancedOptions.GetInstance().MaxImageLengthInsertWhiteBoard);
                        }
                        // The Size is read after any scaling, so the recorded size matches the
                        // pixels actually inserted. A null location is passed through as is, and
                        // the returned string is whatever canvas.InsertImage returns.
                        text = this.canvas.InsertImage(new SOLTADEX.Passive.SoltadexImage
                        {
                            Target = image,
                            Size = new System.Drawing.Size(image.Width, image.Height)
                        }, location);
                    }
                    else
                    {
                        text = null;
                    }
                }
            }
            catch (Exception ex)
            {
                // The message box shows only the exception message, with null for the remaining
                // two arguments.
                MessageBox.Show(ex.Message, null, null);
                text = null;
            }
            // The result is null on cancel, on a null path or on failure, and otherwise it is the
            // canvas's result.
            return text;
        }

        /// <summary>
        /// This method is async void, so callers cannot await it, and an exception thrown after the
        /// first await cannot be caught by the caller.
        /// </summary>
        private async void UpdateFillColor()
        {
            ColorPaletteWindow palette = new ColorPaletteWindow();
            // Convert.ToBoolean turns a null result into false, so closing the palette without a
            // result leaves the fill colour unchanged. A result that cannot be converted throws
            // instead.
            object result = await ControlExtensions.ShowCentered(palette, null);
            if (System.Convert.ToBoolean(result))
            {
                // The fill colour and the secondary tooltip are set together, so the tooltip names
                // the colour just applied.
                this.canvas.SetFilledColor(palette.SelectedColor);
                this.SetSecondaryTooltipText(palette.SelectedColorName);
            }
        }
    }
}
