/*
 * Pairs an integer tag type with a tag string in one object.
 */
namespace SOLTADEX.Paint
{
    public class TagChangedContract
    {
        /// <summary>
        /// Leaves TagType at 0 and Tag null.
        /// </summary>
        public TagChangedContract()
        {
        }

        public TagChangedContract(int type, string _tag)
        {
            this.TagType = type;
            this.Tag = _tag;
        }

        public int TagType { get; set; }

        public string Tag { get; set; }
    }
}
