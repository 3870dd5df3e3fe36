/*
 * Produces string view IDs by asking one DefaultCreator field for a value and converting it with
 * ToString.
 */
using ESBasic;
using ESBasic.ObjectManagement;


namespace SOLTADEX.Engine.Paint.Views
{
    public class ViewIDCreator : ICreator<string>
    {
        private ESBasic.ObjectManagement.DefaultCreator idCreator = new DefaultCreator(true);
        #region ICreator 成员

        public string Create()
        {
            return this.idCreator.Create().ToString();
        }

        #endregion
    }
}
