namespace Counting
{
    internal interface ICounter
    {
        /// <summary>
        /// Returns the current count as an int on each call.
        /// </summary>
        int GetCount();
    }
}
