/*
 * Runs three canvas-editor actions. Each opens a dialog, awaits it, and acts only when the dialog
 * is accepted: applying a chosen line colour to the canvas, applying a chosen text font and
 * describing it in a tool button's tooltip, and saving the canvas's current page as an image file.
 * Tooltip and message text come from ResourceStringLoader, and isLocked chooses which of two
 * resource strings is used.
 */
using System;
using System.Threading.Tasks;
using CPF;
using CPF.Controls;
using CPF.Drawing;
using SOLTADEX.Paint;
using Extensions;
using Dialogs;
using FontPicker;
using ColorPalette;
using App.Localization;
using BitmapConversion;

namespace App.Canvas
{
    partial class CanvasEditorPage : Control
    {
        #region 选项设置

        private async void SelectLineColor(object sender, EventArgs e)
        {
            ColorPaletteWindow palette = new ColorPaletteWindow();
            Task<object> dialogTask = ControlExtensions.ShowCentered(palette, null);
            await dialogTask.ConfigureAwait(true);
            // Convert.ToBoolean turns a null dialog result into false, so a palette closed without
            // a result leaves the line colour unchanged.
            if (Convert.ToBoolean(dialogTask.Result))
            {
                canvas.SetLineColor(palette.SelectedColor);
                // The tooltip shows the palette's colour name rather than the colour value.
                SetPrimaryTooltipText(palette.SelectedColorName);
            }
        }

        #endregion

        #region 按钮请求
        private async void ChangeTextFont()
        {
            FontPickerWindow fontPicker = new FontPickerWindow();
            Task<object> dialogTask = ControlExtensions.ShowCentered(fontPicker, null);
            await dialogTask.ConfigureAwait(true);
            if (!Convert.ToBoolean(dialogTask.Result))
            {
                return;
            }

            ViewCanvas targetCanvas = canvas;
            string fontFamily = fontPicker.CurrentFont.FontFamily;
            // The font family, the size and the picker's selected colour are combined into one
            // TextFont.
            targetCanvas.SetTextFormat(new TextFont(fontFamily, fontPicker.CurrentFont.FontSize, fontPicker.SelectedColor));

            // The format string takes the string chosen by isLocked as argument 0, then the
            // family, size and colour as arguments 1 to 3.
            ToolButton14.ToolTip = string.Format(
                ResourceStringLoader.LoadResourceString(57746),
                isLocked ? ResourceStringLoader.LoadResourceString(57792) : ResourceStringLoader.LoadResourceString(57780),
                fontPicker.CurrentFont.FontFamily,
                fontPicker.CurrentFont.FontSize,
                fontPicker.SelectedColor);

            // A suffix is added only when the style exactly equals Regular, Italic or Bold. Any
            // other style value keeps the tooltip as formatted above.
            if (fontPicker.CurrentFont.FontStyle == FontStyles.Regular)
            {
                ToolButton14.ToolTip = ToolButton14.ToolTip?.ToString() + (isLocked ? ResourceStringLoader.LoadResourceString(57828) : ResourceStringLoader.LoadResourceString(57814));
            }
            if (fontPicker.CurrentFont.FontStyle == FontStyles.Italic)
            {
                ToolButton14.ToolTip = ToolButton14.ToolTip?.ToString() + (isLocked ? ResourceStringLoader.LoadResourceString(57858) : ResourceStringLoader.LoadResourceString(57848));
            }
            if (fontPicker.CurrentFont.FontStyle == FontStyles.Bold)
            {
                ToolButton14.ToolTip = ToolButton14.ToolTip?.ToString() + (isLocked ? ResourceStringLoader.LoadResourceString(57886) : ResourceStringLoader.LoadResourceString(57876));
            }

            // Refresh redraws the host after the format change, and then the host takes focus.
            Host.Refresh();
            Host.Focus();
        }
        #endregion

        private async void SaveCurrentPageImage()
        {
            // The suggested file name is the current tick count as a decimal string, followed by a
            // resource suffix.
            Task<string> pickTask = FileDialogs.PickSaveFile(
                GetParentWindow(),
                ResourceStringLoader.LoadResourceString(57900),
                DateTime.Now.Ticks.ToString() + ResourceStringLoader.LoadResourceString(20290));
            // ConfigureAwait(true) resumes the rest of this method on the UI thread, so the
            // bitmap capture, file write and message box below run on the UI thread.
            await pickTask.ConfigureAwait(true);
            // A null or empty path means no file was picked, so nothing is captured or written.
            if (string.IsNullOrEmpty(pickTask.Result))
            {
                return;
            }

            // The bitmap is built from canvas.CurrentPage only after a path has been chosen.
            Bitmap thumbnail = BitmapFactory.CreateFromPage(canvas.CurrentPage);
            ControlExtensions.SaveToFile(thumbnail, pickTask.Result);

            string message = isLocked
                ? ResourceStringLoader.LoadResourceString(57928)
                : ResourceStringLoader.LoadResourceString(57914);
            MessageBox.Show(message, (string)null, (Window)null);
        }
    }
}
