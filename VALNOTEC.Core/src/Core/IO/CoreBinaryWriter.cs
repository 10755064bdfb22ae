/*
 * Encodes typed values into a tagged binary stream, where each value starts with one token byte
 * made of a TokenInfo type plus flags and may be followed by a payload written through a
 * RawBinaryWriter. A zero, default or empty value is written as the bare type token with no
 * payload, and a null becomes TokenInfo.Null. Nullable overloads, list overloads and WriteValue
 * all end in the scalar Write methods. For float, double, decimal, DateTime, Guid, string and
 * Type, any non-default value goes through a protected virtual WriteCore, so a subclass can change
 * only the payload encoding. The raw writer is created in the constructor and handed to
 * DisposeHelper in CloseCore.
 */
using VALNOTEC.Core.Collections;
using System;
using System.Collections.Generic;
using System.IO;

namespace VALNOTEC.Core.IO
{
    public class CoreBinaryWriter : CoreBinaryEncoder
    {
        /// <summary>
        /// Holds the writer's only state; IsOpen, Stream and Flush treat null as closed, but the
        /// Write methods use it without a null check, so they must only be called while it is set.
        /// </summary>
        private RawBinaryWriter rawWriter;

        /// <summary>
        /// Passes true for takeOwnership, which is handed on unchanged to RawBinaryWriter.
        /// </summary>
        public CoreBinaryWriter(Stream stream)
            : this(stream, true)
        {
        }

        public CoreBinaryWriter(Stream stream, bool takeOwnership)
        {
            rawWriter = new RawBinaryWriter(stream, takeOwnership);
        }
        /// <summary>
        /// Passes the field by reference so DisposeHelper can act on the field itself rather than
        /// on a copy of the reference.
        /// </summary>
        protected override void CloseCore()
        {
            DisposeHelper.Dispose(ref rawWriter);
        }
        public sealed override bool IsOpen
        {
            get { return rawWriter != null; }
        }
        public sealed override Stream Stream
        {
            get
            {
                return rawWriter == null ? null : rawWriter.Stream;
            }
        }
        public RawBinaryWriter Raw
        {
            get
            {
                return rawWriter;
            }
        }
        /// <summary>
        /// Does nothing once the raw writer field is null, so it is harmless to call after close.
        /// </summary>
        public virtual void Flush()
        {
            if (rawWriter != null)
                rawWriter.Flush();
        }
        /// <summary>
        /// The cast keeps only the low eight bits, so every type-and-flag combination passed here
        /// must fit in a single byte.
        /// </summary>
        protected void WriteTokenInfo(TokenInfo tokenInfo)
        {
            rawWriter.Write((byte)tokenInfo);
        }

        /// <summary>
        /// If table.Put returns true, nothing is written and the method returns false, leaving the
        /// caller to write the value itself. Otherwise it writes the type token with FlagIndex,
        /// then the encoded index from Put, and returns true.
        /// </summary>
        protected bool WriteDictionaryEntry<T>(ref SetBuffer<T> table, TokenInfo tokenType, T value)
        {
            int index;
            if (table.Put(value, out index))
                return false;
            WriteTokenInfo(tokenType | TokenInfo.FlagIndex);
            rawWriter.WriteEncoded(index);
            return true;
        }

