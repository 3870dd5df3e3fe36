/*
 * Enumerates the four version tiers: Free, Professional, Extended and Enterprise.
 */
using ESBasic;

namespace  SOLTADEX.Communication.Basic
{
    public enum VersionType
    {
        Free,
        Professional,
        Extended,
        Enterprise
    }
}
