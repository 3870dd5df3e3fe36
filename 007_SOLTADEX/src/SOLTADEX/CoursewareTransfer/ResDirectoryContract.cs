using System;
using System.Collections.Generic;

namespace SOLTADEX.CoursewareTransfer
{
   /// <summary>
   /// Reply to a directory query: the files under the directory and their total size in bytes.
   /// </summary>
   public class ResDirectoryContract
    {
        public ResDirectoryContract(List<string> _files, int size)
        {
            // These defaults are overwritten right below, so Files is whatever list the caller
            // passed, null included.
            Files = new List<string>();
            TotalSize = 0;
            Files = _files;
            TotalSize = size;
        }
        public List<string> Files { get; set; }
        /// <summary>
        /// Int32 size; the caller narrows a UInt64 total, so directories over about 2 GB do not
        /// fit.
        /// </summary>
        public Int32 TotalSize { get; set; }
    }
}
