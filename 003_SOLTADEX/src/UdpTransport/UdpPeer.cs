/*
 * Wraps up to two UdpClient sockets, one IPv4 and one IPv6, behind one object. The chosen
 * constructor decides which sockets exist, and every operation checks each one for null before
 * using it. StartReceive arms an asynchronous receive on each socket. ReceiveCallback re-arms its
 * socket and raises DataReceived with the sender and bytes, or raises ErrorOccurred on a failure.
 * Send and Post pick the socket by the remote address family; Send blocks, while Post only starts
 * the send. Close shuts both sockets, and the pending receives then end with
 * ObjectDisposedException, which the callback treats as a signal to stop.
 */
namespace UdpTransport
{
	using System;
	using System.Net;
	using System.Net.Sockets;
	using System.Threading;
	using ESBasic;
	using ESBasic.Loggers;

	internal class UdpPeer : f.IDatagramChannel
	{
		/// <summary>
		/// Either client may be null depending on the constructor used.
		/// </summary>
		UdpClient udpClientV4;
		UdpClient udpClientV6;
		/// <summary>
		/// Starts as a logger that discards output, and the setter ignores null, so this field is
		/// never null.
		/// </summary>
		protected IAgileLogger logger = new EmptyAgileLogger();
		private CbGeneric<IPEndPoint, byte[]> dataReceived;
		
		private CbGeneric<Exception> errorOccurred;
		
		/// <summary>
		/// When false, exceptions from SetSocketOption and IOControl are swallowed without any
		/// record.
		/// </summary>
		private bool logExceptions = false;

		/// <summary>
		/// Lock-free subscription: each pass combines the handler with a snapshot c1 and stores the
		/// result only if the field still equals c1; otherwise it retries with the newer value c2.
		/// Concurrent adds and removes therefore never lose one another's handlers.
		/// </summary>
		public event CbGeneric<IPEndPoint, byte[]>DataReceived
		{
			add
			{
				CbGeneric<IPEndPoint, byte[]> c1;
				CbGeneric<IPEndPoint, byte[]> c2 = this.dataReceived;
				do
				{
					c1 = c2;
					CbGeneric<IPEndPoint, byte[]> c3 = (CbGeneric<IPEndPoint, byte[]>)System.Delegate.Combine(c1, value);
					c2 = Interlocked.CompareExchange(ref this.dataReceived, c3, c1);
				} while (c2 != c1);
			}
			remove
			{
				CbGeneric<IPEndPoint, byte[]> c1;
				CbGeneric<IPEndPoint, byte[]> c2 = this.dataReceived;
				do
				{
					c1 = c2;
					CbGeneric<IPEndPoint, byte[]> c3 = (CbGeneric<IPEndPoint, byte[]>)System.Delegate.Remove(c1, value);
					c2 = Interlocked.CompareExchange(ref this.dataReceived, c3, c1);
				} while (c2 != c1);
			}
		}
		
		/// <summary>
		/// Same compare-exchange loop as DataReceived, applied to the error handlers.
		/// </summary>
		public event CbGeneric<Exception>ErrorOccurred
		{
			add
			{
				CbGeneric<Exception> c1;
				CbGeneric<Exception> c2 = this.errorOccurred;
				do
				{
					c1 = c2;
					CbGeneric<Exception> c3 = (CbGeneric<Exception>)System.Delegate.Combine(c1, value);
					c2 = Interlocked.CompareExchange(ref this.errorOccurred, c3, c1);
				} while (c2 != c1);
			}
			remove
			{
				CbGeneric<Exception> c1;
				CbGeneric<Exception> c2 = this.errorOccurred;
				do
				{
					c1 = c2;
					CbGeneric<Exception> c3 = (CbGeneric<Exception>)System.Delegate.Remove(c1, value);
					c2 = Interlocked.CompareExchange(ref this.errorOccurred, c3, c1);
				} while (c2 != c1);
			}
		}
	

