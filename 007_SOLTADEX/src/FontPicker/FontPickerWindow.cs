/*
 * Turns the dialog's list choices into a font and a colour, which two read-only properties hand
 * back once OK sets DialogResult to true and closes the window. The layout binds each list and
 * button to a small command method taking (CpfObject, object), which casts the argument and
 * forwards it to the real handler. Size and style are found by comparing the chosen text with the
 * same resource strings used to fill the lists. Each change rebuilds currentFont, so the other
 * setting survives.
 */
using System;
using ESBasic;
using CPF;
using CPF.Controls;
using CPF.Drawing;
using App.Localization;
using Color = System.Drawing.Color;

namespace FontPicker
{
    internal partial class FontPickerWindow : Window
    {
        /// <summary>
        /// Starts as Microsoft YaHei, 12 point, Regular, until a list choice replaces it.
        /// </summary>
        internal Font CurrentFont
        {
            get { return currentFont; }
        }

        internal Color SelectedColor
        {
            get { return selectedColor; }
        }

        /// <summary>
        /// Maps the chosen text to a point size by checking each list resource in order; text that
        /// matches none leaves 14. For example, the initially selected sixth item, resource 6968,
        /// gives 12, the same size currentFont starts with.
        /// </summary>
        void OnFontSizeChanged(object sender, EventArgs e)
        {
            ComboBox cb = (ComboBox)sender;
            string selText = cb.SelectedValue.ToString();
            double size = 14;
            if (selText == ResourceStringLoader.LoadResourceString(6924))
                size = 5.25;
            else if (selText == ResourceStringLoader.LoadResourceString(6932))
                size = 7.78;
            else if (selText == ResourceStringLoader.LoadResourceString(6942))
                size = 7.87;
            else if (selText == ResourceStringLoader.LoadResourceString(6950))
                size = 9;
            else if (selText == ResourceStringLoader.LoadResourceString(6960))
                size = 10.5;
            else if (selText == ResourceStringLoader.LoadResourceString(6968))
                size = 12;
            else if (selText == ResourceStringLoader.LoadResourceString(6978))
                size = 13.75;
            else if (selText == ResourceStringLoader.LoadResourceString(6986))
                size = 15.75;
            else if (selText == ResourceStringLoader.LoadResourceString(6994))
                size = 18;
            else if (selText == ResourceStringLoader.LoadResourceString(7004))
                size = 21;
            else if (selText == ResourceStringLoader.LoadResourceString(7012))
                size = 24;
            else if (selText == ResourceStringLoader.LoadResourceString(7022))
                size = 27.5;
            else if (selText == ResourceStringLoader.LoadResourceString(7030))
                size = 36;
            else if (selText == ResourceStringLoader.LoadResourceString(7040))
                size = 42;
            else if (selText == ResourceStringLoader.LoadResourceString(7048))
                size = 54;
            else if (selText == ResourceStringLoader.LoadResourceString(7056))
                size = 63;
            // A size change keeps the current style; the family is always Microsoft YaHei.
            currentFont = new Font("Microsoft YaHei", (float)size, currentFont.FontStyle);
        }
        /// <summary>
        /// Bound to the colour list under the same command key as the size list. It reads the
        /// button's Background rather than its Tag, and does nothing when no button is selected.
        /// </summary>
        void OnColorChanged(object sender, EventArgs e)
        {
            Button button = (Button)((ComboBox)sender).SelectedValue;
            if (button == null) return;
            string colorText = button.Background.ToString();
            selectedColor = System.Drawing.ColorTranslator.FromHtml(colorText);
        }
        void OnFontStyleChanged(object sender, EventArgs e)
        {
            ComboBox cb = (ComboBox)sender;
            string selText = cb.SelectedValue.ToString();
            // Text that matches none of the three style items leaves Regular.
            FontStyles fontStyle = FontStyles.Regular;
            if (selText == ResourceStringLoader.LoadResourceString(7614))
                fontStyle = FontStyles.Regular;
            else if (selText == ResourceStringLoader.LoadResourceString(7626))
                fontStyle = FontStyles.Italic;
            else if (selText == ResourceStringLoader.LoadResourceString(7634))
                fontStyle = FontStyles.Bold;
            // Family and size come from currentFont, so a size chosen earlier is kept.
            currentFont = new Font(currentFont.FontFamily, currentFont.FontSize, fontStyle);
        }
        /// <summary>
        /// Adapts the command signature to the event handler by casting the argument; the cast
        /// throws if a non-null argument is not an EventArgs.
        /// </summary>
        void FontSizeCommand(CpfObject a, object b) { OnFontSizeChanged(a, (System.EventArgs)b); }
        /// <summary>
        /// Each colour button's command forwards here with the button as sender, so one handler
        /// serves all fifteen swatches.
        /// </summary>
        void RedButtonCommand(CpfObject a, object b) { OnColorButtonMouseDown(a, (CPF.Input.MouseButtonEventArgs)b); }
        void YellowButtonCommand(CpfObject a, object b) { OnColorButtonMouseDown(a, (CPF.Input.MouseButtonEventArgs)b); }
        void BlueButtonCommand(CpfObject a, object b) { OnColorButtonMouseDown(a, (CPF.Input.MouseButtonEventArgs)b); }
        void GreenButtonCommand(CpfObject a, object b) { OnColorButtonMouseDown(a, (CPF.Input.MouseButtonEventArgs)b); }
        void BrownButtonCommand(CpfObject a, object b) { OnColorButtonMouseDown(a, (CPF.Input.MouseButtonEventArgs)b); }
        void GrayButtonCommand(CpfObject a, object b) { OnColorButtonMouseDown(a, (CPF.Input.MouseButtonEventArgs)b); }
        void PurpleButtonCommand(CpfObject a, object b) { OnColorButtonMouseDown(a, (CPF.Input.MouseButtonEventArgs)b); }
        void DarkRedButtonCommand(CpfObject a, object b) { OnColorButtonMouseDown(a, (CPF.Input.MouseButtonEventArgs)b); }
        void OrangeButtonCommand(CpfObject a, object b) { OnColorButtonMouseDown(a, (CPF.Input.MouseButtonEventArgs)b); }
        void VioletButtonCommand(CpfObject a, object b) { OnColorButtonMouseDown(a, (CPF.Input.MouseButtonEventArgs)b); }
        void TurquoiseButtonCommand(CpfObject a, object b) { OnColorButtonMouseDown(a, (CPF.Input.MouseButtonEventArgs)b); }
        void SilverButtonCommand(CpfObject a, object b) { OnColorButtonMouseDown(a, (CPF.Input.MouseButtonEventArgs)b); }
        void DarkButtonCommand(CpfObject a, object b) { OnColorButtonMouseDown(a, (CPF.Input.MouseButtonEventArgs)b); }
        void LimeButtonCommand(CpfObject a, object b) { OnColorButtonMouseDown(a, (CPF.Input.MouseButtonEventArgs)b); }
        void WhiteButtonCommand(CpfObject a, object b) { OnColorButtonMouseDown(a, (CPF.Input.MouseButtonEventArgs)b); }
        void ColorComboCommand(CpfObject a, object b) { OnColorChanged(a, (System.EventArgs)b); }
        /// <summary>
        /// Runs ShowColorDropDown through the main-thread invoker instead of calling it directly
        /// inside the indicator's command.
        /// </summary>
        void ColorIndicatorCommand(CpfObject a, object b)
        {
            MainThreadLaunchers.MainThreadInvoker.RunAction(()=>ShowColorDropDown());
        }

        /// <summary>
        /// Hides the indicator and focuses the list before opening it. A later loss of focus on the
        /// list then reaches OnColorComboLostFocus, which closes the list and shows the indicator
        /// again.
        /// </summary>
        void ShowColorDropDown()
        { 
            colorPickerBorder.Visibility = Visibility.Collapsed;
            colorComboBox.Focus();
            colorComboBox.IsDropDownOpen=true;
        }

        void FontStyleCommand(CpfObject a, object b) { OnFontStyleChanged(a, (System.EventArgs)b); }
        /// <summary>
        /// Setting DialogResult to true before Close marks the dialog as accepted.
        /// </summary>
        void OkButtonCommand(CpfObject a, object b) { this.DialogResult=true;this.Close();}
    }
}
