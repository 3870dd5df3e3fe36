/*
 * Receives text one string per call.
 */
namespace TextSinks
{
    internal interface IStringSink
    {
        void Accept(string text);
    }
}