		/// <summary>
		/// InterNetwork creates only an unbound IPv4 client; any other family is treated as IPv6
		/// and needs OS support. This constructor binds no local port.
		/// </summary>
		public UdpPeer(AddressFamily addressFamily)
		{
			if (addressFamily == AddressFamily.InterNetwork)
			{
				this.udpClientV4 = new UdpClient(AddressFamily.InterNetwork);
				return;
			}
			if (!Socket.OSSupportsIPv6)
			{
				throw new NotSupportedException(TextCodec.DecodeText("QwB1AHIAcgBlAG4AdAAgAE8AUwAgAGQAbwBlAHMAbgAnAHQAIABTAHUAcABwAG8AcgB0ACAASQBQAHYANgAgACEA"));
			}
			this.udpClientV6 = new UdpClient(AddressFamily.InterNetworkV6);
			return;
		}

		/// <summary>
		/// Binds IPv4 to port 0 so the OS picks a free port, then binds IPv6 to the same number so
		/// both families share one port. If that number is taken for IPv6, the UdpClient
		/// constructor throws.
		/// </summary>
		public UdpPeer()
		{
			this.udpClientV4 = new UdpClient(0, AddressFamily.InterNetwork);
			if (Socket.OSSupportsIPv6)
			{
				// The actual port has to be read back, because 0 was requested.
				int localPort = ((IPEndPoint)this.udpClientV4.Client.LocalEndPoint).Port;
				this.udpClientV6 = new UdpClient(localPort, AddressFamily.InterNetworkV6);
			}
			return;
		}
				
		/// <summary>
		/// Like the parameterless constructor but with a given port; passing 0 behaves the same as
		/// that constructor.
		/// </summary>
		public UdpPeer(int port)
		{
			this.udpClientV4 = new UdpClient(port, AddressFamily.InterNetwork);
			if (Socket.OSSupportsIPv6)
			{
				int localPort = ((IPEndPoint)this.udpClientV4.Client.LocalEndPoint).Port;
				this.udpClientV6 = new UdpClient(localPort, AddressFamily.InterNetworkV6);
			}
			return;
		}

		/// <summary>
		/// Binds only the family of the parsed address, so a peer made this way has exactly one
		/// socket. IPAddress.Parse throws on text it cannot read.
		/// </summary>
		public UdpPeer(string ip, int port)
		{
			IPAddress address = IPAddress.Parse(ip);
			if (address.AddressFamily == AddressFamily.InterNetworkV6 && !Socket.OSSupportsIPv6)
			{
				throw new NotSupportedException(TextCodec.DecodeText("VABoAGUAIABJAFAAQQBkAGQAcgBlAHMAcwAgAGkAcwAgAEkAUAB2ADYAIAAsAGIAdQB0ACAAYwB1AHIAcgBlAG4AdAAgAE8AUwAgAGQAbwBlAHMAbgAnAHQAIABTAHUAcABwAG8AcgB0ACAASQBQAHYANgAgACEA"));
			}
			if (address.AddressFamily == AddressFamily.InterNetwork && !Socket.SupportsIPv4)
			{
				throw new NotSupportedException(TextCodec.DecodeText("VABoAGUAIABJAFAAQQBkAGQAcgBlAHMAcwAgAGkAcwAgAEkAUAB2ADQAIAAsAGIAdQB0ACAAYwB1AHIAcgBlAG4AdAAgAE8AUwAgAGQAbwBlAHMAbgAnAHQAIABTAHUAcABwAG8AcgB0ACAASQBQAHYANAAgACEA"));
			}
			
			if (address.AddressFamily == AddressFamily.InterNetwork)
			{
				this.udpClientV4 = new UdpClient(new IPEndPoint(address, port));
			}
			if (address.AddressFamily == AddressFamily.InterNetworkV6)
			{
				this.udpClientV6 = new UdpClient(new IPEndPoint(address, port));
			}
			
			return;
		}		
		
		/// <summary>
		/// Applies to the IPv4 socket only; without one, the getter returns false and the setter
		/// does nothing.
		/// </summary>
		public bool DontFragment
		{
			get
			{
				if (this.udpClientV4 != null)
				{
					return this.udpClientV4.DontFragment;
				}
				return false;
			}
			set
			{
				if (this.udpClientV4 != null)
				{
					this.udpClientV4.DontFragment = value;
				}
			}
		}
		
