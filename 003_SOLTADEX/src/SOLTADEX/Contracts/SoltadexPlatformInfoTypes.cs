/*
 * Holds integer codes for platform info messages; SessionBuilt, code 0, marks an established
 * session.
 */
namespace SOLTADEX.Contracts
{
    public class SoltadexPlatformInfoTypes
    {
        /// <summary>
        /// 会话已经建立
        /// </summary>
        public const int SessionBuilt = 0;
    }
}
