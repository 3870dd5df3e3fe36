/*
 * Rebuilds one blob from numbered fragments that can arrive in any order, and reports who sent it
 * and where it goes. Each AddFragment call stores its fragment under a lock and then tries to
 * assemble. Assembly succeeds once the fragment marked last has arrived and every index from 0 up
 * to it is present. The result is a new Information carrying the stored source, destination, type
 * and joined bytes. Until then the call returns null.
 */
using System;
using SOLTADEX.Communication.Plus.Application;
using ESBasic.ObjectManagement.Managers;

namespace BlobTransfer
{
    class BlobAssembler
    {
        /// <summary>
        /// Stays -1 until the fragment flagged IsLast arrives, and that blocks assembly.
        /// </summary>
        private int lastFragmentIndex = -1;
        private ObjectManager<int, BlobFragmentContract> fragmentManager = new ObjectManager<int, BlobFragmentContract>();
        /// <summary>
        /// Guards the fragment store and lastFragmentIndex, so concurrent AddFragment calls
        /// assemble one at a time.
        /// </summary>
        object locker = new object();
        private int blobId = 0;
        private string sourceId = "";
        private string destinationId = "";
        private int informationType = 0;

        public BlobAssembler(int _blobID, string _sourceID, string _destID, int _informationType)
        {
            this.blobId = _blobID;
            this.sourceId = _sourceID;
            this.destinationId = _destID;
            this.informationType = _informationType;
        }

        //若干个关键属性的读写方法
        public int BlobId
        {
            get { return this.blobId; }
            set { this.blobId = value; }
        }

        public string SourceId
        {
            get { return this.sourceId; }
            set { this.sourceId = value; }
        }

        public string DestinationId
        {
            get { return this.destinationId; }
            set { this.destinationId = value; }
        }

        public int InformationType
        {
            get { return this.informationType; }
            set { this.informationType = value; }
        }

        /// <summary>
        /// Returns null while any fragment is still missing. Nothing in the shown code clears the
        /// store after a successful assembly.
        /// </summary>
        public Information AddFragment(BlobFragmentContract fragment)
        {
            lock (this.locker)
            {
                if (fragment.IsLast)
                {
                    this.lastFragmentIndex = fragment.FragmentIndex;
                }
                this.fragmentManager.Add(fragment.FragmentIndex, fragment);
                return this.TryAssemble();          //每次检测fragment是否完成
            }
        }

        //看接收到的fragment是否完成，若是的话，返回新的Information类对象
        private Information TryAssemble()
        {
            if (this.lastFragmentIndex < 0)
            {
                return null;
            }
            // The first pass only sums lengths and stops at the first gap in the indices, so no
            // buffer is allocated for an incomplete blob.
            int num = 0;
            for (int i = 0; i <= this.lastFragmentIndex; i++)
            {
                BlobFragmentContract blobFragmentContract = this.fragmentManager.Get(i);
                if (blobFragmentContract == null)
                {
                    return null;
                }
                num += blobFragmentContract.Fragment.Length;
            }
            byte[] array = new byte[num];
            int num2 = 0;
            // Copies in index order. For example, fragments 0, 1 and 2 with lengths 4, 4 and 2
            // land at offsets 0, 4 and 8 of a 10-byte array.
            for (int i = 0; i <= this.lastFragmentIndex; i++)
            {
                BlobFragmentContract blobFragmentContract = this.fragmentManager.Get(i);
                Buffer.BlockCopy(blobFragmentContract.Fragment, 0, array, num2, blobFragmentContract.Fragment.Length);
                num2 += blobFragmentContract.Fragment.Length;
            }
            return new Information(this.sourceId, this.destinationId, this.informationType, array);
        }
    }
}
