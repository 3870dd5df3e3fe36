/// <summary>
/// Holds the flag bits, opcode and payload length code of a WebSocket frame's first two bytes and
/// packs them with BuildHeaderBytes; the properties expose the same fields read-only.
/// </summary>
internal class WebSocketFrameHeader
{
	private bool fin;
	
	private bool rsv1;
	
	private bool rsv2;
	
	private bool rsv3;
	
	private sbyte opCode;
	
	private bool masked;
	
	private sbyte payloadLengthCode;
	
	
	public bool Fin
	{
		get
		{
			return this.fin;
		}
	}
	
	public bool Rsv1
	{
		get
		{
			return this.rsv1;
		}
	}
	
	public bool Rsv2
	{
		get
		{
			return this.rsv2;
		}
	}
	
	public bool Rsv3
	{
		get
		{
			return this.rsv3;
		}
	}
	
	public sbyte OpCode
	{
		get
		{
			return this.opCode;
		}
	}
	
	public bool Masked
	{
		get
		{
			return this.masked;
		}
	}
	
	public sbyte PayloadLengthCode
	{
		get
		{
			return this.payloadLengthCode;
		}
	}
	
	public byte[] BuildHeaderBytes()
	{
		byte[] array = new byte[2];
		if (this.fin)
		{
			array[0] ^= 128;
		}
		if (this.rsv1)
		{
			array[0] ^= 64;
		}
		if (this.rsv2)
		{
			array[0] ^= 32;
		}
		if (this.rsv3)
		{
			array[0] ^= 16;
		}
		// The opcode fills the low bits of byte 0, so Fin set with opcode 1 gives 0x81; byte 1
		// carries the mask bit above the length code.
		array[0] ^= (byte)this.opCode;
		if (this.masked)
		{
			array[1] ^= 128;
		}
		array[1] ^= (byte)this.payloadLengthCode;
		return array;
	}
}
