namespace Formatting
{
    /// <summary>
    /// The base of IntegerFormatter; IntegerFormatter uses none of its members.
    /// </summary>
    internal abstract class FormatterBase
    {
    }
}
