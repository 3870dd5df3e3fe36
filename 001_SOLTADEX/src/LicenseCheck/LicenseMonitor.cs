/*
 * Runs a background thread that periodically asks a remote service, first at the primary address
 * and then at the backup, whether this instance is authorized, and, depending on the license kind,
 * also checks the local device. Each cycle merges both answers through SetState, which raises
 * StateChanged only when either value changes, and IsValid reads the same two flags. Start must
 * run before any checks happen, and Stop ends the loop and unregisters the instance. The other
 * methods make one-off calls to the service with the same primary-then-backup fallback.
 */
using RemoteQueries;
using RuntimeConfiguration;
using System;
using ESBasic;
using System.Threading;
using Resources;
using ESBasic.Loggers;
using RuntimeSettings;
using Licensing.Core;
using DeviceAuth;

namespace LicenseCheck
{
    internal class LicenseMonitor
    {
        protected string PrimaryAddress;
        protected string BackupAddress;
        /// <summary>
        /// Written by the monitor thread through SetState and read by IsValid and the Online branch
        /// of MonitorLoop.
        /// </summary>
        private bool authorized; //whether has the authorized user. true:authorized.
        private bool deviceVerified; //whether the device check passed.
        private LicenseKind licenseKind;

        //to record any change of the state of user in WS
        internal event CbGeneric<bool, bool> StateChanged;

        protected string ProductId;
        /// <summary>
        /// Passed to Thread.Sleep, so it is in milliseconds.
        /// </summary>
        private int checkInterval; //the interval of deteting the user.
        private Thread monitorThread; //the thread to detect the user.
        internal static event CbGeneric<int> Progress;

        private IAgileLogger logger;

        //close this module
        private volatile bool stopped;

        int randomDelay;
        int cycleCount;
        bool? lastResult;
        DateTime lastServerContact;
        int reportedDays;
        /// <summary>
        /// Start point for the 24-hour grace period of DeferredHardware licenses.
        /// </summary>
        DateTime monitorStart;
        /// <summary>
        /// Whole seconds the thread waits before its first check.
        /// </summary>
        int startupDelaySeconds;
        /// <summary>
        /// Consecutive device failures since the last success, counted only after a device has
        /// passed once.
        /// </summary>
        int failureCount;
        bool firstCheckDone;
        bool everAuthenticated;

        public bool IsValid()
        {
            return this.authorized && this.deviceVerified;
        }

        /// <summary>
        /// Assigns both flags and raises StateChanged only if at least one differs. For example,
        /// (true,true) followed by (true,true) raises nothing, while (true,false) raises once.
        /// </summary>
        private void SetState(bool a, bool b)
        {
            if (this.authorized == a && this.deviceVerified == b)
            {
                return;
            }
            this.authorized = a;
            this.deviceVerified = b;
            if (this.StateChanged != null)
            {
                this.StateChanged(this.authorized, this.deviceVerified);
            }
        }

        internal void Start()
        {
            this.stopped = false;
            this.monitorThread = new Thread(new ParameterizedThreadStart(MonitorLoop));
            this.monitorThread.Start();
        }

        internal void Stop()
        {
            // Runs at most once. The flag is set before unregistering so MonitorLoop exits at its
            // next check, and a second Stop call does nothing.
            while (!this.stopped)
            {
                this.stopped = true;
                try
                {
                    this.UnregisterInstance(this.PrimaryAddress);
                }
                catch(Exception)
                {
                    try
                    {
                        this.UnregisterInstance(this.BackupAddress);
                    }
                    catch (Exception) { }
                }
            }
        }

        private void UnregisterInstance(string wsAddr)
        {
            ServerQueryClient.QueryServer(wsAddr, ResourceDecoder.ReadEmbeddedString(21244), new object[] { RuntimeState.CurrentTag, this.ProductId, RuntimeConfig.InstanceId });
        }

