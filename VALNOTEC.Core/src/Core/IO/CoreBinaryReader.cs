using System;
using System.Collections.Generic;
using System.IO;
using VALNOTEC.Core.Collections;

namespace VALNOTEC.Core.IO {
  /// <summary>
  /// Reader for <see cref="CoreBinaryWriter"/> format.
  /// </summary>
  public class CoreBinaryReader : CoreBinaryEncoder {

    private RawBinaryReader rawReader;

    /// <summary>
    /// Creates a new <see cref="CoreBinaryReader"/>.
    /// </summary>
    /// <param name="stream">Wrapped stream.</param>
    public CoreBinaryReader(Stream stream) : this(stream, true) { }

    /// <summary>
    /// Creates a new <see cref="CoreBinaryReader"/>.
    /// </summary>
    /// <param name="stream">Wrapped stream.</param>
    public CoreBinaryReader(Stream stream, bool takeOwnership) {
      rawReader = new RawBinaryReader(stream, takeOwnership);
    }

    protected override void CloseCore() {
      DisposeHelper.Dispose(ref rawReader);
    }

    public sealed override bool IsOpen {
      get { return rawReader != null; }
    }

    public sealed override Stream Stream {
      get { if (rawReader == null) return null; return rawReader.Stream; }
    }

    public RawBinaryReader Raw {
      get { return rawReader; }
    }

    #region utils

    protected Exception InvalidDataException() {
      return new InvalidDataException();
    }

    #endregion

    #region value reader

    /// <summary>
    /// Every value starts with one tag byte; a tag of 0 means null for the nullable, string, type,
    /// array and dynamic readers.
    /// </summary>
    protected TokenInfo ReadTokenInfo() {
      return (TokenInfo)rawReader.ReadByte();
    }

    /// <summary>
    /// A tag equal to the type tag with bit 0x20 set refers to an earlier value by its index in the
    /// table, so no value bytes follow. For example, a type tag of 0x04 becomes 0x24.
    /// </summary>
    protected bool ReadDictionaryEntry<T>(TokenInfo tokenInfo, ref DequeBuffer<T> table, TokenInfo tokenType, ref T value) {
      if ((byte)tokenInfo != ((byte)tokenType | 0x20)) return false;
      else {
        value = table[rawReader.ReadEncodedInt32()];
        return true;
      }
    }

    /// <summary>
    /// The bare type tag stands for false and 0x81 stands for true, so a boolean never carries a
    /// payload byte.
    /// </summary>
    private bool ReadBoolean(TokenInfo tokenInfo) {
      if (tokenInfo == TokenInfo.Boolean) return false;
      if (tokenInfo == (TokenInfo)0x81) return true;
      throw InvalidDataException();
    }

    /// <summary>
    /// Reads a boolean value.
    /// </summary>
    public bool ReadBoolean() {
      return ReadBoolean(ReadTokenInfo());
    }

    public void Read(out bool value) { value = ReadBoolean(); }

    /// <summary>
    /// Reads a nullable boolean value.
    /// </summary>
    private bool? ReadNBoolean(TokenInfo tokenInfo) {
      if ((byte)tokenInfo == 0x0) return null;
      else return ReadBoolean(tokenInfo);
    }

    /// <summary>
    /// Reads a nullable boolean value.
    /// </summary>
    public bool? ReadNBoolean() {
      return ReadNBoolean(ReadTokenInfo());
    }

    public void Read(out bool? value) { value = ReadNBoolean(); }

    /// <summary>
    /// Reads a byte value.
    /// </summary>
    private byte ReadByte(TokenInfo tokenInfo) {
      // The bare type tag encodes zero with no payload, while 0x82 is followed by one raw byte.
      if (tokenInfo == TokenInfo.Byte) return (byte)0L;
      if (tokenInfo == (TokenInfo)0x82) return rawReader.ReadByte();
      throw InvalidDataException();
    }

    /// <summary>
    /// Reads a byte value.
    /// </summary>
    public byte ReadByte() {
      return ReadByte(ReadTokenInfo());
    }

    public void Read(out byte value) { value = ReadByte(); }

    /// <summary>
    /// Reads a nullable byte value.
    /// </summary>
    private byte? ReadNByte(TokenInfo tokenInfo) {
      if ((byte)tokenInfo == 0x0) return null;
      else return ReadByte(tokenInfo);
    }

