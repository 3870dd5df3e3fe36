/*
 * Shows a window holding one text box that edits a string in a given font and color, and hands the
 * result back through InputString after a modal ShowDialog. The constructor stores the text and
 * font. InitializeComponent builds the text box and looks it up by name. OnInitialized then styles
 * it, appends the starting text, focuses it and hooks keyboard and mouse handlers. Escape ends the
 * dialog with false, and the pointer leaving the text box ends it with true.
 */
using System;
using System.Linq;
using CPF;
using CPF.Controls;
using SOLTADEX.Linux;
using CPF.Shapes;
using CPF.Drawing;
using CPF.Input;
using System.Runtime.CompilerServices;
using App.Localization;

namespace TextEditing
{
	internal class TextEditWindow : Window, SOLTADEX.Paint.ITextEditForm
	{
		/// <summary>
		/// Found by name in InitializeComponent only outside design mode, so it can be null, which
		/// InputString checks for.
		/// </summary>
		private TextBox textBox;
		/// <summary>
		/// While true, leaving the text box with the mouse does not end the dialog.
		/// </summary>
		private bool manualClose;
		private string errString;
		private SOLTADEX.Paint.TextFont textFont;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public TextEditWindow(string text, SOLTADEX.Paint.TextFont font)
		{
			errString = text;
			textFont = font;
		}

		#region InitializeComponent
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void InitializeComponent()
		{
			IsAntiAlias = true;
			Title = ResourceStringLoader.LoadResourceString(8738);
			Background = Color.White;
			BorderFill = Color.Red;
			BorderThickness = new Thickness(1);
			BorderType = BorderType.BorderThickness;
			CommandContext = this;
			Children.Add(new TextBox
			{
				Size = SizeField.Fill,
				IsEnabled = true,
				PresenterFor = this,
				Name = ResourceStringLoader.LoadResourceString(8746),
				BorderFill = Color.Red,
				BorderThickness = ResourceStringLoader.LoadResourceString(7442),
				BorderType = BorderType.BorderThickness,
			});
			if (!DesignMode)
			{
				textBox = FindPresenterByName<TextBox>(ResourceStringLoader.LoadResourceString(8746));
				textBox.LostFocus += TextBox_LostFocus;
				textBox.GotFocus += TextBox_GotFocus;
			}
		}
		#endregion
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void TextBox_GotFocus(object sender, GotFocusEventArgs e)
		{
		}


		[MethodImpl(MethodImplOptions.NoInlining)]
		private void TextBox_LostFocus(object sender, RoutedEventArgs e)
		{
		}


		[MethodImpl(MethodImplOptions.NoInlining)]
		private void TextBox_KeyDown(object sender, KeyEventArgs e)
		{
			// Escape cancels, so ShowDialog returns false.
			if (e.Key == Keys.Escape)
			{
				DialogResult = false;
			}
		}


		[MethodImpl(MethodImplOptions.NoInlining)]
		private void TextBox_MouseLeave(object sender, MouseEventArgs e)
		{
			if (!manualClose)
			{
				// Builds the text box's rectangle in screen coordinates so it can be compared with
				// the global mouse position; for example, a box at (100,50) sized 200x30 does not
				// contain a mouse at (310,60), so the dialog closes with true.
				Point loc = textBox.PointToScreen(new Point(0, 0));
				var rect = new Rect(loc.X, loc.Y, textBox.ActualSize.Width, textBox.ActualSize.Height);

				var mouseLocation = MouseDevice.Location;
				if(!rect.Contains(new CPF.Drawing.Point(mouseLocation.X, mouseLocation.Y)))
				{
					DialogResult = true;
				}
			}
		}


		[MethodImpl(MethodImplOptions.NoInlining)]
		private string ToHexColor(System.Drawing.Color col)
		{
			// Emits alpha last, as #RRGGBBAA; for example, R=255, G=0, B=0, A=128 gives
			// "#FF000080".
			return string.Format("#{0:X2}{1:X2}{2:X2}{3:X2}", col.R, col.G, col.B, col.A);
		}


		public string InputString
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				if (textBox == null)
				{
					// Returns an empty string when the text box was never created.
					return "";
				}
				return textBox.Text;
			}
		}


		public System.Drawing.Point Location
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				var loc = PointToScreen(new CPF.Drawing.Point(0, 0));
				return SOLTADEX.Linux.CpfRenderHelper.Convert4CPF_Point(loc);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				var loc = PointToScreen(new CPF.Drawing.Point(0, 0));
				// The requested point is offset by the window's current screen origin and divided
				// by RenderPanel.RenderScale.
				MarginLeft = (float)(value.X + loc.X) / PanelControls.RenderPanel.RenderScale;
				MarginTop = (float)(value.Y + loc.Y) / PanelControls.RenderPanel.RenderScale;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void OnInitialized()
		{
			base.OnInitialized();
			// Runs after base initialization, which relies on textBox having been found in
			// InitializeComponent.
			textBox.KeyDown += TextBox_KeyDown;
			manualClose = true;
			textBox.MouseLeave += TextBox_MouseLeave;
			textBox.Foreground = CPF.ViewFill.Parse(ToHexColor(textFont.Color));
			manualClose = false;
			textBox.FontFamily = textFont.FontName;
			textBox.FontSize = textFont.FontSize;
			textBox.AppentText(errString);
			textBox.Focus();
		}

		public System.Drawing.Size Size
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// Truncates fractional width and height toward zero.
				return new System.Drawing.Size((int)this.Width.Value, (int)this.Height.Value);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.Width = value.Width;
				this.Height = value.Height;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool ShowDialog()
		{
			object ret = this.ShowDialogSync(null);
			// A null dialog result becomes false rather than throwing.
			bool? r = (bool?)ret;
			if (r.HasValue)
			{
				return r.Value;
			}
			return false;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void Confirm_MouseDown(object sender, MouseButtonEventArgs e)
		{
			bool empty = manualClose && textBox.Text.Trim() == "";
			if (empty)
			{
				DialogResult = false;
			}
			else
			{
				DialogResult = true;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void Cancel_MouseDown(object sender, MouseButtonEventArgs e)
		{
			DialogResult = false;
		}
	}
}
