/*
 * Keeps per-session values behind read-only getters, plus a retry counter.
 */
using System;

namespace SessionTelemetry
{
    internal class SessionStats
    {
        private DateTime resendTime;

        public ulong SessionId()
        {
            return this.sessionId;
        }

        private ulong sessionId;

        public byte[] Payload()
        {
            return this.payload;
        }

        private byte[] payload;

        public DateTime LastSeen()
        {
            return this.lastSeen;
        }

        private DateTime lastSeen;

        public int RetryCount()
        {
            return this.retryCount;
        }

        private int retryCount;

        /// <summary>
        /// 记录被发送的次数。
        /// </summary>
        public void IncrementRetries()
        {
            // The count starts at zero and only this method changes it; the other fields have no
            // setter here, so they keep their defaults.
            this.retryCount++;
        }
    }
}
