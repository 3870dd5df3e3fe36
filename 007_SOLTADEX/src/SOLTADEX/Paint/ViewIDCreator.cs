/*
 * Supplies view IDs as strings by converting each value from this instance's own ESBasic
 * DefaultCreator to text.
 */
using System.Runtime.CompilerServices;

namespace SOLTADEX.Paint
{
    /// <summary>
    /// 视图ID创建器.
    /// </summary>
    public class ViewIDCreator : ESBasic.ObjectManagement.ICreator<string>
    {
        private ESBasic.ObjectManagement.DefaultCreator creator = new ESBasic.ObjectManagement.DefaultCreator();

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string Create()
        {
            // The ID's format and uniqueness come entirely from DefaultCreator; this method only
            // adds ToString.
            return this.creator.Create().ToString();
        }
    }
}
