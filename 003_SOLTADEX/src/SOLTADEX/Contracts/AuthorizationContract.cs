/*
 * Holds one Authorization value behind a read-write property, set either by the constructor
 * argument or after parameterless construction.
 */
namespace SOLTADEX.Contracts
{
    public class AuthorizationContract
    {
        Authorization authorization;
        public AuthorizationContract() { }
        public AuthorizationContract(Authorization _authorization) { this.authorization = _authorization; }
        public Authorization Authorization { get { return this.authorization; } set { this.authorization = value; } }
    }
}
