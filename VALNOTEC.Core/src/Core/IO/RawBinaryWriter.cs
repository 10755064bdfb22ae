/*
 * Writes primitive values to a stream as raw memory bytes, as variable-length integers, or as
 * length-prefixed chunked strings. Fixed-size values go through one 16-byte scratch buffer and are
 * written in a single call. Strings use a second buffer that is allocated on first use.
 */
using System;
using System.IO;

namespace VALNOTEC.Core.IO {
  /// <summary>
  /// Represents a binary stream writer that writes raw primitive values.
  /// </summary>
  public sealed class RawBinaryWriter : RawBinaryEncoder {

    private byte[] buffer;
    private byte[] encodeBuffer;

    /// <summary>
    /// Creates a new raw binary writer.
    /// </summary>
    public RawBinaryWriter(Stream stream) : this(stream, true) { }

    /// <summary>
    /// Creates a new raw binary writer.
    /// </summary>
    public RawBinaryWriter(Stream stream, bool takeOwnership)
        : base(stream, takeOwnership) {
      // The base constructor has already thrown for a null stream before this check reads
      // CanWrite.
      if (!stream.CanWrite) throw new ArgumentException("Stream is non writable.", "stream");
      // Sixteen bytes holds the largest fixed value (decimal, Guid) and the longest varint, ten
      // bytes for a long.
      buffer = new byte[16];
    }

    public void Flush() {
      if (stream != null) stream.Flush();
    }

    public void Write(bool value) {
      buffer[0] = value ? (byte)1 : (byte)0;
      stream.Write(buffer, 0, 1);
    }

    public void Write(byte value) {
      buffer[0] = value;
      stream.Write(buffer, 0, 1);
    }

    /// <summary>
    /// The value's bytes are copied as they lie in memory, and the base class refuses big-endian
    /// systems, so the order is little-endian.
    /// </summary>
    public unsafe void Write(short value) {
      fixed (byte* b = buffer)
        *(short*)b = value;
      stream.Write(buffer, 0, 2);
    }

    public unsafe void Write(int value) {
      fixed (byte* b = buffer)
        *(int*)b = value;
      stream.Write(buffer, 0, 4);
    }

    public unsafe void Write(long value) {
      fixed (byte* b = buffer)
        *(long*)b = value;
      stream.Write(buffer, 0, 8);
    }

    public unsafe void Write(float value) {
      fixed (byte* b = buffer)
        *(float*)b = value;
      stream.Write(buffer, 0, 4);
    }

    public unsafe void Write(double value) {
      fixed (byte* b = buffer)
        *(double*)b = value;
      stream.Write(buffer, 0, 8);
    }

    public unsafe void Write(decimal value) {
      fixed (byte* b = buffer)
        *(decimal*)b = value;
      stream.Write(buffer, 0, 16);
    }

    public unsafe void Write(DateTime value) {
      fixed (byte* b = buffer)
        *(DateTime*)b = value;
      stream.Write(buffer, 0, 8);
    }

    public unsafe void Write(Guid value) {
      fixed (byte* b = buffer)
        *(Guid*)b = value;
      stream.Write(buffer, 0, 16);
    }

    public void Write(string value) {
      if (value == null) throw new ArgumentNullException("value");
      var count = value.Length;

      // The character count comes first. Each chunk that follows is one header byte plus its
      // payload.
      WriteEncoded(count);
      if (count == 0) return;

      // This holds a header byte, 256 payload bytes, and room for the two bytes a three-byte
      // character can overflow past a full chunk.
      if (encodeBuffer == null) encodeBuffer = new byte[256 + 3];
      int ptr = 1;
      for (int i = 0; i < count; i++) {
        uint c = value[i];
        // A character below 0x80 takes one byte. Below 0x4000 it takes two, with 7 low bits plus a
        // continuation bit, then the high bits. Otherwise it takes three bytes.
        if (c < 0x80) encodeBuffer[ptr++] = (byte)(c);
        else if (c < 0x4000) {
          encodeBuffer[ptr + 0] = (byte)((c) | 0x80);
          encodeBuffer[ptr + 1] = (byte)((c) >> 7);
          ptr += 2;
        } else {
          encodeBuffer[ptr + 0] = (byte)((c) | 0x80);
          encodeBuffer[ptr + 1] = (byte)((c >> 7) | 0x80);
          encodeBuffer[ptr + 2] = (byte)((c >> 14));
          ptr += 3;
        }

        // Once 256 payload bytes are present, a full chunk with header 0xFF is written, and any
        // overflow bytes move to index 1.
        if (ptr >= 256 + 1) {
          encodeBuffer[0] = 0xFF;
          stream.Write(encodeBuffer, 0, 256 + 1);
          for (int j = 1 + 256; j < ptr; j++) encodeBuffer[j - 256] = encodeBuffer[j];
          ptr -= 256;
        }
      }
      if (ptr > 1) {
        // The last header is the payload length minus one. For "abc", ptr ends at 4, giving header
        // 2, so the bytes are 03, 02, 61, 62, 63.
        encodeBuffer[0] = (byte)(ptr - 2);
        stream.Write(encodeBuffer, 0, ptr);
      }
    }

    public void WriteEncoded(short value) {
      // The ushort cast zero-extends into the int overload, so -1 becomes 65535 and takes three
      // bytes.
      WriteEncoded(unchecked((ushort)value));
    }

    public void WriteEncoded(int value) {
      int ptr = 0;
      uint v = unchecked((uint)value);
      // Seven bits are stored per byte, low bits first, with the high bit flagging more bytes. For
      // example, 300 writes AC 02, and any negative int takes five bytes.
      while (v >= 0x80u) { buffer[ptr++] = unchecked((byte)(v | 0x80u)); v >>= 7; }
      buffer[ptr] = unchecked((byte)v);
      stream.Write(buffer, 0, ptr + 1);
    }

    public void WriteEncoded(long value) {
      int ptr = 0;
      ulong v = unchecked((ulong)value);
      while (v >= 0x80ul) { buffer[ptr++] = unchecked((byte)(v | 0x80ul)); v >>= 7; }
      buffer[ptr] = unchecked((byte)v);
      stream.Write(buffer, 0, ptr + 1);
    }

    /// <summary>
    /// Writes to Stream.Null are discarded, and this writer does not own that stream.
    /// </summary>
    public static readonly RawBinaryWriter Null = new RawBinaryWriter(Stream.Null, false);
  }
}
