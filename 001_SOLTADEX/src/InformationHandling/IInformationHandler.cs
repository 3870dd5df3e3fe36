namespace InformationHandling
{
    internal interface IInformationHandler
    {
        void HandleInformation(string p0, int p1, byte[] p2);

        /// <summary>
        /// Returns bytes as a reply, while HandleInformation is one-way.
        /// </summary>
        byte[] HandleQuery(string p0, int p1, byte[] p2);
    }
}
