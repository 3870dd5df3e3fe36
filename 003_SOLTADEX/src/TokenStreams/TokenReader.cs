/*
 * Holds the settings for reading token-delimited messages from a NetworkStream: the stream, a
 * buffer size, a start token, an end token and an encoder. Every member is a plain getter or
 * setter, and none of them reads from the stream.
 */
using System.Net.Sockets;

namespace TokenStreams
{
  internal sealed class TokenReader
  {
    private TokenEncoder encoder = (TokenEncoder) null;
    private NetworkStream stream = (NetworkStream) null;
    /// <summary>
    /// This stays 0 after the parameterless constructor until SetBufferSize is called.
    /// </summary>
    private int bufferSize = 0;
    /// <summary>
    /// The parameterless constructor keeps these default tokens. The five-argument constructor
    /// replaces every field, including both tokens.
    /// </summary>
    private string tokenStart = "<Message>";
    private string tokenEnd = "</Message>";

    public TokenReader()
    {
    }

    public TokenReader(NetworkStream stream, int buffSize, string token_start, string token_end, TokenEncoder encoder)
    {
      this.stream = stream;
      this.bufferSize = buffSize;
      this.tokenStart = token_start;
      this.tokenEnd = token_end;
      this.encoder = encoder;
    }

    public TokenEncoder Encoder() => this.encoder;

    public void SetEncoder(TokenEncoder value) => this.encoder = value;

    public NetworkStream Stream() => this.stream;

    public void SetStream(NetworkStream value) => this.stream = value;

    public string TokenStart() => this.tokenStart;

    public void SetTokenStart(string value) => this.tokenStart = value;

    public string TokenEnd() => this.tokenEnd;

    public void SetTokenEnd(string value) => this.tokenEnd = value;

    public int BufferSize() => this.bufferSize;

    public void SetBufferSize(int value) => this.bufferSize = value;
  }
}
