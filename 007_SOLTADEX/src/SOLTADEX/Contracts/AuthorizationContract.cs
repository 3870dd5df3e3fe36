/*
 * Holds one settable Authorization value as this contract's only content.
 */
using SOLTADEX.Passive;

namespace SOLTADEX.Contracts
{
    public class AuthorizationContract
    {
        public Authorization Authorization { get; set; }
    }
}
