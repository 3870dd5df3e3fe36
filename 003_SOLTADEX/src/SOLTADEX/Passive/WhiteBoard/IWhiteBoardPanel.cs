namespace SOLTADEX.Passive.WhiteBoard
{
    /// <summary>
    /// The front end that shows a DynamicWhiteBoardConnector's work.
    /// </summary>
    public interface IWhiteBoardPanel
    {
        /// <summary>
        /// The device whose scroll position and laser pointer remote users move; null when there is none.
        /// </summary>
        SOLTADEX.Paint.WorkSpaceDevice WorkSpaceDevice { get; }

        bool IsDisposed { get; }

        /// <summary>
        /// Shows page (null: keeps the current one) and lets the user draw while enabled.
        /// </summary>
        void ChangeWhiteBoardState(SOLTADEX.Paint.Page page, bool enabled);

        void Initialize4CoursewarePanel();

        void SetWork4CoursewarePanel(string roomID, SOLTADEX.Paint.Work work);

        void RefreshWhiteboard();

        void DisplayErrorMessage(string msg);
    }
}