		/// <summary>
		/// Prefers the IPv4 port and returns 0 when neither socket exists. With the port
		/// constructors, both sockets share this number.
		/// </summary>
		public int LocalPort
		{
			get
			{
				if (this.udpClientV4 != null)
				{
					return ((IPEndPoint)this.udpClientV4.Client.LocalEndPoint).Port;
				}
				if (this.udpClientV6 != null)
				{
					return ((IPEndPoint)this.udpClientV6.Client.LocalEndPoint).Port;
				}
				
				return 0;
			}
		}
				
		/// <summary>
		/// Prefers the IPv4 address; for sockets bound by port alone, this is the IPv4 any-address.
		/// </summary>
		public IPAddress LocalAddress
		{
			get
			{
				if (this.udpClientV4 != null)
				{
					return ((IPEndPoint)this.udpClientV4.Client.LocalEndPoint).Address;
				}
				if (this.udpClientV6 != null)
				{
					return ((IPEndPoint)this.udpClientV6.Client.LocalEndPoint).Address;
				}
				
				return null;
			}
		}
				
		public IAgileLogger Logger
		{
			get
			{
				return this.logger;
			}
			set
			{
				if (value == null)
				{
					return;
				}
				this.logger = value;
				return;
			}
		}
		
		public bool LogExceptions
		{
			get
			{
				return this.logExceptions;
			}
			set
			{
				this.logExceptions = value;
			}
		}

		/// <summary>
		/// Applies the option to both sockets inside one try, so if the IPv4 call throws, the IPv6
		/// socket is left unchanged.
		/// </summary>
		public void SetSocketOption(SocketOptionLevel optionLevel, SocketOptionName optionName, bool optionValue)
		{
			try
			{
				if (this.udpClientV4 != null)
				{
					this.udpClientV4.Client.SetSocketOption(optionLevel, optionName, optionValue);
				}
				if (this.udpClientV6 != null)
				{
					this.udpClientV6.Client.SetSocketOption(optionLevel, optionName, optionValue);
				}
			}
			catch (Exception exp)
			{
				if (this.logExceptions)
				{
					this.logger.Log(exp, TextCodec.DecodeText("SQBQAHYANgBVAGQAcABDAGwAaQBlAG4AdAAuAFMAZQB0AFMAbwBjAGsAZQB0AE8AcAB0AGkAbwBuAA=="), ErrorLevel.High);
				}
			}
			return;
		}

		/// <summary>
		/// Same handling as the bool overload, with a byte array value.
		/// </summary>
		public void SetSocketOption(SocketOptionLevel optionLevel, SocketOptionName optionName, byte[] optionValue)
		{
			try
			{
				if (this.udpClientV4 != null)
				{
					this.udpClientV4.Client.SetSocketOption(optionLevel, optionName, optionValue);
				}
				if (this.udpClientV6 != null)
				{
					this.udpClientV6.Client.SetSocketOption(optionLevel, optionName, optionValue);
				}
			}
			catch (Exception exp)
			{
				if (this.logExceptions)
				{
					this.logger.Log(exp, TextCodec.DecodeText("SQBQAHYANgBVAGQAcABDAGwAaQBlAG4AdAAuAFMAZQB0AFMAbwBjAGsAZQB0AE8AcAB0AGkAbwBuAA=="), ErrorLevel.High);
				}
			}
			return;
		}

		/// <summary>
		/// Same handling as the bool overload, with an integer value.
		/// </summary>
		public void SetSocketOption(SocketOptionLevel optionLevel, SocketOptionName optionName, int optionValue)
		{
			try
			{
				if (this.udpClientV4 != null)
				{
					this.udpClientV4.Client.SetSocketOption(optionLevel, optionName, optionValue);
				}
				if (this.udpClientV6 != null)
				{
					this.udpClientV6.Client.SetSocketOption(optionLevel, optionName, optionValue);
				}
			}
			catch (Exception exp)
			{
				if (this.logExceptions)
				{
					this.logger.Log(exp, TextCodec.DecodeText("SQBQAHYANgBVAGQAcABDAGwAaQBlAG4AdAAuAFMAZQB0AFMAbwBjAGsAZQB0AE8AcAB0AGkAbwBuAA=="), ErrorLevel.High);
				}
			}
			return;
		}

