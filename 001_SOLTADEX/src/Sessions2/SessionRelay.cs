/*
 * Handles session notices. For information type 0 it records the session's owner and guest as a
 * pair in the contact index. Dispatch does nothing, and CreateResponse always returns null.
 */
using System.Runtime.CompilerServices;
using SOLTADEX.Communication.Basic;
using SOLTADEX.Contracts;

namespace Sessions2
{
	internal class SessionRelay
	{
        private ChatService.Storage.ContactIndex contactIndex;
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Dispatch(string sourceUserID, int informationType, byte[] info)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ProcessSessionBuilt(string sourceUserID, int informationType, byte[] info)
        {
            // All other information types are ignored.
            if (informationType == 0)
            {
                // The contract is read starting at offset 0 of info.
                SessionBuiltContract2 sessionBuiltContract = Infrastructure.ObjectSerializer.DefaultSerializer().Deserialize<SessionBuiltContract2>(info, 0);
                this.contactIndex.AddContact(sessionBuiltContract.OwnerUserID, sessionBuiltContract.GuestUserID);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public byte[] CreateResponse(string sourceUserID, int informationType, byte[] info)
        {
            return null;
        }
    }
}
