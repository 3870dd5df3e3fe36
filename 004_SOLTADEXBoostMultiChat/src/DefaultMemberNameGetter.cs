/*
 * Default name lookup that hands back each member ID unchanged as its name, null included.
 */
namespace SOLTADEX.Boost.MultiChat
{
    public class DefaultMemberNameGetter: IMemberNameGetter
    {
        #region IMemberNameGetter 成员

        public string GetMemberName(string memberID)
        {
            return memberID;
        }

        #endregion
    }
}
