/*
 * Declares a file transceiver that sends file packages and can be connected or cancelled. It
 * reports progress, disruption and completion through events, and completion carries a string.
 * Read-only members expose the running state, the storage, save and temporary paths, and a maximum
 * file size and a transferred byte count, both held as ulong.
 */
namespace FileTransfer
{
	internal interface IFileTransceiver
	{
		event SOLTADEX.Communication.Plus.FileTransceiver.CbFileSendedProgress FileTransProgress;

		event SOLTADEX.Communication.Plus.FileTransceiver.CbFileTransDisruptted FileTransDisruptted;

		event ESBasic.CbGeneric<string> FileTransCompleted;

		void SendPackage(SOLTADEX.Communication.Plus.FileTransceiver.FilePackage p0);

		/// <summary>
		/// Cancel takes the disruption type together with a flag and a string.
		/// </summary>
		void Cancel(SOLTADEX.Communication.Plus.FileTransceiver.FileTransDisrupttedType p0, bool p1, string p2);

		TransferTracking.FileTransferProgress GetTransferState();

		void Connect();

		[System.Runtime.CompilerServices.SpecialName]
		bool IsRunning();

		[System.Runtime.CompilerServices.SpecialName]
		string StorageRoot();

		[System.Runtime.CompilerServices.SpecialName]
		ulong MaxFileSize();

		[System.Runtime.CompilerServices.SpecialName]
		string SavePath();

		[System.Runtime.CompilerServices.SpecialName]
		string TempPath();

		[System.Runtime.CompilerServices.SpecialName]
		ulong BytesTransferred();
	}
}
