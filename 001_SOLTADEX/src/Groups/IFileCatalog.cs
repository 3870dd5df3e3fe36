namespace Groups
{
    using System.Collections.Generic;

    internal interface IFileCatalog
    {
        void CreateGroup(string groupId);

        /// <summary>
        /// Membership can be queried both ways: a group's members, or a user's groups.
        /// </summary>
        List<string> GetGroupMembers(string groupId);

        List<string> GetUserGroups(string userId);
    }
}
