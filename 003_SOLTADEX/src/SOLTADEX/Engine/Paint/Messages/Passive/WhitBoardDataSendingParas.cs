/*
 * Holds the two settings for sending whiteboard data in pieces: the fragment size, 80 * 1024 =
 * 81,920 by default, and the pause between sends, 1,000 ms by default.
 */
namespace SOLTADEX.Engine.Paint.Messages.Passive
{
    public class WhitBoardDataSendingParas
    {
        private int _fragmentSize = 80 * 1024;
        /// <summary>
        /// 数据切割的碎片大小。缺省值：80K。
        /// </summary>
        public int FragmentSize
        {
            set { _fragmentSize = value; }
            get { return _fragmentSize; }
        }


        private int _span = 1000;
        /// <summary>
        /// 发送每个数据的间隔（以毫秒为单位）。缺省值：1000。
        /// </summary>
        public int SendingSpanInMSecs
        {
            set
            {
                _span = value;
            }
            get { return _span; }
        }

        public WhitBoardDataSendingParas()
        {

        }

        /// <summary>
        /// Both values are stored without checks, so zero or negative sizes and spans are accepted.
        /// </summary>
        public WhitBoardDataSendingParas(int fragmentSize, int span)
        {
            this._fragmentSize = fragmentSize;
            this._span = span;
        }
    }
}
