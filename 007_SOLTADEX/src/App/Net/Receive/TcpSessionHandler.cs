/*
 * Runs a text-mode TCP receiver that splits each connection's stream into messages ending at byte
 * tokens supplied by a contract helper. Initialize refuses to start when authorization fails and
 * the license validator returns a status message. Each accepted connection gets a token reader,
 * and BeginReceive starts a read. Its callback, OnReceiveCompleted, takes out every complete
 * message, closes the connection on end of stream, an oversize message or a full buffer, and
 * otherwise starts the next read.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using ESBasic.Loggers;
using App.Localization;
using App.Net;
using App.Net.Text;
using Licensing.Core;
using SOLTADEX.Communication.Basic.Engine.Tcp.StriveServer;

namespace App.Net.Receive
{
	internal class TcpSessionHandler : TcpConnectionBase
	{
		private ITextContractHelper contractHelper;

		public TcpSessionHandler(int port, ITextContractHelper helper) : base(port)
		{
			this.contractHelper = helper;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public ITextContractHelper GetContractHelper()
		{
			return this.contractHelper;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void SetContractHelper(ITextContractHelper helper)
		{
			// The helper's end tokens are read only when a connection is created, so a new helper
			// applies to later connections only.
			this.contractHelper = helper;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override ChannelHandle GetReadMode()
		{
			return ChannelHandle.Text;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void Initialize()
		{
			bool flag = !this.IsAuthorized();
			bool flag2 = flag;
			if (flag2)
			{
				string text = LicenseValidator.GetInstance().GetStatusMessage();
				bool flag3 = text != null;
				bool flag4 = !flag3;
				// When the status message is null, base initialization goes ahead even though
				// IsAuthorized returned false.
				if (!flag4)
				{
					throw new Exception(string.Format(ResourceStringLoader.LoadResourceString(50828), text));
				}
			}
			base.Initialize();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override ConnectionContext CreateConnection(NetworkStream networkStream, IPEndPoint remoteIPEP)
		{
			TokenStreamReader reader = new TokenStreamReader(networkStream, this.GetMaxMessageSize(), this.contractHelper.EndTokens);
			return new TextConnectionContext(reader, remoteIPEP, this.ReceiveBufferSize, this.GetIdleTimeout());
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override void BeginReceive(ConnectionContext connection)
		{
			try
			{
				TextConnectionContext context = (TextConnectionContext)connection;
				context.GetStream().BeginRead(context.GetBuffer(), context.GetOffset(), context.GetCount(), new AsyncCallback(this.OnReceiveCompleted), context);
			}
			catch (Exception ex)
			{
				// I/O and disposal errors mean the stream is gone, so the connection is closed;
				// other errors are only logged, and no further read is started.
				if (ex is IOException || ex is ObjectDisposedException)
				{
					this.CloseConnection(connection);
				}
				else
				{
					Logger.Log(ex, ResourceStringLoader.LoadResourceString(50970), ErrorLevel.High);
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void OnReceiveCompleted(IAsyncResult asyncResult)
		{
			TextConnectionContext context = (TextConnectionContext)asyncResult.AsyncState;
			if (context.IsClosed())
			{
				return;
			}
			try
			{
				// EndRead returns 0 when the remote side has closed the stream.
				int num = context.GetStream().EndRead(asyncResult);
				if (num <= 0)
				{
					this.CloseConnection(context);
					return;
				}
				context.OnBytesRead(num);
				byte[] message = context.ReadMessage();
				// One read can complete several messages, so ReadMessage is called until it
				// returns null.
				while (message != null)
				{
					this.HandleMessage(context, message);
					message = context.ReadMessage();
				}
				if (context.IsMessageTooLarge())
				{
					this.CloseConnection(context);
					return;
				}
				if (!this.Stopped && !context.IsClosed())
				{
					// If the buffer is still full after every complete message has been taken,
					// there is no room for the next read, so the connection is closed and the
					// remote endpoint is logged.
					if (context.IsBufferFull())
					{
						this.CloseConnection(context);
						Logger.Log(ResourceStringLoader.LoadResourceString(47470), string.Format(ResourceStringLoader.LoadResourceString(51088), context.GetRemoteEndPoint()), ResourceStringLoader.LoadResourceString(51176), ErrorLevel.Standard);
						return;
					}
					context.GetStream().BeginRead(context.GetBuffer(), context.GetOffset(), context.GetCount(), new AsyncCallback(this.OnReceiveCompleted), context);
				}
			}
			catch (Exception ex)
			{
				if (ex is IOException || ex is ObjectDisposedException)
				{
					this.CloseConnection(context);
				}
				else
				{
					Logger.Log(ex, ResourceStringLoader.LoadResourceString(51176), ErrorLevel.High);
				}
			}
		}
	}
}
