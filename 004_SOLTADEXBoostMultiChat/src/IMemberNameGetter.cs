/*
 * Contract for turning a member ID into the name to show for that member.
 */
namespace SOLTADEX.Boost.MultiChat
{
    public interface IMemberNameGetter
    {
        string GetMemberName(string memberID);
    }
}
