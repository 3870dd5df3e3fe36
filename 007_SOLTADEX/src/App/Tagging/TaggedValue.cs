namespace App.Tagging
{
    /// <summary>
    /// Holds a value together with an arbitrary tag object.
    /// </summary>
    internal class TaggedValue<T>
    {
        private T value;
        private object tag;

        /// <summary>
        /// Value and tag are stored as given, null included, and cannot be replaced after
        /// construction.
        /// </summary>
        public TaggedValue(T value, object tag)
        {
            this.value = value;
            this.tag = tag;
        }

        public T Value
        {
            get { return value; }
        }

        public object Tag
        {
            get { return tag; }
        }
    }
}