		/// <summary>
		/// Same handling as the bool overload; the object value is passed through unchanged.
		/// </summary>
		public void SetSocketOption(SocketOptionLevel optionLevel, SocketOptionName optionName, object optionValue)
		{
			try
			{
				if (this.udpClientV4 != null)
				{
					this.udpClientV4.Client.SetSocketOption(optionLevel, optionName, optionValue);
				}
				if (this.udpClientV6 != null)
				{
					this.udpClientV6.Client.SetSocketOption(optionLevel, optionName, optionValue);
				}
			}
			catch (Exception exp)
			{
				if (this.logExceptions)
				{
					this.logger.Log(exp, TextCodec.DecodeText("SQBQAHYANgBVAGQAcABDAGwAaQBlAG4AdAAuAFMAZQB0AFMAbwBjAGsAZQB0AE8AcAB0AGkAbwBuAA=="), ErrorLevel.High);
				}
			}
			return;
		}

		/// <summary>
		/// With both sockets present, the IPv6 result overwrites the IPv4 one, and both calls write
		/// into the same output buffer. The method returns 0 when there is no socket or when a call
		/// throws.
		/// </summary>
		public int IOControl(IOControlCode ioControlCode, byte[] optionInValue, byte[] optionOutValue)
		{
			int result = 0;
			try
			{
				if (this.udpClientV4 != null)
				{
					result = this.udpClientV4.Client.IOControl(ioControlCode, optionInValue, optionOutValue);
				}
				if (this.udpClientV6 != null)
				{
					result = this.udpClientV6.Client.IOControl(ioControlCode, optionInValue, optionOutValue);
				}
			}
			catch (Exception exp)
			{
				if (this.logExceptions)
				{
					this.logger.Log(exp, TextCodec.DecodeText("SQBQAHYANgBVAGQAcABDAGwAaQBlAG4AdAAuAEkATwBDAG8AbgB0AHIAbwBsAA=="), ErrorLevel.High);
				}
			}
			return result;
		}

		/// <summary>
		/// Same as the other IOControl overload, with a raw integer control code.
		/// </summary>
		public int IOControl(int ioControlCode, byte[] optionInValue, byte[] optionOutValue)
		{
			int result = 0;
			try
			{
				if (this.udpClientV4 != null)
				{
					result = this.udpClientV4.Client.IOControl(ioControlCode, optionInValue, optionOutValue);
				}
				if (this.udpClientV6 != null)
				{
					result = this.udpClientV6.Client.IOControl(ioControlCode, optionInValue, optionOutValue);
				}
			}
			catch (Exception exp)
			{
				if (this.logExceptions)
				{
					this.logger.Log(exp, TextCodec.DecodeText("SQBQAHYANgBVAGQAcABDAGwAaQBlAG4AdAAuAEkATwBDAG8AbgB0AHIAbwBsAA=="), ErrorLevel.High);
				}
			}
			return result;
		}

		/// <summary>
		/// Call once: each callback re-arms its own socket, so calling again leaves a second
		/// receive outstanding on each socket.
		/// </summary>
		public void StartReceive()
		{
			if (this.udpClientV4 != null)
			{
				this.udpClientV4.BeginReceive(new AsyncCallback(this.ReceiveCallback), this.udpClientV4);
			}
			if (this.udpClientV6 != null)
			{
				this.udpClientV6.BeginReceive(new AsyncCallback(this.ReceiveCallback), this.udpClientV6);
			}
		}
		
		private void ReceiveCallback(IAsyncResult result)
		{
			// The async state carries the socket that completed, so one callback serves both
			// families.
			UdpClient client = (UdpClient)result.AsyncState;
			byte[] array = null;
			IPEndPoint iPEndPoint = null;
			try
			{
				array = client.EndReceive(result, ref iPEndPoint);
				// Re-arms before raising DataReceived, so the next datagram can arrive while
				// handlers run on this I/O thread.
				client.BeginReceive(new AsyncCallback(this.ReceiveCallback), client);
			}
			catch (Exception ex)
			{
				// Disposal means Close was called; stop without reporting and without re-arming.
				if (ex is ObjectDisposedException)
				{
					return;
				}
				if (this.errorOccurred != null)
				{
					this.errorOccurred(ex);
				}
				// Other errors are reported and the receive is re-armed, so a single failed
				// datagram does not end the loop.
				try
				{
					client.BeginReceive(new AsyncCallback(this.ReceiveCallback), client);
				}
				catch (Exception ex2)
				{
					if (!(ex2 is ObjectDisposedException) && this.errorOccurred != null)
					{
						this.errorOccurred(ex2);
					}
				}
			}
			// array stays null after any exception, so DataReceived fires only for a successful
			// receive.
			if (array != null && this.dataReceived != null)
			{
				this.dataReceived(iPEndPoint, array);
			}
		}
		