    /// <summary>
    /// Reads a nullable byte value.
    /// </summary>
    public byte? ReadNByte() {
      return ReadNByte(ReadTokenInfo());
    }

    public void Read(out byte? value) { value = ReadNByte(); }

    /// <summary>
    /// Reads a 2 byte signed integer value.
    /// </summary>
    private Int16 ReadInt16(TokenInfo tokenInfo) {
      // 0x83 is followed by a variable-length value. 0xC3 stores the bitwise complement, so small
      // negative numbers stay short; for example, -1 is written as ~(-1) = 0.
      if (tokenInfo == TokenInfo.Int16) return (Int16)0L;
      if (tokenInfo == (TokenInfo)0x83) return rawReader.ReadEncodedInt16();
      if (tokenInfo == (TokenInfo)0xC3) return (Int16)~rawReader.ReadEncodedInt16();
      throw InvalidDataException();
    }

    /// <summary>
    /// Reads a 2 byte signed integer value.
    /// </summary>
    public Int16 ReadInt16() {
      return ReadInt16(ReadTokenInfo());
    }

    public void Read(out Int16 value) { value = ReadInt16(); }

    /// <summary>
    /// Reads a 2 byte signed integer nullable value.
    /// </summary>
    private Int16? ReadNInt16(TokenInfo tokenInfo) {
      if ((byte)tokenInfo == 0x0) return null;
      else return ReadInt16(tokenInfo);
    }

    /// <summary>
    /// Reads a 2 byte signed integer nullable value.
    /// </summary>
    public Int16? ReadNInt16() {
      return ReadNInt16(ReadTokenInfo());
    }

    public void Read(out Int16? value) { value = ReadNInt16(); }

    /// <summary>
    /// Reads a 4 byte signed integer value.
    /// </summary>
    private Int32 ReadInt32(TokenInfo tokenInfo) {
      // The same three forms as Int16 apply: zero, a plain variable-length value, or a
      // complemented one for negatives.
      if (tokenInfo == TokenInfo.Int32) return (Int32)0L;
      if (tokenInfo == (TokenInfo)0x84) return rawReader.ReadEncodedInt32();
      if (tokenInfo == (TokenInfo)0xC4) return ~rawReader.ReadEncodedInt32();
      throw InvalidDataException();
    }

    /// <summary>
    /// Reads a 4 byte signed integer value.
    /// </summary>
    public Int32 ReadInt32() {
      return ReadInt32(ReadTokenInfo());
    }

    public void Read(out Int32 value) { value = ReadInt32(); }

    /// <summary>
    /// Reads a 4 byte signed integer nullable value.
    /// </summary>
    private Int32? ReadNInt32(TokenInfo tokenInfo) {
      if ((byte)tokenInfo == 0x0) return null;
      else return ReadInt32(tokenInfo);
    }

    /// <summary>
    /// Reads a 4 byte signed integer nullable value.
    /// </summary>
    public Int32? ReadNInt32() {
      return ReadNInt32(ReadTokenInfo());
    }

    public void Read(out Int32? value) { value = ReadNInt32(); }

    /// <summary>
    /// Reads a 8 byte signed integer value.
    /// </summary>
    private Int64 ReadInt64(TokenInfo tokenInfo) {
      // The same three forms as Int16 apply, over 64 bits.
      if (tokenInfo == TokenInfo.Int64) return 0L;
      if (tokenInfo == (TokenInfo)0x85) return rawReader.ReadEncodedInt64();
      if (tokenInfo == (TokenInfo)0xC5) return ~rawReader.ReadEncodedInt64();
      throw InvalidDataException();
    }

    /// <summary>
    /// Reads a 8 byte signed integer value.
    /// </summary>
    public Int64 ReadInt64() {
      return ReadInt64(ReadTokenInfo());
    }

    public void Read(out Int64 value) { value = ReadInt64(); }

    /// <summary>
    /// Reads a 8 byte signed integer nullable value.
    /// </summary>
    private Int64? ReadNInt64(TokenInfo tokenInfo) {
      if ((byte)tokenInfo == 0x0) return null;
      else return ReadInt64(tokenInfo);
    }

    /// <summary>
    /// Reads a 8 byte signed integer nullable value.
    /// </summary>
    public Int64? ReadNInt64() {
      return ReadNInt64(ReadTokenInfo());
    }

