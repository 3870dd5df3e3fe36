/*
 * Holds a packet size and a send interval for outgoing data as a mutable settings object.
 */
namespace PacketSettings
{
    internal class SendSettings
    {
        /// <summary>
        /// Keeps the field defaults: 2048-byte packets and no wait between sends.
        /// </summary>
        public SendSettings()
        {            
        }

        /// <summary>
        /// Values are stored as given, with no check for zero or negative numbers.
        /// </summary>
        public SendSettings(int packageSize, int sendSpanInMSecs)
        {
            this.packageSize = packageSize;
            this.sendSpanInMSecs = sendSpanInMSecs;
        }

        private int sendSpanInMSecs = 0;	    //MS（S is 1/1000second）
        private int packageSize = 2048;    //Default 2048 Bytes = 2KB

        /// <summary>
        /// Unit: MS
        /// </summary>
        public int SendSpanInMSecs
        {
            get { return sendSpanInMSecs; }
            set { this.sendSpanInMSecs = value; }
        }

        /// <summary>
        /// Unit: Bytes
        /// </summary>
        public int PackageSize
        {
            get { return packageSize; }
            set { this.packageSize = value; }
        }    
    }
}
