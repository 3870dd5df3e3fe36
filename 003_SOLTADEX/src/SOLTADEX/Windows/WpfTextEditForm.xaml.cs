/*
 * Provides a WPF dialog for entering text behind ITextEditForm, with integer System.Drawing
 * Location and Size. Releasing the left mouse button on either button sets DialogResult to true,
 * which ends the modal loop. Pressing Escape in the text box closes the window with no result.
 * Callers set Location and Size, call ShowDialog, then read InputString.
 */
using System;

using System.Windows;

using System.Windows.Interop;

using System.Windows.Forms;

using System.Windows.Input;

using SOLTADEX.Paint;


using System.Drawing;

namespace SOLTADEX.Windows

{
    public partial class WpfTextEditForm : System.Windows.Window, ITextEditForm

    {

        public WpfTextEditForm()

        {

            InitializeComponent();



            // The tunneling Preview event reaches these handlers before the button's own handling
            // of the release.
            button1.PreviewMouseLeftButtonUp += Button1_Click;

            button2.PreviewMouseLeftButtonUp += Button2_Click;



            richTextBox1.KeyDown += RichTextBox1_KeyDown;

        }



        public WpfTextEditForm(string content, TextFont font)

            : this()

        {

        }



        private void Button2_Click(object sender, System.Windows.Input.MouseEventArgs e)

        {

            // Setting DialogResult on a window shown with ShowDialog closes it and makes that call
            // return true.
            this.DialogResult = true;

        }



        private void RichTextBox1_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)

        {

            if (e.Key == System.Windows.Input.Key.Escape)

            {

                // Closing without setting DialogResult leaves it null, so ShowDialog below reports
                // false.
                this.Close();

            }

        }



        public string InputString

        {

            get

            {

                return this.richTextBox1.Text;

            }

        }



        System.Drawing.Point mPos;

        public System.Drawing.Point Location

        {

            get

            {

                // Left and Top are doubles, and the cast truncates them, so 120.7 becomes 120.
                return new System.Drawing.Point((int)this.Left, (int)this.Top);

            }

            set

            {

                this.Left = value.X;

                this.Top = value.Y;



                // Stored so OnInitialized can reapply the same position.
                mPos = value;

            }

        }



        protected override void OnInitialized(EventArgs e)

        {

            base.OnInitialized(e);



            this.Left = mPos.X;

            this.Top = mPos.Y;



        }



        public System.Drawing.Size Size

        {

            get

            {

                // Reports the text box's rendered size, not the window's; ActualWidth and
                // ActualHeight stay 0 until layout has run.
                return new System.Drawing.Size((int)this.richTextBox1.ActualWidth, (int)this.richTextBox1.ActualHeight);

            }

            set

            {

                // Each dimension is clamped to at least 50, so (30, 120) becomes (50, 120).
                if (value.Width < 50)

                    value.Width = 50;



                if (value.Height < 50)

                    value.Height = 50;



                this.richTextBox1.SetValue(System.Windows.Controls.Primitives.TextBoxBase.WidthProperty, (double)value.Width);

                this.richTextBox1.SetValue(System.Windows.Controls.Primitives.TextBoxBase.HeightProperty, (double)value.Height);

                // Every resize also keeps the window above other windows.
                this.Topmost = true;

            }

        }





        /// <summary>
        /// Hides Window.ShowDialog. It blocks until the window closes and returns true only when
        /// DialogResult was set to true; Escape or closing the window returns false.
        /// </summary>
        public new bool ShowDialog()

        {

            bool? result = base.ShowDialog();



            return result == true;

        }



        private void Button_Click(object sender, System.Windows.Input.MouseButtonEventArgs e)

        {

            this.Close();

        }



        private void Button1_Click(object sender, System.Windows.Input.MouseButtonEventArgs e)

        {

            this.DialogResult = true;

        }

    }

}