    public void Read(out Int64? value) { value = ReadNInt64(); }

    /// <summary>
    /// Reads a 4 byte floating point value.
    /// </summary>
    protected Single ReadSingle(TokenInfo tokenInfo) {
      // The bare tag means 0.0 with no payload. Any other tag is checked by the virtual ReadCore,
      // so subclasses can add their own encodings.
      Single value = 0;
      if (tokenInfo != TokenInfo.Single) ReadCore(tokenInfo, ref value);
      return value;
    }


    /// <summary>
    /// A derived override must consume exactly the bytes its tag implies, or every later read in
    /// the stream will be misaligned.
    /// </summary>
    protected virtual void ReadCore(TokenInfo tokenInfo, ref Single value) {
      if (tokenInfo != (TokenInfo)0x86) throw InvalidDataException();
      rawReader.Read(out value);
    }

    /// <summary>
    /// Reads a 4 byte floating point value
    /// </summary>
    public Single ReadSingle() {
      return ReadSingle(ReadTokenInfo());
    }

    public void Read(out Single value) { value = ReadSingle(); }

    /// <summary>
    /// Reads a 4 byte floating point nullable value.
    /// </summary>
    private Single? ReadNSingle(TokenInfo tokenInfo) {
      if ((byte)tokenInfo == 0x0) return null;
      return ReadSingle(tokenInfo);
    }

    /// <summary>
    /// Reads a 4 byte floating point nullable value.
    /// </summary>
    public Single? ReadNSingle() {
      return ReadNSingle(ReadTokenInfo());
    }

    public void Read(out Single? value) { value = ReadNSingle(); }

    /// <summary>
    /// Reads a 8 byte floating point.
    /// </summary>
    protected Double ReadDouble(TokenInfo tokenInfo) {
      // The bare tag means 0.0 with no payload. Other tags are handled by the overridable
      // ReadCore.
      Double value = 0;
      if (tokenInfo != TokenInfo.Double) ReadCore(tokenInfo, ref value);
      return value;
    }


    protected virtual void ReadCore(TokenInfo tokenInfo, ref Double value) {
      if (tokenInfo != (TokenInfo)0x87) throw InvalidDataException();
      rawReader.Read(out value);
    }

    /// <summary>
    /// Reads a 8 byte floating point value.
    /// </summary>
    public Double ReadDouble() {
      return ReadDouble(ReadTokenInfo());
    }

    public void Read(out Double value) { value = ReadDouble(); }

    /// <summary>
    /// Reads a 8 byte floating point nullable value.
    /// </summary>
    private Double? ReadNDouble(TokenInfo tokenInfo) {
      if ((byte)tokenInfo == 0x0) return null;
      return ReadDouble(tokenInfo);
    }

    /// <summary>
    /// Reads a 8 byte floating point nullable value.
    /// </summary>
    public Double? ReadNDouble() {
      return ReadNDouble(ReadTokenInfo());
    }

    public void Read(out Double? value) { value = ReadNDouble(); }

    /// <summary>
    /// Reads a 16 byte decimal.
    /// </summary>
    protected Decimal ReadDecimal(TokenInfo tokenInfo) {
      // The bare tag means 0m with no payload.
      Decimal value = 0;
      if (tokenInfo != TokenInfo.Decimal) ReadCore(tokenInfo, ref value);
      return value;
    }


    protected virtual void ReadCore(TokenInfo tokenInfo, ref Decimal value) {
      if (tokenInfo != (TokenInfo)0x88) throw InvalidDataException();
      rawReader.Read(out value);
    }

    /// <summary>
    /// Reads a 16 byte decimal value.
    /// </summary>
    public Decimal ReadDecimal() {
      return ReadDecimal(ReadTokenInfo());
    }

    public void Read(out Decimal value) { value = ReadDecimal(); }

    /// <summary>
    /// Reads a 16 byte decimal nullable value.
    /// </summary>
    private Decimal? ReadNDecimal(TokenInfo tokenInfo) {
      if ((byte)tokenInfo == 0x0) return null;
      return ReadDecimal(tokenInfo);
    }

    /// <summary>
    /// Reads a 16 byte decimal nullable value.
    /// </summary>
    public Decimal? ReadNDecimal() {
      return ReadNDecimal(ReadTokenInfo());
    }

