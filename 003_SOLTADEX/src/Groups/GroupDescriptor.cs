/*
 * Holds a group's context, tag, sorted member names and active flag in public fields that callers
 * set directly.
 */
namespace Groups {
	internal class GroupDescriptor {

		public object Context;
		public object Tag;
		public ESBasic.Collections.SortedArray<string> MemberNames;
		public bool IsActive;

		/// <summary>
		/// Neither constructor stores its arguments, so every field starts at its default:
		/// MemberNames null, IsActive false.
		/// </summary>
		public GroupDescriptor (string groupId) { }
		public GroupDescriptor (string groupId, System.Collections.Generic.List<string> members) { }
		/// <summary>
		/// Always returns null, whatever the fields hold.
		/// </summary>
		public SOLTADEX.Communication.Plus.Application.DynamicGroup.GroupInformation GetGroupInformation() { return null; }
	}
}
