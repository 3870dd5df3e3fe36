using ESBasic;
using SOLTADEX.Communication.Plus.Application.CustomizeInfo;

namespace SOLTADEX.Paint
{
    /// <summary>
    /// Each property holds the message code used when broadcasting one kind of whiteboard change to
    /// other participants; the codes are told apart when received.
    /// </summary>
    public class WBBroadcastTypes:BaseInformationTypes
    {
        /// <summary>
        /// The first code, which the client and the server both count from; past SOLTADEXInfoTypes' codes.
        /// </summary>
        internal const int StartKey = 100;

        /// <summary>
        /// Codes are consecutive ints from _startKey, in the order the properties are declared.
        /// </summary>
        public WBBroadcastTypes(int _startKey)
        {
            System.Reflection.PropertyInfo[] properties = this.GetType().GetProperties();
            System.Array.Sort(properties, (x, y) => x.MetadataToken.CompareTo(y.MetadataToken));
            foreach (System.Reflection.PropertyInfo property in properties)
            {
                property.SetValue(this, _startKey++, null);
            }
        }

        public int AddView{get;set;} 
        public int RemoveView{get;set;}
        public int MoveViews{get;set;}
        public int ResizeView{get;set;}
        public int TopMost {get;set;}
        public int BottomMost{get;set;}
        public int TopMove{get;set;}
        public int BottomMove{get;set;}
        public int ChangeFilledColor{get;set;}
        public int ChangeLineWidth{get;set;}
        public int ChangeLineDash{get;set;}
        public int ChangeLineColor{get;set;}   
        public int ChangeTextFont{get;set;}   
        public int ChangeContent{get;set;}    
        public int RemovePage{get;set;}       
        public int AddPage{get;set;}       
        public int ClearWork{get;set;}       
        public int ClearPage{get;set;}       
        public int CurrentPageIndexChanged{get;set;}       
        public int LaserPointerPositionChanged{get;set;}       
        public int ScrollPositionChanged{get;set;}       
        public int TagChanged { get; set; }
        public int Rotate { get; set; }
        public int PictureViewSetAsBackImage { get; set; }

    }
}