    public void Read(out Decimal? value) { value = ReadNDecimal(); }

    /// <summary>
    /// Reads a 8 byte date time.
    /// </summary>
    protected DateTime ReadDateTime(TokenInfo tokenInfo) {
      // The bare tag means default(DateTime) with no payload.
      DateTime value = new DateTime();
      if (tokenInfo != TokenInfo.DateTime) ReadCore(tokenInfo, ref value);
      return value;
    }


    protected virtual void ReadCore(TokenInfo tokenInfo, ref DateTime value) {
      if (tokenInfo != (TokenInfo)0x89) throw InvalidDataException();
      rawReader.Read(out value);
    }

    /// <summary>
    /// Reads a 8 byte date time value.
    /// </summary>
    public DateTime ReadDateTime() {
      return ReadDateTime(ReadTokenInfo());
    }

    public void Read(out DateTime value) { value = ReadDateTime(); }

    /// <summary>
    /// Reads a 8 byte date time nullable value.
    /// </summary>
    private DateTime? ReadNDateTime(TokenInfo tokenInfo) {
      if ((byte)tokenInfo == 0x0) return null;
      return ReadDateTime(tokenInfo);
    }

    /// <summary>
    /// Reads a 8 byte date time nullable value.
    /// </summary>
    public DateTime? ReadNDateTime() {
      return ReadNDateTime(ReadTokenInfo());
    }

    public void Read(out DateTime? value) { value = ReadNDateTime(); }

    /// <summary>
    /// Reads a Guid value.
    /// </summary>
    protected Guid ReadGuid(TokenInfo tokenInfo) {
      // The bare tag means Guid.Empty with no payload.
      Guid value = new Guid();
      if (tokenInfo != TokenInfo.Guid) ReadCore(tokenInfo, ref value);
      return value;
    }


    protected virtual void ReadCore(TokenInfo tokenInfo, ref Guid value) {
      if (tokenInfo != (TokenInfo)0x8A) throw InvalidDataException();
      rawReader.Read(out value);
    }

    /// <summary>
    /// Reads a Guid value.
    /// </summary>
    public Guid ReadGuid() {
      return ReadGuid(ReadTokenInfo());
    }

    public void Read(out Guid value) { value = ReadGuid(); }

    /// <summary>
    /// Reads a Guid nullable value.
    /// </summary>
    private Guid? ReadNGuid(TokenInfo tokenInfo) {
      if ((byte)tokenInfo == 0x0) return null;
      return ReadGuid(tokenInfo);
    }

    /// <summary>
    /// Reads a Guid nullable value.
    /// </summary>
    public Guid? ReadNGuid() {
      return ReadNGuid(ReadTokenInfo());
    }

    public void Read(out Guid? value) { value = ReadNGuid(); }

    /// <summary>
    /// Reads a string.
    /// </summary>
    protected String ReadString(TokenInfo tokenInfo) {
      // Null and empty are kept apart: tag 0 gives null, and the bare String tag gives an empty
      // string with no length.
      if ((byte)tokenInfo == 0x0) return null;
      String value = string.Empty;
      if (tokenInfo != TokenInfo.String) ReadCore(tokenInfo, ref value);
      return value;
    }


    protected virtual void ReadCore(TokenInfo tokenInfo, ref String value) {
      if (tokenInfo != (TokenInfo)0x8B) throw InvalidDataException();
      rawReader.Read(out value);
    }

    /// <summary>
    /// Reads a string.
    /// </summary>
    public string ReadString() {
      return ReadString(ReadTokenInfo());
    }

    public void Read(out String value) { value = ReadString(); }

    /// <summary>
    /// Reads a Type.
    /// </summary>
    protected Type ReadType(TokenInfo tokenInfo) {
      if ((byte)tokenInfo == 0x0) return null;
      return ReadTypeCore(tokenInfo);
    }


    /// <summary>
    /// The type name is read as a full tagged string. A name that does not resolve in the current
    /// runtime is rejected instead of being returned as null.
    /// </summary>
    protected virtual Type ReadTypeCore(TokenInfo tokenInfo) {
      if (tokenInfo != TokenInfo.Type) throw InvalidDataException();
      var type = Type.GetType(ReadString());
      if (type == null) throw InvalidDataException();
      return type;
    }