		/// <summary>
		/// Blocking send. Any remote that is not InterNetwork goes to the IPv6 socket, and a
		/// missing socket for that family throws.
		/// </summary>
		public void Send(byte[] data, IPEndPoint remote)
		{
			if (remote.AddressFamily == AddressFamily.InterNetwork)
			{
				if (this.udpClientV4 == null)
				{
					throw new NotSupportedException(TextCodec.DecodeText("VABoAGUAIAB0AGEAcgBnAGUAdAAgAEkAUABFAG4AZABQAG8AaQBuAHQAIABpAHMAIABJAFAAdgA0ACAALABiAHUAdAAgAGMAdQByAHIAZQBuAHQAIABpAG4AcwB0AGEAbgBjAGUAIABkAG8AZQBzAG4AJwB0ACAAUwB1AHAAcABvAHIAdAAgAEkAUAB2ADQAIAAhAA=="));
				}
				this.udpClientV4.Send(data, data.Length, remote);
				return;
			}
			else
			{
				if (this.udpClientV6 == null)
				{
					throw new NotSupportedException(TextCodec.DecodeText("VABoAGUAIAB0AGEAcgBnAGUAdAAgAEkAUABFAG4AZABQAG8AaQBuAHQAIABpAHMAIABJAFAAdgA2ACAALABiAHUAdAAgAGMAdQByAHIAZQBuAHQAIABpAG4AcwB0AGEAbgBjAGUAIABkAG8AZQBzAG4AJwB0ACAAUwB1AHAAcABvAHIAdAAgAEkAUAB2ADYAIAAhAA=="));
				}
				this.udpClientV6.Send(data, data.Length, remote);
				return;
			}
		}
		
		/// <summary>
		/// Starts the send and returns at once. No callback is given, so the outcome of the send is
		/// not reported back to the caller.
		/// </summary>
		public void Post(byte[] data, IPEndPoint remote)
		{
			if (remote.AddressFamily == AddressFamily.InterNetwork)
			{
				if (this.udpClientV4 == null)
				{
					throw new NotSupportedException(TextCodec.DecodeText("VABoAGUAIAB0AGEAcgBnAGUAdAAgAEkAUABFAG4AZABQAG8AaQBuAHQAIABpAHMAIABJAFAAdgA0ACAALABiAHUAdAAgAGMAdQByAHIAZQBuAHQAIABpAG4AcwB0AGEAbgBjAGUAIABkAG8AZQBzAG4AJwB0ACAAUwB1AHAAcABvAHIAdAAgAEkAUAB2ADQAIAAhAA=="));
				}
				this.udpClientV4.BeginSend(data, data.Length, remote, null, null);
				return;
			}
			else
			{
				if (this.udpClientV6 == null)
				{
					throw new NotSupportedException(TextCodec.DecodeText("VABoAGUAIAB0AGEAcgBnAGUAdAAgAEkAUABFAG4AZABQAG8AaQBuAHQAIABpAHMAIABJAFAAdgA2ACAALABiAHUAdAAgAGMAdQByAHIAZQBuAHQAIABpAG4AcwB0AGEAbgBjAGUAIABkAG8AZQBzAG4AJwB0ACAAUwB1AHAAcABvAHIAdAAgAEkAUAB2ADYAIAAhAA=="));
				}
				this.udpClientV6.BeginSend(data, data.Length, remote, null, null);
				return;
			}
		}
		
		/// <summary>
		/// Closing ends pending receives with ObjectDisposedException, which ReceiveCallback treats
		/// as a signal to stop.
		/// </summary>
		public void Close()
		{
			if (this.udpClientV4 != null)
			{
				this.udpClientV4.Close();
			}
			if (this.udpClientV6 != null)
			{
				this.udpClientV6.Close();
			}
			return;
		}
	}
}
