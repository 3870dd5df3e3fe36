/*
 * Produces view identifiers by turning each value from a DefaultCreator into a string.
 */
using ESBasic.ObjectManagement;

namespace SOLTADEX.Paint
{
    /// <summary>
    /// 视图ID创建器
    /// </summary>
    public class ViewIDCreator : ICreator<string>
    {
        private DefaultCreator relationshipCreator = new DefaultCreator();

        public string Create()
        {
            return relationshipCreator.Create().ToString();
        }
    }
}
