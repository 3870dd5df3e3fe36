/*
 * Reply to a ReqDirectoryInfo query, holding the list of files found and their total size.
 */
using System;
using System.Collections.Generic;

namespace SOLTADEX.CoursewareTransfer
{
   public class ResDirectoryContract
    {
        public ResDirectoryContract(List<string> _files, ulong size)
        {
            Files = new List<string>();
            TotalSize = 0;
            Files = _files;
            TotalSize = size;
        }
        public List<string> Files { get; set; }
        public UInt64 TotalSize { get; set; }
    }
}
