/*
 * Forwards information, query, user-verification and file-listing calls to the handler, verifier
 * and catalog set by Configure, and times and counts each call through a CallTracker. Every method
 * follows one pattern: BeginCall with a code and kind, then the inner call, then EndCall in
 * finally with a flag that is true only if the inner call threw. The exception is rethrown
 * unchanged, so callers see the same error while the tracker records a failure. Configure must run
 * first, because the handler and verifier are used without a null check.
 */
using System.Collections.Generic;
using Tracking;

namespace Gateway
{
    internal class RequestProxy : IInformationHandler, IUserVerifier, IFileCatalog
    {
        /// <summary>
        /// Shared by every method. Statistics are keyed by code alone, so an information call and a
        /// query with the same informationType add to one entry, and that entry's kind comes from
        /// whichever of them ended first.
        /// </summary>
        private CallTracker tracker;
        private IInformationHandler informationHandler;
        private IUserVerifier userVerifier;
        private IFileCatalog fileCatalog;
        internal CallTracker GetTracker() => tracker;

        /// <summary>
        /// Replaces all three targets at once. A null catalog is allowed and makes ListFiles and
        /// ListFolders return empty lists.
        /// </summary>
        public void Configure(IInformationHandler handler, IUserVerifier verifier, IFileCatalog catalog)
        {
            informationHandler = handler;
            userVerifier = verifier;
            fileCatalog = catalog;
        }

        public void HandleInformation(string sourceUserId, int informationType, byte[] info)
        {
            // The information type serves as the statistics code, so calls are grouped per type.
            // The returned number must reach EndCall so that the in-progress record is removed.
            int callId = tracker.BeginCall(informationType, OperationKind.Information);
            bool failed = false;
            try
            {
                informationHandler.HandleInformation(sourceUserId, informationType, info);
            }
            catch
            {
                failed = true;
                // A bare throw keeps the original stack trace, and the flag set above marks the
                // call as failed in the statistics.
                throw;
            }
            finally
            {
                // Runs on both paths, so every call begun here is stopped and counted whether it
                // returns or throws.
                tracker.EndCall(callId, failed);
            }
        }

        public byte[] HandleQuery(string sourceUserId, int informationType, byte[] info)
        {
            int callId = tracker.BeginCall(informationType, OperationKind.Query);
            bool failed = false;
            try
            {
                return informationHandler.HandleQuery(sourceUserId, informationType, info);
            }
            catch
            {
                failed = true;
                throw;
            }
            finally
            {
                tracker.EndCall(callId, failed);
            }
        }

        public bool VerifyUser(string userId, string password, string extra, out string failureCause)
        {
            // Verification and listing calls use fixed negative codes, each different, so each
            // operation gets its own statistics entry.
            int callId = tracker.BeginCall(-10000, OperationKind.Verification);
            bool failed = false;
            try
            {
                return userVerifier.VerifyUser(userId, password, extra, out failureCause);
            }
            catch
            {
                failed = true;
                throw;
            }
            finally
            {
                tracker.EndCall(callId, failed);
            }
        }

        public string ResolveUserName(SOLTADEX.Communication.Basic.AgileIPE endPoint, int code, string token)
        {
            int callId = tracker.BeginCall(-10006, OperationKind.Verification);
            bool failed = false;
            try
            {
                return userVerifier.ResolveUserName(endPoint, code, token);
            }
            catch
            {
                failed = true;
                throw;
            }
            finally
            {
                tracker.EndCall(callId, failed);
            }
        }

        public List<string> ListFiles(string path)
        {
            int callId = tracker.BeginCall(-10004, OperationKind.FileList);
            bool failed = false;
            try
            {
                // With no catalog the call still counts as a successful call under its code and
                // yields a new empty list.
                if(fileCatalog == null)
                    return new List<string>();
                return fileCatalog.ListFiles(path);
            }
            catch
            {
                failed = true;
                throw;
            }
            finally
            {
                tracker.EndCall(callId, failed);
            }
        }

        public List<string> ListFolders(string path)
        {
            int callId = tracker.BeginCall(-10005, OperationKind.FolderList);
            bool failed = false;
            try
            {
                if(fileCatalog == null)
                    return new List<string>();
                return fileCatalog.ListFolders(path);
            }
            catch
            {
                failed = true;
                throw;
            }
            finally
            {
                tracker.EndCall(callId, failed);
            }
        }

        public void Reset(string path)
        {

        }
    }
}
