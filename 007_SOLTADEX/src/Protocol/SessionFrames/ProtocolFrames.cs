/*
 * Three fixed-layout binary frames, each read from and written to byte arrays as consecutive
 * 4-byte integers in BitConverter's machine byte order, in field declaration order. SessionFrame
 * and HeaderFrame end with a payload whose size comes from the integer just before it, while
 * LogFrame has no payload. Each Read starts at a caller-given index and does not report how many
 * bytes it consumed, so callers work that out from the layout. Each ToBytes builds a fresh array
 * in the same field order.
 */
using System;
using System.Text;

namespace Protocol.SessionFrames {
/// <summary>
/// Wire layout is eight integers (32 bytes) followed by PayloadLength payload bytes.
/// </summary>
internal class SessionFrame {
	public int Sequence;
	public int Timestamp;
	public int Flags;
	public int Channel;
	public int Reserved;
	public int Offset;
	public int Kind;
	public int PayloadLength;
	public byte[] Payload;
/// <summary>
/// A buffer too short for the 32 header bytes makes BitConverter throw before the payload check is
/// reached. Bytes consumed are 32 + PayloadLength, which the caller must add to startIndex to find
/// the next frame.
/// </summary>
public static Protocol.SessionFrames.SessionFrame Read(System.Byte[] data, System.Int32 startIndex) {
System.Int32 position = startIndex;
Protocol.SessionFrames.SessionFrame frame = new Protocol.SessionFrames.SessionFrame();
frame.Sequence = System.BitConverter.ToInt32(data, position);
position += 4;
frame.Timestamp = System.BitConverter.ToInt32(data, position);
position += 4;
frame.Flags = System.BitConverter.ToInt32(data, position);
position += 4;
frame.Channel = System.BitConverter.ToInt32(data, position);
position += 4;
frame.Reserved = System.BitConverter.ToInt32(data, position);
position += 4;
frame.Offset = System.BitConverter.ToInt32(data, position);
position += 4;
frame.Kind = System.BitConverter.ToInt32(data, position);
position += 4;
frame.PayloadLength = System.BitConverter.ToInt32(data, position);
position += 4;
// Rejects negative lengths and lengths running past the array, comparing against the remaining
// count so nothing is added to position. Example: data of 40 bytes read from index 0 leaves 8
// bytes after the header, so a length of 8 is accepted and 9 throws.
if (frame.PayloadLength < 0 || frame.PayloadLength > data.Length - position) {
throw new System.ArgumentOutOfRangeException(nameof(data));
}
frame.Payload = new System.Byte[frame.PayloadLength];
System.Buffer.BlockCopy(data, position, frame.Payload, 0, frame.PayloadLength);
position += frame.PayloadLength;
Protocol.SessionFrames.SessionFrame result = frame;
return result;
}

/// <summary>
/// Size follows Payload.Length, not the PayloadLength field, so Payload must be set. Both values
/// are written independently, and Read relies on the stored PayloadLength.
/// </summary>
public System.Byte[] ToBytes() {
System.Int32 length = 32 + Payload.Length;
System.Byte[] buffer = new System.Byte[length];
System.Int32 offset = 0;
System.Byte[] sequenceBytes = System.BitConverter.GetBytes(Sequence);
System.Buffer.BlockCopy(sequenceBytes, 0, buffer, offset, 4);
offset += 4;
System.Byte[] timestampBytes = System.BitConverter.GetBytes(Timestamp);
System.Buffer.BlockCopy(timestampBytes, 0, buffer, offset, 4);
offset += 4;
System.Byte[] flagsBytes = System.BitConverter.GetBytes(Flags);
System.Buffer.BlockCopy(flagsBytes, 0, buffer, offset, 4);
offset += 4;
System.Byte[] channelBytes = System.BitConverter.GetBytes(Channel);
System.Buffer.BlockCopy(channelBytes, 0, buffer, offset, 4);
offset += 4;
System.Byte[] reservedBytes = System.BitConverter.GetBytes(Reserved);
System.Buffer.BlockCopy(reservedBytes, 0, buffer, offset, 4);
offset += 4;
System.Byte[] offsetBytes = System.BitConverter.GetBytes(Offset);
System.Buffer.BlockCopy(offsetBytes, 0, buffer, offset, 4);
offset += 4;
System.Byte[] kindBytes = System.BitConverter.GetBytes(Kind);
System.Buffer.BlockCopy(kindBytes, 0, buffer, offset, 4);
offset += 4;
System.Byte[] payloadLengthBytes = System.BitConverter.GetBytes(PayloadLength);
System.Buffer.BlockCopy(payloadLengthBytes, 0, buffer, offset, 4);
offset += 4;
// The payload starts at offset 32, right after the eight header integers.
System.Buffer.BlockCopy(Payload, 0, buffer, offset, Payload.Length);
offset += Payload.Length;
System.Byte[] result = buffer;
return result;
}

/// <summary>
/// Both checks return constants and do not depend on any frame data.
/// </summary>
internal static bool IsSupported() => true;

internal static bool IsUnsupported() => false;
}
}
namespace Protocol.LogFrames {
/// <summary>
/// Eleven integers with no payload, a fixed 44-byte record.
/// </summary>
internal class LogFrame {
	public int Id;
	public int Major;
	public int Minor;
	public int Level;
	public int Size;
	public int Code;
	public int Ticks;
	public int Status;
	public int Source;
	public int Extra;
	public int Total;
/// <summary>
/// Has no explicit length check, so a buffer with fewer than 44 bytes from startIndex fails inside
/// BitConverter. On success it always consumes exactly 44 bytes.
/// </summary>
public static Protocol.LogFrames.LogFrame Read(System.Byte[] data, System.Int32 startIndex) {
System.Int32 position = startIndex;
Protocol.LogFrames.LogFrame frame = new Protocol.LogFrames.LogFrame();
frame.Id = System.BitConverter.ToInt32(data, position);
position += 4;
frame.Major = System.BitConverter.ToInt32(data, position);
position += 4;
frame.Minor = System.BitConverter.ToInt32(data, position);
position += 4;
frame.Level = System.BitConverter.ToInt32(data, position);
position += 4;
frame.Size = System.BitConverter.ToInt32(data, position);
position += 4;
frame.Code = System.BitConverter.ToInt32(data, position);
position += 4;
frame.Ticks = System.BitConverter.ToInt32(data, position);
position += 4;
frame.Status = System.BitConverter.ToInt32(data, position);
position += 4;
frame.Source = System.BitConverter.ToInt32(data, position);
position += 4;
frame.Extra = System.BitConverter.ToInt32(data, position);
position += 4;
frame.Total = System.BitConverter.ToInt32(data, position);
position += 4;
Protocol.LogFrames.LogFrame result = frame;
return result;
}

public System.Byte[] ToBytes() {
// 44 is eleven fields times four bytes, matching what Read consumes.
System.Byte[] buffer = new System.Byte[44];
System.Int32 offset = 0;
System.Byte[] idBytes = System.BitConverter.GetBytes(Id);
System.Buffer.BlockCopy(idBytes, 0, buffer, offset, 4);
offset += 4;
System.Byte[] majorBytes = System.BitConverter.GetBytes(Major);
System.Buffer.BlockCopy(majorBytes, 0, buffer, offset, 4);
offset += 4;
System.Byte[] minorBytes = System.BitConverter.GetBytes(Minor);
System.Buffer.BlockCopy(minorBytes, 0, buffer, offset, 4);
offset += 4;
System.Byte[] levelBytes = System.BitConverter.GetBytes(Level);
System.Buffer.BlockCopy(levelBytes, 0, buffer, offset, 4);
offset += 4;
System.Byte[] sizeBytes = System.BitConverter.GetBytes(Size);
System.Buffer.BlockCopy(sizeBytes, 0, buffer, offset, 4);
offset += 4;
System.Byte[] codeBytes = System.BitConverter.GetBytes(Code);
System.Buffer.BlockCopy(codeBytes, 0, buffer, offset, 4);
offset += 4;
System.Byte[] ticksBytes = System.BitConverter.GetBytes(Ticks);
System.Buffer.BlockCopy(ticksBytes, 0, buffer, offset, 4);
offset += 4;
System.Byte[] statusBytes = System.BitConverter.GetBytes(Status);
System.Buffer.BlockCopy(statusBytes, 0, buffer, offset, 4);
offset += 4;
System.Byte[] sourceBytes = System.BitConverter.GetBytes(Source);
System.Buffer.BlockCopy(sourceBytes, 0, buffer, offset, 4);
offset += 4;
System.Byte[] extraBytes = System.BitConverter.GetBytes(Extra);
System.Buffer.BlockCopy(extraBytes, 0, buffer, offset, 4);
offset += 4;
System.Byte[] totalBytes = System.BitConverter.GetBytes(Total);
// This is the last field, so offset is not advanced after it.
System.Buffer.BlockCopy(totalBytes, 0, buffer, offset, 4);
System.Byte[] result = buffer;
return result;
}

internal static bool IsSupported() => true;

internal static bool IsUnsupported() => false;
}
}
namespace Protocol.HeaderFrames {
/// <summary>
/// Layout is six integers (24 bytes) followed by PayloadLength payload bytes.
/// </summary>
internal class HeaderFrame {
	public int Kind;
	public int Version;
	public int Sequence;
	public int Flags;
	public int Checksum;
	public int PayloadLength;
	public byte[] Payload;
/// <summary>
/// Needs 24 header bytes from startIndex, and consumes 24 + PayloadLength bytes on success.
/// </summary>
public static Protocol.HeaderFrames.HeaderFrame Read(System.Byte[] data, System.Int32 startIndex) {
System.Int32 position = startIndex;
Protocol.HeaderFrames.HeaderFrame frame = new Protocol.HeaderFrames.HeaderFrame();
frame.Kind = System.BitConverter.ToInt32(data, position);
position += 4;
frame.Version = System.BitConverter.ToInt32(data, position);
position += 4;
frame.Sequence = System.BitConverter.ToInt32(data, position);
position += 4;
frame.Flags = System.BitConverter.ToInt32(data, position);
position += 4;
frame.Checksum = System.BitConverter.ToInt32(data, position);
position += 4;
frame.PayloadLength = System.BitConverter.ToInt32(data, position);
position += 4;
// Same bound as in SessionFrame, applied after the 24-byte header. Example: a 30-byte array read
// from index 0 leaves 6 bytes, so lengths 0 to 6 pass.
if (frame.PayloadLength < 0 || frame.PayloadLength > data.Length - position) {
throw new System.ArgumentOutOfRangeException(nameof(data));
}
frame.Payload = new System.Byte[frame.PayloadLength];
System.Buffer.BlockCopy(data, position, frame.Payload, 0, frame.PayloadLength);
position += frame.PayloadLength;
Protocol.HeaderFrames.HeaderFrame result = frame;
return result;
}

public System.Byte[] ToBytes() {
// The output never drops below 40 bytes. A 10-byte payload gives 34 bytes of content padded with 6
// zero bytes to 40, while a 20-byte payload gives 44 with no padding. Read ignores any bytes
// beyond 24 + PayloadLength, so the padding does not change what it parses.
System.Int32 length = System.Math.Max(40, 24 + Payload.Length);
System.Byte[] buffer = new System.Byte[length];
System.Int32 offset = 0;
System.Byte[] kindBytes = System.BitConverter.GetBytes(Kind);
System.Buffer.BlockCopy(kindBytes, 0, buffer, offset, 4);
offset += 4;
System.Byte[] versionBytes = System.BitConverter.GetBytes(Version);
System.Buffer.BlockCopy(versionBytes, 0, buffer, offset, 4);
offset += 4;
System.Byte[] sequenceBytes = System.BitConverter.GetBytes(Sequence);
System.Buffer.BlockCopy(sequenceBytes, 0, buffer, offset, 4);
offset += 4;
System.Byte[] flagsBytes = System.BitConverter.GetBytes(Flags);
System.Buffer.BlockCopy(flagsBytes, 0, buffer, offset, 4);
offset += 4;
System.Byte[] checksumBytes = System.BitConverter.GetBytes(Checksum);
System.Buffer.BlockCopy(checksumBytes, 0, buffer, offset, 4);
offset += 4;
System.Byte[] payloadLengthBytes = System.BitConverter.GetBytes(PayloadLength);
System.Buffer.BlockCopy(payloadLengthBytes, 0, buffer, offset, 4);
offset += 4;
// Copies Payload.Length bytes at offset 24; any padding bytes after them stay zero from the array
// allocation.
System.Buffer.BlockCopy(Payload, 0, buffer, offset, Payload.Length);
offset += Payload.Length;
System.Byte[] result = buffer;
return result;
}

internal static bool IsSupported() => true;

internal static bool IsUnsupported() => false;
}
}
