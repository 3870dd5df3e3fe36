/*
 * Formats an int with its default, culture-sensitive ToString conversion.
 */
namespace Formatting
{
    internal class IntegerFormatter : FormatterBase
    {
        public string FormatInt(int i) { return i.ToString(); }
    }


}