        public void Write(bool value)
        {
            // No payload follows either way: true is the token with FlagPrimaryValue, false is the
            // bare token.
            WriteTokenInfo(value ? TokenInfo.Boolean | TokenInfo.FlagPrimaryValue : TokenInfo.Boolean);
        }
        /// <summary>
        /// Like every nullable overload here, a missing value becomes the Null token and a present
        /// one is passed to the non-nullable Write, so the type token is only written for a present
        /// value.
        /// </summary>
        public void Write(bool? value)
        {
            if (!value.HasValue)
            {
                WriteTokenInfo(TokenInfo.Null);
                return;
            }
            Write(value.Value);
        }
        public void Write(byte value)
        {
            // A zero byte costs one token byte; 5 costs two, the flagged token and then the byte
            // 5.
            if (value == 0)
            {
                WriteTokenInfo(TokenInfo.Byte);
            }
            else
            {
                WriteTokenInfo(TokenInfo.Byte | TokenInfo.FlagPrimaryValue);
                rawWriter.Write(value);
            }
        }
        public void Write(byte? value)
        {
            if (!value.HasValue)
            {
                WriteTokenInfo(TokenInfo.Null);
                return;
            }
            Write(value.Value);
        }
        public void Write(short value)
        {
            if (value == 0)
            {
                WriteTokenInfo(TokenInfo.Int16);
                return;
            }
            // A negative value is stored as its bitwise complement, which is never negative: -1
            // becomes 0 and -5 becomes 4. short.MinValue becomes 32767 with no overflow, unlike
            // negation. The cast is needed because ~ on a short yields an int.
            if (value < 0)
            {
                WriteTokenInfo(TokenInfo.Int16 | TokenInfo.FlagPrimaryValue | TokenInfo.FlagNegativeValue);
                rawWriter.WriteEncoded((short)~value);
                return;
            }
            WriteTokenInfo(TokenInfo.Int16 | TokenInfo.FlagPrimaryValue);
            rawWriter.WriteEncoded(value);
        }
        public void Write(short? value)
        {
            if (!value.HasValue)
            {
                WriteTokenInfo(TokenInfo.Null);
                return;
            }
            Write(value.Value);
        }
        public void Write(int value)
        {
            if (value == 0)
            {
                WriteTokenInfo(TokenInfo.Int32);
                return;
            }
            if (value < 0)
            {
                WriteTokenInfo(TokenInfo.Int32 | TokenInfo.FlagPrimaryValue | TokenInfo.FlagNegativeValue);
                // Same complement scheme: int.MinValue is written as int.MaxValue under
                // FlagNegativeValue.
                rawWriter.WriteEncoded(~value);
                return;
            }
            WriteTokenInfo(TokenInfo.Int32 | TokenInfo.FlagPrimaryValue);
            rawWriter.WriteEncoded(value);
        }
        public void Write(int? value)
        {
            if (!value.HasValue)
            {
                WriteTokenInfo(TokenInfo.Null);
                return;
            }
            Write(value.Value);
        }
        public void Write(long value)
        {
            if (value == 0)
            {
                WriteTokenInfo(TokenInfo.Int64);
                return;
            }
            if (value < 0)
            {
                WriteTokenInfo(TokenInfo.Int64 | TokenInfo.FlagPrimaryValue | TokenInfo.FlagNegativeValue);
                // For long, -1 is written as 0 and long.MinValue as long.MaxValue.
                rawWriter.WriteEncoded(~value);
                return;
            }
            WriteTokenInfo(TokenInfo.Int64 | TokenInfo.FlagPrimaryValue);
            rawWriter.WriteEncoded(value);
        }
        public void Write(long? value)
        {
            if (!value.HasValue)
            {
                WriteTokenInfo(TokenInfo.Null);
                return;
            }
            Write(value.Value);
        }
        public void Write(float value)
        {
            // Negative zero also equals 0, so it is written as the bare token and its sign is not
            // kept. NaN is not equal to 0, so it goes to WriteCore.
            if (value == 0)
            {
                WriteTokenInfo(TokenInfo.Single);
                return;
            }
            WriteCore(value);
        }
        /// <summary>
        /// A virtual hook for non-zero values only. The base writes the flagged token followed by
        /// the raw float.
        /// </summary>
        protected virtual void WriteCore(float value)
        {
            WriteTokenInfo(TokenInfo.Single | TokenInfo.FlagPrimaryValue);
            rawWriter.Write(value);
        }
        public void Write(float? value)
        {
            if (!value.HasValue)
            {
                WriteTokenInfo(TokenInfo.Null);
                return;
            }
            Write(value.Value);
        }
        public void Write(double value)
        {
            if (value == 0)
            {
                WriteTokenInfo(TokenInfo.Double);
                return;
            }
            WriteCore(value);
        }
        protected virtual void WriteCore(double value)
        {
            WriteTokenInfo(TokenInfo.Double | TokenInfo.FlagPrimaryValue);
            rawWriter.Write(value);
        }
        public void Write(double? value)
        {
            if (!value.HasValue)
            {
                WriteTokenInfo(TokenInfo.Null);
                return;
            }
            Write(value.Value);
        }
        public void Write(decimal value)
        {
            // 0.00m also equals 0, so a zero decimal is written as the bare token and its scale is
            // not kept.
            if (value == 0)
            {
                WriteTokenInfo(TokenInfo.Decimal);
                return;
            }
            WriteCore(value);
        }
        protected virtual void WriteCore(decimal value)
        {
            WriteTokenInfo(TokenInfo.Decimal | TokenInfo.FlagPrimaryValue);
            rawWriter.Write(value);
        }
        public void Write(decimal? value)
        {
            if (!value.HasValue)
            {
                WriteTokenInfo(TokenInfo.Null);
                return;
            }
            Write(value.Value);
        }
        public void Write(DateTime value)
        {
            // DateTime equality compares ticks only and ignores Kind, so a tick value of 0 gives
            // the bare token whatever its Kind.
            if (value == default(DateTime))
            {
                WriteTokenInfo(TokenInfo.DateTime);
                return;
            }
            WriteCore(value);
        }
        protected virtual void WriteCore(DateTime value)
        {
            WriteTokenInfo(TokenInfo.DateTime | TokenInfo.FlagPrimaryValue);
            rawWriter.Write(value);
        }
        public void Write(DateTime? value)
        {
            if (!value.HasValue)
            {
                WriteTokenInfo(TokenInfo.Null);
                return;
            }
            Write(value.Value);
        }
        public void Write(Guid value)
        {
            // Only the all-zero Guid takes this branch; any other Guid carries its full payload
            // through WriteCore.
            if (value == default(Guid))
            {
                WriteTokenInfo(TokenInfo.Guid);
                return;
            }
            WriteCore(value);
        }
        protected virtual void WriteCore(Guid value)
        {
            WriteTokenInfo(TokenInfo.Guid | TokenInfo.FlagPrimaryValue);
            rawWriter.Write(value);
        }
        public void Write(Guid? value)
        {
            if (!value.HasValue)
            {
                WriteTokenInfo(TokenInfo.Null);
                return;
            }
            Write(value.Value);
        }
        public void Write(string value)
        {
            if (value == null)
            {
                WriteTokenInfo(TokenInfo.Null);
                return;
            }
            // String equality compares content, so any zero-length string matches. Null and empty
            // stay distinct: the Null token versus the bare String token.
            if (value == string.Empty)
            {
                WriteTokenInfo(TokenInfo.String);
                return;
            }
            WriteCore(value);
        }
        protected virtual void WriteCore(string value)
        {
            WriteTokenInfo(TokenInfo.String | TokenInfo.FlagPrimaryValue);
            rawWriter.Write(value);
        }
        public void Write(Type value)
        {
            if (value == null)
            {
                WriteTokenInfo(TokenInfo.Null);
                return;
            }
            WriteCore(value);
        }
        /// <summary>
        /// The Type token never carries FlagPrimaryValue. The assembly-qualified name follows as a
        /// full string value with its own token, so a null name is written as Null.
        /// </summary>
        protected virtual void WriteCore(Type value)
        {
            WriteTokenInfo(TokenInfo.Type);
            Write(value.AssemblyQualifiedName);
        }

