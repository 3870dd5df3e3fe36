namespace Indexing
{
    using System.Collections.Generic;

    /// <summary>
    /// The members of the server's groups (the groups frames and courseware notices are broadcast
    /// to).
    /// </summary>
    internal interface CoursewareIndex
    {
        /// <summary>
        /// An unknown group has no members: an empty list.
        /// </summary>
        List<string> GetMembersInChatGroup(string groupID);
    }
}
