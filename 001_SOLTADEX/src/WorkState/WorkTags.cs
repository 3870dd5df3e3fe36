/*
 * Tracks which members have loaded a board's current courseware file. The set of member tags
 * belongs to the current name and is replaced with an empty set whenever a different name is set.
 */
using ESBasic.Collections;
using System.Runtime.CompilerServices;

namespace WorkState
{
    internal class WorkTags
    {
        /// <summary>
        /// Null until SetWorkName is first called with a name other than the current one, so AddTag
        /// and RemoveTag depend on that call.
        /// </summary>
        private SortedArray<string> tags;
        private string workName;
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetWorkName(string name)
        {
            // Setting the same name again keeps the existing tags.
            if (name != this.GetWorkName())
            {
                this.workName = name;
                this.tags = new SortedArray<string>();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddTag(string tag)
        {
            this.tags.Add(tag);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void RemoveTag(string tag)
        {
            this.tags.Remove(tag);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [SpecialName]
        public string GetWorkName()
        {
            return this.workName;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [SpecialName]
        public SortedArray<string> GetTags()
        {
            return this.tags;
        }
    }
}
