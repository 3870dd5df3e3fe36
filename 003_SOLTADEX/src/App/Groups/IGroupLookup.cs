/*
 * Contract that maps a group ID to member IDs, and a user ID to group IDs.
 */
using System.Collections.Generic;

namespace App.Groups
{
	internal interface IGroupLookup
	{
		List<string> FindMembers(string groupId);
		List<string> FindGroups(string userId);
	}
}
