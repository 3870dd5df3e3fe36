/*
 * A message holding a new line width for the view identified by ViewID on page PageID; the
 * parameterless constructor allows creating it empty and assigning properties afterward.
 */
namespace SOLTADEX.Engine.Paint.Messages
{
    public class ChangeLineWidthContract
    {
        public ChangeLineWidthContract()
        {
        }

        public ChangeLineWidthContract(int _pageID, string _viewID, float _lineWidth)
        {
            this.PageID = _pageID;
            this.ViewID = _viewID;
            this.LineWidth = _lineWidth;
        }

        public int PageID { get; set; }

        public string ViewID { get; set; }

        public float LineWidth { get; set; }
    }
}
