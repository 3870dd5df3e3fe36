/*
 * Forwards file chunks to a remote user. ReceiveFilePackage has the contract dispatcher wrap each
 * package in a message stamped with senderID and informationType, then passes it to the message
 * channel for destUserID. GetPendingCount returns 0 in every case.
 */
using System.Runtime.CompilerServices;
using Files.ChunkSink;
using MessageSending;
using SOLTADEX.Communication.Plus.FileTransceiver;
using ResponseModels;
using Transport5;

namespace FileSendHandlers
{
	internal class FileSendHandler : IFileChunkSink
	{
		private string senderID;

		private MessageChannel messageChannel;

		private ContractDispatcher contractDispatcher;

		private int informationType;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ReceiveFilePackage(string destUserID, FilePackage package)
		{
			Message message = contractDispatcher.CreateMessage<FilePackage>(senderID, informationType, package, destUserID);
			messageChannel.SendMessage(false, message, destUserID, SOLTADEX.Communication.Basic.ActionTypeOnChannelIsBusy.Continue);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public int GetPendingCount()
		{
			return 0;
		}
	}
}
