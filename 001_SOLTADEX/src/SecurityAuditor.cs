/*
 * Writes security log entries for a peer through an ISecurityLogger, identifying it by user ID and
 * endpoint text. LogPeer leaves the final field empty, and LogDetail fills that field with the
 * peer's last-seen value formatted after a message-type label.
 */
using MessageRelay;
using PeerModels;

    internal class SecurityAuditor
    {
            private AuditSink auditSink;
            private ESBasic.Loggers.ISecurityLogger securityLogger;

            #region 私有方法

            private void LogDetail(PeerInfo peer, AuditDetail detail)
            {
                    securityLogger.Log(peer.UserID, peer.GetEndPoint().ToString(),
                                            string.Format("Router层非通知消息。", detail), string.Format("消息类型:{0}", peer
                                            .GetLastSeen()));
            }
            #endregion

            private void LogPeer(PeerInfo peer)
            {
                    securityLogger.Log(peer.UserID, peer.GetEndPoint().ToString(),"Router层非通知消息。", "");
            }

    }
