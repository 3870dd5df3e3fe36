/*
 * Writes security log entries when a user disconnects or is removed, each with the user ID,
 * address and a localized message; the disconnect entry also records the reason and the logon
 * time.
 */
using SOLTADEX.Communication.Basic.Server.UserManagement;
using ESBasic.Loggers;
using Sessions3;
using App.Localization;
using Users;

namespace UserLogging
{
    internal class UserLogonLogger
    {
        private UserManager userManager;
        private ISecurityLogger securityLogger;//当用户登录或退出的时候记录安全日志


        private void LogUserDisconnected(UserData user, DisconnectReason stateType)
        {
            securityLogger.Log(user.UserID, user.Address.ToString(), string.Format(ResourceStringLoader.LoadResourceString(33316), stateType), string.Format(ResourceStringLoader.LoadResourceString(33352), user.TimeLogon));
        }

        private void LogUserRemoved(UserData user)
        {
            // The removal entry has no extra details, so an empty string fills the last field.
            securityLogger.Log(user.UserID, user.Address.ToString(), ResourceStringLoader.LoadResourceString(33382), "");
        }
    }
}
