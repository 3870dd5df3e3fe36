/*
 * Adds an enabled switch and file operations to a file transferer that also raises file events.
 * Files can be sent from a stream or from a third string, renamed or copied.
 */
using System.IO;
using System.Runtime.CompilerServices;
using Transferers;
using FileTransfer.Services;

namespace ClientChannel
{
	internal interface IFileSender : IFileTransferer, IFileEventSource
	{
		[SpecialName]
		bool IsEnabled();

		[SpecialName]
		void SetEnabled(bool p0);

		void SendFile(string p0, string p1, Stream p2);

		void SendFile(string p0, string p1, string p2);

		void RenameFile(string p0, string p1);

		void CopyFile(string p0, string p1);
	}
}
