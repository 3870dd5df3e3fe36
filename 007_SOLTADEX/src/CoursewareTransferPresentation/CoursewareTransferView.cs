/*
 * Shows a one-line transfer status strip made of a text line, a progress bar and a cancel button,
 * and updates it as courseware files are transferred. Each of the six wrapper methods passes its
 * arguments to MainThreadInvoker along with a paired Apply, Show or Begin method, and only that
 * paired method writes to the controls. The paired methods depend on the control fields that are
 * filled at the end of InitializeComponent. Cancel clicks and the closing of the hosting window
 * are reported out through the CancelClicked and Disposed events.
 */
namespace CoursewareTransferPresentation;

using App.Localization;
using CPF;
using CPF.Controls;
using CPF.Design;
using CPF.Drawing;
using ESBasic;
using ESBasic.Helpers;
using Extensions;
using MainThreadLaunchers;
using SOLTADEX.CoursewareTransfer.Passive;
using System.Collections.Generic;

[DesignerLoadStyle("res://SOLTADEX.Linux/Stylesheet1.css")]
internal class CoursewareTransferView : Control, ICoursewareTransferView
{
	/// <summary>
	/// Raised from OnWindowClosing when the root window starts closing, not when this control
	/// itself is disposed.
	/// </summary>
	public event CbGeneric Disposed;

	/// <summary>
	/// Raised when the cancel button's command fires, by way of OnCancelCommand and then
	/// RaiseCancelClicked.
	/// </summary>
	public event CbGeneric CancelClicked;

	/// <summary>
	/// These four fields are found by name at the end of InitializeComponent and stay null in
	/// design mode.
	/// </summary>
	private StackPanel mainPanel;
	private TextBlock infoTextBlock;
	private ProgressBar progressBar;
	private Button cancelButton;

	/// <summary>
	/// Builds the tree in code: a horizontal StackPanel that fills the control and holds the text
	/// block, the progress bar and a 20×20 picture button. Each element is tagged PresenterFor this
	/// and given a name loaded from resources. The fields are then looked up by those same resource
	/// names, so creation and lookup must use the same key, for example 6126 for the panel. Root is
	/// cast to Window, so the control must sit in a Window when it initializes.
	/// </summary>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	protected override void InitializeComponent()
	{
		this.Height = (FloatField)24;
		this.Width = (FloatField)ResourceStringLoader.LoadResourceString(3046);
		this.CommandContext = this;
		this.Background = Color.White;

		UIElementCollection children = this.Children;
		StackPanel panel = new StackPanel();
		panel.Size = SizeField.Fill;
		panel.Name = ResourceStringLoader.LoadResourceString(6126);
		panel.PresenterFor = this;
		panel.MarginRight = (FloatField)0;
		panel.MarginTop = (FloatField)0;
		panel.Orientation = Orientation.Horizontal;
		panel.Children.Add(new TextBlock() { VerticalAlignment = VerticalAlignment.Center, Name = ResourceStringLoader.LoadResourceString(6150), PresenterFor = this, Text = ResourceStringLoader.LoadResourceString(6184) });
		panel.Children.Add(new ProgressBar() { Name = ResourceStringLoader.LoadResourceString(6200), PresenterFor = this, Height = (FloatField)ResourceStringLoader.LoadResourceString(6246), Width = (FloatField)ResourceStringLoader.LoadResourceString(6254), Margin = (ThicknessField)ResourceStringLoader.LoadResourceString(6264) });
		UIElementCollection panelChildren = panel.Children;
		Button button = new Button();
		button.Name = ResourceStringLoader.LoadResourceString(6282);
		button.PresenterFor = this;
		button.Classes = (Classes)ResourceStringLoader.LoadResourceString(6330);
		button.Margin = (ThicknessField)ResourceStringLoader.LoadResourceString(6264);
		button.Width = (FloatField)20;
		button.Height = (FloatField)20;
		button.Content = new Picture()
		{
			Stretch = Stretch.UniformToFill,
			Width = (FloatField)20,
			Height = (FloatField)20,
			Source = ResourceStringLoader.LoadResourceString(6358)
		};
		button.Commands.Add(ResourceStringLoader.LoadResourceString(4468), OnCancelCommand);
		panelChildren.Add(button);
		children.Add(panel);

		if (!this.DesignMode)
		{
			this.mainPanel = FindPresenterByName<StackPanel>(ResourceStringLoader.LoadResourceString(6126));
			this.infoTextBlock = FindPresenterByName<TextBlock>(ResourceStringLoader.LoadResourceString(6150));
			this.progressBar = FindPresenterByName<ProgressBar>(ResourceStringLoader.LoadResourceString(6200));
			this.cancelButton = FindPresenterByName<Button>(ResourceStringLoader.LoadResourceString(6282));

			Window window = (Window)this.Root;
			window.Closing += OnWindowClosing;
		}
	}

	/// <summary>
	/// Command bound to the cancel button in InitializeComponent; both arguments are ignored.
	/// </summary>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	private void OnCancelCommand(CpfObject a, object b)
	{
		RaiseCancelClicked();
	}

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public CoursewareTransferView()
	{
	}

	/// <summary>
	/// Hooked to the root window's Closing event; it only raises Disposed and does not change the
	/// closing itself.
	/// </summary>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	private void OnWindowClosing(object a, ClosingEventArgs b)
	{
		this.Disposed?.Invoke();
	}