        /// <summary>
        /// Dispatches on the IConvertible type code. An enum reports the code of its underlying
        /// type, so an int-based enum is written as Int32. Codes not listed, such as SByte, UInt16,
        /// Char or DBNull, fall through to the exception.
        /// </summary>
        public void WriteValue(object value)
        {
            if (value == null)
            {
                WriteTokenInfo(TokenInfo.Null);
                return;
            }
            var c = value as IConvertible;
            if (c != null)
            {
                switch (c.GetTypeCode())
                {
                    case TypeCode.Boolean:
                        Write(c.ToBoolean(null)); 
                        return;
                    case TypeCode.Byte:
                        Write(c.ToByte(null));
                        return;
                    case TypeCode.Int16:
                        Write(c.ToInt16(null));
                        return;
                    case TypeCode.Int32:
                        Write(c.ToInt32(null));
                        return;
                    case TypeCode.Int64:
                        Write(c.ToInt64(null));
                        return;
                    case TypeCode.Single:
                        Write(c.ToSingle(null));
                        return;
                    case TypeCode.Double:
                        Write(c.ToDouble(null));
                        return;
                    case TypeCode.Decimal:
                        Write(c.ToDecimal(null));
                        return;
                    case TypeCode.DateTime:
                        Write(c.ToDateTime(null));
                        return;
                    case TypeCode.String:
                        Write(c.ToString(null));
                        return;
                    default:
                        break;
                }
            }
            else
            {
                // Guid does not implement IConvertible, so it is only recognised in this branch.
                if (value is Guid)
                {
                    Write((Guid)value);
                    return;
                }
            }
            // Reached for any IConvertible with an unlisted type code, and for any value that is
            // neither IConvertible nor a Guid.
            throw new NotSupportedException("Type " + value.GetType() + " is not supported.");
        }