        private void MonitorLoop(object state)
        {
            Random random = new Random();
            this.randomDelay = random.Next(3, 20);
            // Sleeps in one-second steps so that a Stop during the startup delay takes effect
            // within about a second.
            for (int i = 0; i < this.startupDelaySeconds; i++)
            {
                Thread.Sleep(1000);
                if (this.stopped)
                {
                    return;
                }
            }

            while (!this.stopped)
            {
                bool flag = true;
                try
                {
                    flag = this.CheckAuthorizedUser(this.PrimaryAddress);
                    this.lastServerContact = DateTime.Now;
                }
                catch (Exception)
                {
                    try
                    {
                        flag = this.CheckAuthorizedUser(this.BackupAddress);
                        this.lastServerContact = DateTime.Now;
                    }
                    catch (Exception)
                    {
                        // If both addresses fail, the user is treated as authorized for this
                        // cycle.
                        flag = true;
                    }
                }

                bool flag2 = true;
                if (this.licenseKind == LicenseKind.Hardware)
                {
                    flag2 = this.CheckDevice();
                }
                // The device is not checked until 24 hours after monitorStart, and until then it
                // counts as verified.
                if (this.licenseKind == LicenseKind.DeferredHardware)
                {
                    TimeSpan timeSpan = DateTime.Now - this.monitorStart;
                    if (timeSpan.TotalHours >= 24.0)
                    {
                        flag2 = this.CheckDevice();
                    }
                }
                if (this.licenseKind == LicenseKind.Online)
                {
                    TimeSpan timeSpan2 = DateTime.Now - this.lastServerContact;
                    // Two days without any successful server contact revokes authorization. The
                    // log line is written only while still authorized, so it appears once per
                    // drop.
                    if (timeSpan2.TotalDays >= 2.0)
                    {
                        flag = false;
                        if (this.authorized)
                        {
                            this.logger.LogWithTime(ResourceDecoder.ReadEmbeddedString(21284));
                        }
                    }
                }
                if (this.licenseKind == LicenseKind.Trial || this.licenseKind == LicenseKind.Hardware)
                {
                    if (RuntimeState.CurrentTag == ResourceDecoder.ReadEmbeddedString(21386))
                    {
                        TimeSpan timeSpan3 = DateTime.Now - this.lastServerContact;
                        // Whole days since the last contact. For example, 3.5 days gives 3, and
                        // with reportedDays at 2 Progress fires once and reportedDays becomes 3.
                        int days = (int)timeSpan3.TotalDays;
                        if (days > this.reportedDays)
                        {
                            this.reportedDays = days;
                            if (LicenseMonitor.Progress != null)
                            {
                                try
                                {
                                    // Exceptions from Progress handlers are swallowed so the loop
                                    // keeps running.
                                    LicenseMonitor.Progress(RuntimeConfig.InstanceId);
                                }
                                catch
                                {
                                }
                            }
                        }
                    }
                }
                this.SetState(flag, flag2);
                Thread.Sleep(this.checkInterval);
                this.cycleCount++;
            }
        }

        private bool CheckDevice()
        {
            String text;
            // The first call returns the raw result with no failure tolerance.
            if (!this.firstCheckDone)
            {
                this.firstCheckDone = true;
                bool result = DeviceAuthenticator.TryAuthenticate(this.ProductId, out text);
                if (result)
                {
                    this.everAuthenticated = true;
                }
                return result;
            }
            bool flag = DeviceAuthenticator.TryAuthenticate(this.ProductId, out text);
            if (flag)
            {
                this.everAuthenticated = true;
                this.failureCount = 0;
                return true;
            }
            // If no device check has ever passed, any failure is final at once.
            if (!this.everAuthenticated)
            {
                return false;
            }
            this.failureCount++;
            // Once a device has passed, up to 14 consecutive failures still return true. The 15th
            // and later ones return false until a success resets the count.
            if (this.failureCount >= 15)
            {
                return false;
            }
            return true;
        }

        internal bool TestServiceAvailable()
        {
            DateTime dateTime = DateTime.Now;
            try
            {
                // The returned time is discarded. Only whether one of the addresses answers with a
                // value castable to DateTime decides the result, and a failed cast counts as a
                // failure.
                dateTime = (DateTime)ServerQueryClient.QueryServer(this.PrimaryAddress, ResourceDecoder.ReadEmbeddedString(20974), null);
            }
            catch
            {
                try
                {
                    dateTime = (DateTime)ServerQueryClient.QueryServer(this.BackupAddress, ResourceDecoder.ReadEmbeddedString(20974), null);
                }
                catch (Exception)
                {
                    return false;
                }
                return true;
            }
            return true;
        }

        internal void ReportError(int product, string strContent, int expireDays)
        {
            // Adds ClientConnection.ClientInfo to the message before sending. Failures on both
            // addresses are silently ignored.
            strContent = string.Format(ResourceDecoder.ReadEmbeddedString(21438), strContent, ClientConnection.ClientInfo);
            try
            {
                ServerQueryClient.QueryServer(this.PrimaryAddress, ResourceDecoder.ReadEmbeddedString(21456), new object[] { RuntimeState.CurrentTag, LicenseValidator.GetInstance().LicenseCode, product, strContent, expireDays });
            }
            catch
            {
                try
                {
                    ServerQueryClient.QueryServer(this.BackupAddress, ResourceDecoder.ReadEmbeddedString(21456), new object[] { RuntimeState.CurrentTag, LicenseValidator.GetInstance().LicenseCode, product, strContent, expireDays });
                }
                catch
                {

                }
            }
        }

        private bool CheckAuthorizedUser(string wsAddr)
        {
            // Exceptions propagate so that MonitorLoop can retry at the backup address. The reply
            // must unbox to bool.
            return (bool)ServerQueryClient.QueryServer(wsAddr, ResourceDecoder.ReadEmbeddedString(21488), new object[] { RuntimeConfig.InstanceId, RuntimeState.CurrentTag, RuntimeConfig.ApplicationPath, this.ProductId, "", RuntimeConfig.LocalIpAddress, RuntimeConfig.MachineCode });
        }
    }
}
