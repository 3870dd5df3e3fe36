/*
 * Holds a list of file paths together with a total size, filled either through the two-argument
 * constructor or property by property.
 */
using System;
using System.Collections.Generic;

namespace SOLTADEX.CoursewareTransfer
{
    public class ResDirectoryContract
    {
        private List<String> files;

        /// <summary>
        /// The constructor stores it with no check against the files.
        /// </summary>
        private ulong totalSize;

        public ResDirectoryContract()
        {
        }

        /// <summary>
        /// Keeps the caller's list reference, so later changes to that list show through Files.
        /// </summary>
        public ResDirectoryContract(List<String> _files, ulong size)
        {
            this.files = _files;
            this.totalSize = size;
        }

        public System.Collections.Generic.List<string> Files
        {
            get { return files; }
            set { files = value; }
        }

        public ulong TotalSize
        {
            get { return totalSize; }
            set { totalSize = value; }
        }
    }
}
