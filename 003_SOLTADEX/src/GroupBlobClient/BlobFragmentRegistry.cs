/*
 * Keeps bookkeeping values as plain fields: a sequence number, a label, a destination ID and a
 * retry count. Each is read and written through its own method pair, or through a property for the
 * destination. No method touches another's state, so callers may set them in any order.
 */
using ESBasic.ObjectManagement.Managers;
using SOLTADEX.Communication.Plus.Raid.DynamicGroup;

namespace GroupBlobClient
{
    internal class BlobFragmentRegistry
    {
        /// <summary>
        /// ESBasic dictionary keyed by an int, holding BlobFragmentContract values.
        /// </summary>
        SafeDictionary<int, BlobFragmentContract> BlobFragmentCaching =  new SafeDictionary<int, BlobFragmentContract>();

        #region BlobFragmentRegistry

        /// <summary>
        /// The constructor stores none of its arguments, so sequence and retryCount start at 0 and
        /// label, destID and information start null.
        /// </summary>
        public BlobFragmentRegistry(int _index, string _localPath, string _desBlobID, int _length)
        { 

        }

		#endregion

        #region Sequence

        int sequence;
        public int ReadSequence()
        {
            return sequence;
        }

        public void WriteSequence(int value)
        {
            sequence = value;
        }

        #endregion

        #region Label

        string label;
        public string ReadLabel()
        {
            return label;
        }

        public void WriteLabel(string value)
        {
            label = value;
        }

        #endregion

        #region DestID

        string destID;
        public string DestID
        {
            get { return destID; }
            set { destID = value; }
        }

        #endregion

        #region RetryCount

        int retryCount;
        public int ReadRetryCount()
        {
            return retryCount;
        }

        public void WriteRetryCount(int value)
        {
            retryCount = value;
        }

        #endregion

        #region Information

        Information information = null;
        /// <summary>
        /// Both branches return the information field, so the result is null until that field holds
        /// a value.
        /// </summary>
        public Information LookupFragmentInfo(BlobFragmentContract _contract)
        {
            if (null != information)
            {
                return information;
            }

            return information;
       }

        Information OperateInformation()
        {
            return null;
        }
  

		#endregion

    }
}
