using System;
using SOLTADEX.Server;
using ESBasic.Loggers;
using SOLTADEX.Platform;
using SOLTADEX.Communication.Basic.Server;

namespace UserVerification
{
    /// <summary>
    /// Verifies users that log on to the server and keeps the platform service informed.
    /// </summary>
    internal class PlatformUserVerifier : global::IUserVerifier
    {
        private SOLTADEX.Server.IUserVerifier userVerifier;
        private IPlatformService platformService;
        private IAgileLogger logger;

        /// <summary>
        /// Initializes a new instance of the <see cref="PlatformUserVerifier"/> class.
        /// </summary>
        public PlatformUserVerifier()
        {
        }
        
        /// <summary>
        /// Initializes the specified user verifier.
        /// </summary>
        /// <param name="userVerifier">The user verifier.</param>
        /// <param name="platformService">The platform service.</param>
        /// <param name="tcpServer">The TCP server.</param>
        /// <param name="logger">The logger.</param>
        public void Bind(SOLTADEX.Server.IUserVerifier userVerifier,IPlatformService platformService, IUserManager tcpServer, IAgileLogger logger)
        {
            this.userVerifier = userVerifier;
            this.platformService = platformService;
            this.logger = logger;

            // Calling Bind more than once adds this handler again.
            tcpServer.SomeOneDisconnected += tcpServer_SomeOneDisconnected;
        }

        void tcpServer_SomeOneDisconnected(UserModel.UserInfo client, DisconnectedType disconnectedType)
        {
            if (this.platformService != null)
            {
                // Clients that were pushed out stay registered with the platform service.
                if (DisconnectedType.BeingPushedOut != disconnectedType)
                {
                    this.platformService.Unregister(client.GetUserID());
                }
            }
        }

        /// <summary>
        /// Verifies the user.
        /// </summary>
        /// <param name="clientID">The client ID.</param>
        /// <param name="userID">The user ID.</param>
        /// <param name="password">The password.</param>
        /// <param name="failureCause">The failure cause.</param>
        /// <returns></returns>
        public bool VerifyUser(string clientID, string userID, string password, out string failureCause)
        {
            try
            {
            failureCause = null;
            // The client ID must start with the decoded prefix. A null client ID throws here and
            // ends up in the catch below as a failed login.
            if (!clientID.StartsWith(TextDecoder.ep("TwBNAEMAUwA=")))
            {
                failureCause = TextDecoder.ep("QwBsAGkAZQBuAHQAIABpAHMAbgAnAHQAIABPAE0AQwBTAC4A"); ;
                return false;
            }

            // Credentials are checked before the client ID is split, so a malformed ID is rejected
            // only after a password check.
            if (!this.userVerifier.VerifyUser(userID, password))
            {
                failureCause = TextDecoder.ep("VQBzAGUAcgBJAEQAIABvAHIAIABwAGEAcwBzAHcAbwByAGQAIABpAHMAIAB3AHIAbwBuAGcALgA=");
                return false;
            }

            // Only IDs with the longer, hyphenated prefix carry a platform part. IDs with just the
            // short prefix log in without registering.
            if (clientID.StartsWith(TextDecoder.ep("TwBNAEMAUwAtAA==")))
            {
                string[] vals = clientID.Split('-');
                // Exactly one hyphen is allowed: "A-b" gives two parts, while "A-b-c" gives three
                // and is rejected.
                if (vals.Length != 2)
                {
                    failureCause = TextDecoder.ep("QwBsAGkAZQBuAHQAIABpAHMAbgAnAHQAIABPAE0AQwBTAC4A");
                    return false;
                }

                // With no platform service bound, login still succeeds without registering.
                if (this.platformService != null)
                {
                    this.platformService.Register(userID, vals[1]);
                }
            }

            return true;

            }
            catch (Exception ex)
            {
                this.logger.Log(ex, TextDecoder.ep("TwBNAEMAUwAuAFMAZQByAHYAZQByAC4AQgBhAHMAaQBjAEgAYQBuAGQAbABlAHIALgBWAGUAcgBpAGYAeQBVAHMAZQByAA=="), ErrorLevel.Standard);

                failureCause =TextDecoder.ep("RQB4AGMAZQBwAHQAaQBvAG4AIABPAGMAdQByAHIAZQBkACAAZgByAG8AbQAgAHMAZQByAHYAZQByAC4A") ;
                return false;
            }
        }
    }
}
