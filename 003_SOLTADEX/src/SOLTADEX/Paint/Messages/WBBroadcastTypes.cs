/*
 * Gives each whiteboard broadcast kind a distinct integer code, taken one after another from a
 * start key in the order the constructor lists them. The 22 codes span _startKey to _startKey+21;
 * with a start of 100, AddView is 100, RemoveView 101 and GetWork 121. WBOutter reads these codes
 * when it group-sends: GetWork for serialized work contracts, and AddView for large pictures.
 */
namespace SOLTADEX.Paint.Messages
{
    public class WBBroadcastTypes : SOLTADEX.Communication.Plus.Application.CustomizeInfo.BaseInformationTypes
    {
        /// <summary>
        /// Backing fields for the codes. They are written only by the constructor and the property
        /// setters.
        /// </summary>
        int addView;
        int removeView;
        int moveViews;
        int resizeView;

        int topMost;
        int bottomMost;
        int topMove;
        int bottomMove;
        int changeFilledColor;
        int changeLineWidth;
        int changeLineDash;
        int changeLineColor;
        int changeTextFont;
        int changeContent;
        int removePage;
        int addPage;
        int clearWork;
        int clearPage;
        int currentPageIndexChanged;
        int laserPointerPositionChanged;
        int scrollPositionChanged;
        int getWork; //服务器处理。


        /// <summary>
        /// Each index++ hands out the current value and then advances, so the order of these lines
        /// is the code order. Inserting or moving a line shifts every later code. Any side that
        /// decodes these codes needs the same start key and the same order to agree.
        /// </summary>
        public WBBroadcastTypes(int _startKey)
        {
            int index=_startKey;
            this.addView = index++;
            this.removeView = index++;
            this.moveViews = index++;
            this.resizeView = index++;
            this.topMost = index++;
            this.bottomMost = index++;
            this.topMove = index++;
            this.bottomMove = index++;
            this.changeFilledColor = index++;
            this.changeLineWidth = index++;
            this.changeLineDash = index++;
            this.changeLineColor = index++;
            this.changeTextFont = index++;
            this.changeContent = index++;
            this.removePage = index++;
            this.addPage = index++;
            this.clearWork = index++;
            this.clearPage = index++;
            this.currentPageIndexChanged = index++;
            this.laserPointerPositionChanged = index++;
            this.scrollPositionChanged = index++;
            // getWork is assigned last, so it equals _startKey+21 unless a setter changes it.
            this.getWork = index++;
        }

        /// <summary>
        /// Each setter overwrites one code without touching the others, so keeping codes distinct
        /// after a change rests on the caller.
        /// </summary>
        public int AddView
        {
            get { return addView; }
            set { addView = value; }
        }

        public int RemoveView
        {
            get { return removeView; }
            set { removeView = value; }
        }

        public int MoveViews
        {
            get { return moveViews; }
            set { moveViews = value; }
        }

        public int ResizeView
        {
            get { return resizeView; }
            set { resizeView = value; }
        }

        public int TopMost
        {
            get { return topMost; }
            set { topMost = value; }
        }

        public int BottomMost
        {
            get { return bottomMost; }
            set { bottomMost = value; }
        }

        public int TopMove
        {
            get { return topMove; }
            set { topMove = value; }
        }

        public int BottomMove
        {
            get { return bottomMove; }
            set { bottomMove = value; }
        }

        public int ChangeFilledColor
        {
            get { return changeFilledColor; }
            set { changeFilledColor = value; }
        }

        public int ChangeLineWidth
        {
            get { return changeLineWidth; }
            set { changeLineWidth = value; }
        }

        public int ChangeLineDash
        {
            get { return changeLineDash; }
            set { changeLineDash = value; }
        }

        public int ChangeLineColor
        {
            get { return changeLineColor; }
            set { changeLineColor = value; }
        }

        public int ChangeTextFont
        {
            get { return changeTextFont; }
            set { changeTextFont = value; }
        }

        public int ChangeContent
        {
            get { return changeContent; }
            set { changeContent = value; }
        }

        public int RemovePage
        {
            get { return removePage; }
            set { removePage = value; }
        }

        public int AddPage
        {
            get { return addPage; }
            set { addPage = value; }
        }

        public int ClearWork
        {
            get { return clearWork; }
            set { clearWork = value; }
        }

        public int ClearPage
        {
            get { return clearPage; }
            set { clearPage = value; }
        }

        public int CurrentPageIndexChanged
        {
            get { return currentPageIndexChanged; }
            set { currentPageIndexChanged = value; }
        }

        public int LaserPointerPositionChanged
        {
            get { return laserPointerPositionChanged; }
            set { laserPointerPositionChanged = value; }
        }

        public int ScrollPositionChanged
        {
            get { return scrollPositionChanged; }
            set { scrollPositionChanged = value; }
        }

        /// <summary>
        /// WBOutter.Send uses this code for every serialized work contract, whatever action the
        /// contract holds.
        /// </summary>
        public int GetWork
        {
            get { return getWork; }
            set { getWork = value; }
        }
    }
}