	/// <summary>
	/// The sizes arrive as (transferred, total) but UpdateFileProgress takes (total, transferred),
	/// so they are swapped when queued; 300 of 1200 bytes gives Maximum 1200 and Value 300.
	/// </summary>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public void ShowFileTransProgress(string ssCourseId, ulong transferredSize, ulong totalSize)
	{
		MainThreadInvoker.RunWithThreeValues<string, ulong, ulong>(UpdateFileProgress, ssCourseId, totalSize, transferredSize);
	}

	/// <summary>
	/// The course id is unused; each call rescales the bar to byte counts, replacing the 0–100
	/// range that BeginFileTransfer set.
	/// </summary>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public void UpdateFileProgress(string ssCourseId, ulong totalSize, ulong transferredSize)
	{
		this.progressBar.Minimum = 0;
		this.progressBar.Maximum = totalSize;
		this.progressBar.Value = transferredSize;
	}

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	private void RaiseCancelClicked()
	{
		this.CancelClicked?.Invoke();
	}

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public void SetVisiable(bool isVisiable)
	{
		// Queues ApplyVisible, which shows or hides the whole control rather than single parts.
		MainThreadInvoker.RunWithValue<bool>(ApplyVisible, isVisiable);
	}

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public void ApplyVisible(bool isVisiable)
	{
		this.Visibility = ControlExtensions.ToVisibility(isVisiable);
	}

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public void SetState4Downloading(string err, bool showBar)
	{
		MainThreadInvoker.RunWithTwoValues<string, bool>(ApplyDownloadingState, err, showBar);
	}

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public void ApplyDownloadingState(string err, bool showBar)
	{
		this.infoTextBlock.Text = err;
		// When showBar is false the bar keeps whatever visibility it already had; it is not
		// hidden.
		if (!showBar)
		{
			return;
		}

		this.progressBar.Visibility = ControlExtensions.ToVisibility(true);
	}

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public void OnTransferDisruptted(string ssCourseId, string reason)
	{
		// Queues ShowTransferError with the course id and reason.
		MainThreadInvoker.RunWithTwoValues<string, string>(ShowTransferError, ssCourseId, reason);
	}

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public void ShowTransferError(string ssCourseId, string reason)
	{
		// Error state: the tooltip is cleared, the bar and cancel button are hidden, and the
		// reason is shown in red. No method shown here sets the foreground back afterwards.
		this.progressBar.ToolTip = null;
		this.progressBar.Visibility = ControlExtensions.ToVisibility(false);
		this.cancelButton.Visibility = ControlExtensions.ToVisibility(false);
		this.infoTextBlock.Foreground = Color.Red;
		this.infoTextBlock.Text = reason;
	}

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public void ShowNewTotalProgress(List<string> files, int curIndex, bool isUploading)
	{
		// Queues BeginFileTransfer for the file at curIndex.
		MainThreadInvoker.RunWithThreeValues<List<string>, int, bool>(BeginFileTransfer, files, curIndex, isUploading);
	}

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public void BeginFileTransfer(List<string> files, int curIndex, bool isUploading)
	{
		// Each new file resets the bar to the range 0–100 at 0 and shows the bar and the cancel
		// button. The tooltip is the file name without its path, so curIndex must be a valid index
		// into files.
		this.progressBar.Minimum = 0;
		this.progressBar.Maximum = 100;
		this.progressBar.Value = 0;
		this.progressBar.Visibility = ControlExtensions.ToVisibility(true);
		this.cancelButton.Visibility = ControlExtensions.ToVisibility(true);
		this.progressBar.ToolTip = FileHelper.GetFileNameNoPath(files[curIndex]);
		// Turns the zero-based curIndex into the one-based position shown to the user.
		int index = curIndex + 1;
		// A single-file transfer gets the short message; otherwise the longer format also gets
		// position and count, so curIndex 1 of 3 files shows 2 and 3.
		if (files.Count == 1 && index == 1)
		{
			this.infoTextBlock.Text = string.Format(ResourceStringLoader.LoadResourceString(6428), isUploading ? ResourceStringLoader.LoadResourceString(6454) : ResourceStringLoader.LoadResourceString(6446));
		}
		else
		{
			this.infoTextBlock.Text = string.Format(ResourceStringLoader.LoadResourceString(6462), isUploading ? ResourceStringLoader.LoadResourceString(6454) : ResourceStringLoader.LoadResourceString(6446), index, files.Count);
		}
	}

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public void OnTransferCompleted(string ssCourseId, bool isSuccessful)
	{
		// Queues ShowTransferCompleted.
		MainThreadInvoker.RunWithTwoValues<string, bool>(ShowTransferCompleted, ssCourseId, isSuccessful);
	}

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public void ShowTransferCompleted(string ssCourseId, bool isSuccessful)
	{
		// Chooses one of two resource strings by isSuccessful, then hides the bar and button and
		// clears the tooltip; the text colour is left unchanged.
		this.infoTextBlock.Text = string.Format(ResourceStringLoader.LoadResourceString(6496), isSuccessful ? ResourceStringLoader.LoadResourceString(6454) : ResourceStringLoader.LoadResourceString(6446));
		this.progressBar.ToolTip = null;
		this.progressBar.Visibility = ControlExtensions.ToVisibility(false);
		this.cancelButton.Visibility = ControlExtensions.ToVisibility(false);
	}
}