        /// <summary>
        /// No element type is written at list level; each item writes its own token through
        /// itemWriter. For example, the ints [3, 0] become the flagged KnownTypeList token, encoded
        /// count 2, the flagged Int32 token with encoded 3, and a bare Int32 token.
        /// </summary>
        protected void WriteList<TList, T>(TList value, Action<T> itemWriter) where TList : IList<T>
        {
            if (value == null)
            {
                WriteTokenInfo(TokenInfo.Null);
                return;
            }
            // An empty list is the bare KnownTypeList token with no count, which keeps it distinct
            // from a null list.
            if (value.Count == 0)
            {
                WriteTokenInfo(TokenInfo.KnownTypeList);
                return;
            }
            WriteTokenInfo(TokenInfo.KnownTypeList | TokenInfo.FlagPrimaryValue);
            Raw.WriteEncoded(value.Count);
            // Items are written by index in order, so the reader sees them in list order right
            // after the count.
            for (int i = 0; i < value.Count; i++)
            {
                itemWriter(value[i]);
            }
        }

        /// <summary>
        /// Public entry point for lists of any element type; the caller supplies the per-item
        /// writer, which may be one of this class's Write overloads.
        /// </summary>
        public void Write<T>(IList<T> value, Action<T> itemWriter)
        {
            WriteList<IList<T>, T>(value, itemWriter);
        }

        /// <summary>
        /// The method group Write is bound through Action&lt;T&gt; to the scalar overload for the
        /// element type, so each item gets that overload's zero, negative and null handling.
        /// </summary>
        public void Write(IList<bool> value)
        {
            Write<bool>(value, Write);
        }
        public void Write(IList<bool?> value)
        {
            Write<bool?>(value, Write);
        }
        public void Write(IList<byte> value)
        {
            Write<byte>(value, Write);
        }
        public void Write(IList<byte?> value)
        {
            Write<byte?>(value, Write);
        }
        public void Write(IList<short> value)
        {
            Write<short>(value, Write);
        }
        public void Write(IList<short?> value)
        {
            Write<short?>(value, Write);
        }
        public void Write(IList<int> value)
        {
            Write<int>(value, Write);
        }
        public void Write(IList<long?> value)
        {
            Write<long?>(value, Write);
        }
        public void Write(IList<float> value)
        {
            Write<float>(value, Write);
        }
        public void Write(IList<float?> value)
        {
            Write<float?>(value, Write);
        }
        public void Write(IList<double> value)
        {
            Write<double>(value, Write);
        }
        public void Write(IList<double?> value)
        {
            Write<double?>(value, Write);
        }
        public void Write(IList<decimal> value)
        {
            Write<decimal>(value, Write);
        }
        public void Write(IList<decimal?> value)
        {
            Write<decimal?>(value, Write);
        }
        public void Write(IList<DateTime> value)
        {
            Write<DateTime>(value, Write);
        }
        public void Write(IList<DateTime?> value)
        {
            Write<DateTime?>(value, Write);
        }
        public void Write(IList<Guid> value)
        {
            Write<Guid>(value, Write);
        }
        public void Write(IList<Guid?> value)
        {
            Write<Guid?>(value, Write);
        }
        /// <summary>
        /// Each string item keeps its own null, empty or full encoding, so a list can mix null and
        /// empty entries.
        /// </summary>
        public void Write(IList<string> value)
        {
            Write<string>(value, Write);
        }
    }
}
