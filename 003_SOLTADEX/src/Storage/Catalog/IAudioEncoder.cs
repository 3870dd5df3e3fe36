// Moved here from Interfaces.cs (where it stood as Codecs.Crypto.IAudioEncoder, unused) into the
// global namespace that its implementer SpeexEncoder and its caller AudioInput name.
internal interface IAudioEncoder : System.IDisposable{bool IsDisposed { get; }
byte[] Encode(byte[] p0);}
