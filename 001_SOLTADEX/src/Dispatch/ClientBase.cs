namespace Dispatch
{
    internal interface ClientBase : vA8D8Pf3qp91pvUuhoh.IInformationHandler
    {
        /// <summary>
        /// Reports whether this handler accepts the given integer information type.
        /// </summary>
        bool CanHandle(int informationType);
    }
}
