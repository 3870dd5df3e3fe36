namespace App.Naming
{
    /// <summary>
    /// ItemText-- GroupName index is 0, GroupContent index is 1.
    /// </summary>
    internal interface INameResolver
    {
        /// <summary>
        /// ItemText-- GroupName index is 0, GroupContent index is 1.
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        string GetNameById(int index);
    }
}
