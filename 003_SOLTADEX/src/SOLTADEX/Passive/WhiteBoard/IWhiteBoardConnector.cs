namespace SOLTADEX.Passive.WhiteBoard
{
    /// <summary>
    /// A whiteboard connector control; its DynamicWhiteBoardConnector reaches it as an IWhiteBoardPanel.
    /// </summary>
    public interface IWhiteBoardConnector
    {
    }
}
