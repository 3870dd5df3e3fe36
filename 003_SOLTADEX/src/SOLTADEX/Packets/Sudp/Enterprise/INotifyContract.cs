namespace SOLTADEX.Packets.Sudp.Enterprise
{
    /// <summary>
    /// The contract of a notification that carries nothing but its type.
    /// </summary>
    public interface INotifyContract
    {
    }
}
