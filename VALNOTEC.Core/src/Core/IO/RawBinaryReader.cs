using System;
using System.IO;

namespace VALNOTEC.Core.IO {
  /// <summary>
  /// Represents a binary stream reader for the raw primitive values that
  /// <see cref="RawBinaryWriter"/> writes.
  /// </summary>
  public sealed class RawBinaryReader : RawBinaryEncoder {

    private byte[] buffer;
    private byte[] decodeBuffer;
    private int decodePtr;
    private int decodeEnd;

    /// <summary>
    /// Creates a new raw binary reader.
    /// </summary>
    public RawBinaryReader(Stream stream) : this(stream, true) { }

    /// <summary>
    /// Creates a new raw binary reader.
    /// </summary>
    public RawBinaryReader(Stream stream, bool takeOwnership)
        : base(stream, takeOwnership) {
      if (!stream.CanRead) throw new ArgumentException("Stream is non readable.", "stream");
      buffer = new byte[16];
    }

    private void Fill(int count) {
      int read = 0;
      while (read < count) {
        int n = stream.Read(buffer, read, count - read);
        if (n <= 0) throw new EndOfStreamException();
        read += n;
      }
    }

    public byte ReadByte() {
      int value = stream.ReadByte();
      if (value < 0) throw new EndOfStreamException();
      return (byte)value;
    }

    public unsafe void Read(out float value) {
      Fill(4);
      fixed (byte* b = buffer)
        value = *(float*)b;
    }

    public unsafe void Read(out double value) {
      Fill(8);
      fixed (byte* b = buffer)
        value = *(double*)b;
    }

    public unsafe void Read(out decimal value) {
      Fill(16);
      fixed (byte* b = buffer)
        value = *(decimal*)b;
    }

    public unsafe void Read(out DateTime value) {
      Fill(8);
      fixed (byte* b = buffer)
        value = *(DateTime*)b;
    }

    public unsafe void Read(out Guid value) {
      Fill(16);
      fixed (byte* b = buffer)
        value = *(Guid*)b;
    }

    /// <summary>
    /// Reads the character count, then the chunks: a header of 0xFF is followed by 256 bytes, any
    /// other header by header + 1 bytes. A character may run on into the next chunk.
    /// </summary>
    public void Read(out string value) {
      var count = ReadEncodedInt32();
      if (count < 0) throw new InvalidDataException();
      if (count == 0) { value = string.Empty; return; }

      if (decodeBuffer == null) decodeBuffer = new byte[256];
      decodePtr = decodeEnd = 0;
      var chars = new char[count];
      for (int i = 0; i < count; i++) {
        uint c = ReadStringByte();
        if (c >= 0x80) {
          uint b1 = ReadStringByte();
          if (b1 < 0x80) c = (c & 0x7F) | (b1 << 7);
          else c = (c & 0x7F) | ((b1 & 0x7F) << 7) | ((uint)ReadStringByte() << 14);
        }
        chars[i] = (char)c;
      }
      if (decodePtr != decodeEnd) throw new InvalidDataException();
      value = new string(chars);
    }

    private byte ReadStringByte() {
      if (decodePtr == decodeEnd) {
        int header = ReadByte();
        int length = header == 0xFF ? 256 : header + 1;
        int read = 0;
        while (read < length) {
          int n = stream.Read(decodeBuffer, read, length - read);
          if (n <= 0) throw new EndOfStreamException();
          read += n;
        }
        decodePtr = 0;
        decodeEnd = length;
      }
      return decodeBuffer[decodePtr++];
    }

    public short ReadEncodedInt16() {
      // The writer widens to ushort, so the value comes back through the same width.
      return unchecked((short)(ushort)ReadEncodedInt32());
    }

    public int ReadEncodedInt32() {
      uint v = 0;
      int shift = 0;
      byte b;
      do {
        if (shift > 28) throw new InvalidDataException();
        b = ReadByte();
        v |= (uint)(b & 0x7F) << shift;
        shift += 7;
      } while ((b & 0x80) != 0);
      return unchecked((int)v);
    }

    public long ReadEncodedInt64() {
      ulong v = 0;
      int shift = 0;
      byte b;
      do {
        if (shift > 63) throw new InvalidDataException();
        b = ReadByte();
        v |= (ulong)(b & 0x7F) << shift;
        shift += 7;
      } while ((b & 0x80) != 0);
      return unchecked((long)v);
    }
  }
}
