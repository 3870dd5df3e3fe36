/// <summary>
/// Information handler that does nothing: it ignores each information message and answers every
/// query with null.
/// </summary>
internal class NullRequestHandler : InformationHandling.IInformationHandler
{
    public void HandleInformation(string userID, int informationTypeInt, byte[] contract)
    {
    }

    public byte[] HandleQuery(string userID, int informationTypeInt, byte[] contract)
    {
        return null;
    }
}
