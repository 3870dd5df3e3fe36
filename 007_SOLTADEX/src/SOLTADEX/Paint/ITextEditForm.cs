namespace SOLTADEX.Paint
{
    /// <summary>
    /// The pop-up in which the text of a text view is typed; Location is on the screen.
    /// </summary>
    public interface ITextEditForm
    {
        string InputString { get; }

        System.Drawing.Point Location { get; set; }

        System.Drawing.Size Size { get; set; }

        /// <summary>
        /// Shows the form modally; true when the text was confirmed.
        /// </summary>
        bool ShowDialog();
    }
}
