/// <summary>
/// Formats a message type as its plain decimal number.
/// </summary>
class KeyFormatter : KeyFormatterBase
{
    public string FormatKey(int messageType)
    {
        return messageType.ToString();
    }
}