    /// <summary>
    /// Reads a Type.
    /// </summary>
    public Type ReadType() {
      return ReadType(ReadTokenInfo());
    }

    public void Read(out Type value) { value = ReadType(); }

    /// <summary>
    /// Reads a dynamic value.
    /// </summary>
    public object ReadValue() {
      TokenInfo tokenInfo = ReadTokenInfo();

      // Tag 0 is checked before masking, because masking alone could map other tags onto Null.
      if ((byte)tokenInfo == 0x0) return null;

      // Masking removes the flag bits, so each variant of a type, such as 0x84 and 0xC4, reaches
      // the same typed reader, which then validates the full tag.
      switch (tokenInfo & TokenInfo.TokenTypeMask) {
        case TokenInfo.Null: return null;
        case TokenInfo.Boolean: return ReadBoolean(tokenInfo);
        case TokenInfo.Byte: return ReadByte(tokenInfo);
        case TokenInfo.Int16: return ReadInt16(tokenInfo);
        case TokenInfo.Int32: return ReadInt32(tokenInfo);
        case TokenInfo.Int64: return ReadInt64(tokenInfo);
        case TokenInfo.Single: return ReadSingle(tokenInfo);
        case TokenInfo.Double: return ReadDouble(tokenInfo);
        case TokenInfo.Decimal: return ReadDecimal(tokenInfo);
        case TokenInfo.DateTime: return ReadDateTime(tokenInfo);
        case TokenInfo.Guid: return ReadGuid(tokenInfo);
        case TokenInfo.String: return ReadString(tokenInfo);
        default: throw InvalidDataException();
      }
    }

    /// <summary>
    /// Reads a single dimensioanl array.
    /// </summary>
    protected T[] ReadArray<T>(TokenInfo tokenInfo, OutAction<T> itemReader) {
      if ((byte)tokenInfo == 0x0) return null;
      // The KnownTypeList tag stands for an empty array with no count, and the shared empty
      // instance is returned.
      if (tokenInfo == TokenInfo.KnownTypeList) return Array<T>.Empty;
      if (tokenInfo != (TokenInfo)0x8E) throw InvalidDataException();

      // The count comes from the data. A negative count is rejected, and each element is read
      // through itemReader as its own tagged value.
      var count = Raw.ReadEncodedInt32();
      if (count < 0) throw InvalidDataException();
      var values = new List<T>();
      for (int i = 0; i < count; i++) {
        T item;
        itemReader(out item);
        values.Add(item);
      }
      return values.ToArray();
    }

    /// <summary>
    /// Reads a single dimensioanl array.
    /// </summary>
    public T[] ReadArray<T>(OutAction<T> itemReader) {
      return ReadArray(ReadTokenInfo(), itemReader);
    }

    /// <summary>
    /// Reads a single dimensioanl array.
    /// </summary>
    public void Read<T>(out T[] value, OutAction<T> itemReader) {
      value = ReadArray(ReadTokenInfo(), itemReader);
    }

    public void Read(out Boolean[] value) { Read(out value, Read); }

    public void Read(out Boolean?[] value) { Read(out value, Read); }

    public void Read(out Byte[] value) { Read(out value, Read); }

    public void Read(out Byte?[] value) { Read(out value, Read); }

    public void Read(out Int16[] value) { Read(out value, Read); }

    public void Read(out Int16?[] value) { Read(out value, Read); }

    public void Read(out Int32[] value) { Read(out value, Read); }

    public void Read(out Int32?[] value) { Read(out value, Read); }

    public void Read(out Int64[] value) { Read(out value, Read); }

    public void Read(out Int64?[] value) { Read(out value, Read); }

    public void Read(out Single[] value) { Read(out value, Read); }

    public void Read(out Single?[] value) { Read(out value, Read); }

    public void Read(out Double[] value) { Read(out value, Read); }

    public void Read(out Double?[] value) { Read(out value, Read); }

    public void Read(out Decimal[] value) { Read(out value, Read); }

    public void Read(out Decimal?[] value) { Read(out value, Read); }

    public void Read(out DateTime[] value) { Read(out value, Read); }

    public void Read(out DateTime?[] value) { Read(out value, Read); }

    public void Read(out Guid[] value) { Read(out value, Read); }

    public void Read(out Guid?[] value) { Read(out value, Read); }

    public void Read(out String[] value) { Read(out value, Read); }

    #endregion

  }
}
