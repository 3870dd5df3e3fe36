/*
 * Implements a progress strip control with a horizontal panel holding a tip text block and a
 * progress bar. The children are found again by name after they are built. Each interface method
 * marshals its arguments onto the main thread and then updates the tip, the bar or the control's
 * visibility. When the hosting window starts closing, the Disposed event is raised.
 */
using System.Runtime.CompilerServices;
using App.Localization;
using Extensions;
using MainThreadLaunchers;
namespace Overlay
{
    [CPF.Design.DesignerLoadStyle("res://SOLTADEX.Linux/Stylesheet1.css")]
    internal class ProgressOverlay : CPF.Controls.Control, SOLTADEX.Passive.WhiteBoard.IImageConvertPanel
    {
        public event ESBasic.CbGeneric Disposed;
        /// <summary>
        /// After building the children, the method returns early in design mode, skipping the name
        /// lookups and the Closing subscription. Outside design mode it casts Root to Window, so
        /// the control must sit directly in a window.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void InitializeComponent()
        {
            this.Height = 24F;
            this.Width = ResourceStringLoader.LoadResourceString(3046);
            this.Background = CPF.Drawing.Color.White;
            CPF.UIElementCollection children = this.Children;
            CPF.Controls.StackPanel stackPanel = new CPF.Controls.StackPanel();
            stackPanel.Size = CPF.SizeField.Fill;
            stackPanel.Name = ResourceStringLoader.LoadResourceString(6126);
            stackPanel.PresenterFor = this;
            stackPanel.MarginRight = 0F;
            stackPanel.MarginTop = 0F;
            stackPanel.Orientation = CPF.Controls.Orientation.Horizontal;
            stackPanel.Children.Add(new CPF.Controls.TextBlock { VerticalAlignment = CPF.Controls.VerticalAlignment.Center, Name = ResourceStringLoader.LoadResourceString(7670), PresenterFor = this, Text = ResourceStringLoader.LoadResourceString(6184) });
            stackPanel.Children.Add(new CPF.Controls.ProgressBar { Name = ResourceStringLoader.LoadResourceString(6200), PresenterFor = this, Height = ResourceStringLoader.LoadResourceString(6246), Width = ResourceStringLoader.LoadResourceString(6254), Margin = ResourceStringLoader.LoadResourceString(5132) });
            children.Add(stackPanel);
            if (DesignMode)
            {
                return;
            }
            panel = FindPresenterByName<CPF.Controls.StackPanel>(ResourceStringLoader.LoadResourceString(6126));
            tipsTextBlock = FindPresenterByName<CPF.Controls.TextBlock>(ResourceStringLoader.LoadResourceString(7670));
            progressBar = FindPresenterByName<CPF.Controls.ProgressBar>(ResourceStringLoader.LoadResourceString(6200));
            CPF.Controls.Window rootWindow = (CPF.Controls.Window)Root;
            rootWindow.Closing += OnRootClosing;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnRootClosing(object sender, CPF.Controls.ClosingEventArgs e)
        {
            Disposed?.Invoke();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetVisiable(bool a)
        {
            // The public entry points pass their arguments to MainThreadInvoker with the matching
            // Apply or Update method, so callers on other threads never touch the controls.
            MainThreadInvoker.RunWithValue<bool>(new ESBasic.CbGeneric<bool>(ApplyVisibility), a);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ApplyVisibility(bool visible)
        {
            this.Visibility = ControlExtensions.ToVisibility(visible);
            // The bar is set visible whenever visibility is applied, even when the control is
            // hidden; ApplyTipMessage can hide it again.
            progressBar.Visibility = ControlExtensions.ToVisibility(true);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ShowTipMessage(string a, bool b)
        {
            MainThreadInvoker.RunWithTwoValues<string, bool>(new ESBasic.CbGeneric<string, bool>(ApplyTipMessage), a, b);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ApplyTipMessage(string message, bool showProgress)
        {
            tipsTextBlock.Text = message;
            progressBar.Visibility = ControlExtensions.ToVisibility(showProgress);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void OnProgressChanged(int a, int b)
        {
            MainThreadInvoker.RunWithTwoValues<int, int>(new ESBasic.CbGeneric<int, int>(UpdateProgress), a, b);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void UpdateProgress(int done, int total)
        {
            // Maximum and Minimum are set before Value, so the range is in place first; for
            // example, done 30 of total 120 fills a quarter of the bar.
            progressBar.Maximum = (double)total;
            progressBar.Minimum = 0;
            progressBar.Value = (double)done;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ShowMessageBox(string a)
        {
            // This is called directly, not through MainThreadInvoker.
            CPF.Controls.MessageBox.Show(a, null, null);
        }
        private CPF.Controls.StackPanel panel;
        private CPF.Controls.TextBlock tipsTextBlock;
        private CPF.Controls.ProgressBar progressBar;
    }
}
