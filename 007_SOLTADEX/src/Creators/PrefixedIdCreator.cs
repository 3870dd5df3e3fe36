/*
 * Builds string ids by putting a fixed prefix in front of the text form of whatever the inner
 * DefaultCreator produces next.
 */
using ESBasic.ObjectManagement;

namespace Creators
{
    internal class PrefixedIdCreator : ICreator<string>
    {
        private DefaultCreator idCreator;
        private string prefix;

        public string Create()
        {
            return this.prefix + this.idCreator.Create().ToString();
        }
    }
}
