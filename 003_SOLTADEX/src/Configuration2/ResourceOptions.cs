namespace Configuration2
{
    /// <summary>
    /// The options a ResourceHandle is made with; ResourceHandle reads none of them.
    /// </summary>
    internal class ResourceOptions
    {
    }
}
