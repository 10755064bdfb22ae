/*
 * Decodes the token stream produced by DataUnitWriter and rebuilds primitive values, types, data
 * units and entity id sets. Each value kind has a table that grows in the order full values are
 * read. When ReadDictionaryEntry does not resolve a token from that table, the base reader decodes
 * the value and this reader appends it, so each table must grow exactly as the writer's matching
 * set does. A data unit is rebuilt by creating the object without running a constructor and then
 * calling its ReadContent with this reader, which calls back into these methods. Reads must follow
 * the same order of calls the writer used.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using VALNOTEC.Core;
using VALNOTEC.Core.Collections;
using VALNOTEC.Core.IO;

namespace VALNOTEC.ProPricer.Data.Core
{
    public sealed partial class DataUnitReader : CoreBinaryReader
    {
        /// <summary>
        /// One table per value kind, each starting empty. Entries are added in the order values
        /// first appear in full in the stream, and each table is passed by ref to
        /// ReadDictionaryEntry for lookups.
        /// </summary>
        DequeBuffer<double>   doubleTable = new DequeBuffer<double>(0);
        DequeBuffer<decimal>  decimalTable = new DequeBuffer<decimal>(0);
        DequeBuffer<DateTime> dateTable = new DequeBuffer<DateTime>(0);
        DequeBuffer<Guid>     guidTable = new DequeBuffer<Guid>(0);
        DequeBuffer<string>   stringTable = new DequeBuffer<string>(0);
        DequeBuffer<Type>     typeTable = new DequeBuffer<Type>(0);

        // Token types of the data unit stream: the value tokens of the base encoder, a data unit
        // (KnownType), and an entity id set written once and later referenced by index (it is
        // written in full as a list, KnownTypeList).
        private const TokenInfo NullToken = TokenInfo.Null;
        private const TokenInfo DoubleToken = TokenInfo.Double;
        private const TokenInfo DecimalToken = TokenInfo.Decimal;
        private const TokenInfo DateTimeToken = TokenInfo.DateTime;
        private const TokenInfo GuidToken = TokenInfo.Guid;
        private const TokenInfo StringToken = TokenInfo.String;
        private const TokenInfo TypeToken = TokenInfo.Type;
        private const TokenInfo DataUnitToken = TokenInfo.KnownType;
        private const TokenInfo EntityIdCombinationToken = TokenInfo.KnownTypeList;

        internal DataUnitReader(Stream stream) : base(stream)
        { }
        /// <summary>
        /// Reads the byte array that DataUnitWriter.Save stores under the same name in the
        /// SerializationInfo.
        /// </summary>
        internal DataUnitReader(SerializationInfo info, string name) : base(new MemoryStream((byte[])info.GetValue(name, typeof(byte[]))))
        { }

        //#####################################################################
        protected override void ReadCore(TokenInfo tokenInfo, ref double value)
        {
            if (!ReadDictionaryEntry(tokenInfo, ref doubleTable, DoubleToken, ref value))
            {
                // Only a value decoded in full is added, so table positions follow first
                // occurrences in the stream.
                base.ReadCore(tokenInfo, ref value);
                this.doubleTable.Add(value);
            }
        }

        protected override void ReadCore(TokenInfo tokenInfo, ref decimal value)
        {
            if (!ReadDictionaryEntry(tokenInfo, ref decimalTable, DecimalToken, ref value))
            {
                base.ReadCore(tokenInfo, ref value);
                this.decimalTable.Add(value);
            }
        }

        protected override void ReadCore(TokenInfo tokenInfo, ref DateTime value)
        {
            if (!ReadDictionaryEntry(tokenInfo, ref dateTable, DateTimeToken, ref value))
            {
                base.ReadCore(tokenInfo, ref value);
                this.dateTable.Add(value);
            }
        }

        protected override void ReadCore(TokenInfo tokenInfo, ref Guid value)
        {
            if (!ReadDictionaryEntry(tokenInfo, ref guidTable, GuidToken, ref value))
            {
                base.ReadCore(tokenInfo, ref value);
                this.guidTable.Add(value);
            }
        }

        protected override void ReadCore(TokenInfo tokenInfo, ref string value)
        {
            if (!ReadDictionaryEntry(tokenInfo, ref stringTable, StringToken, ref value))
            {
                base.ReadCore(tokenInfo, ref value);
                // Mirrors the writer, which sends strings over 256 characters through the base
                // encoder without a table entry. A 300-character string is therefore never added
                // here, and adding it would shift every later table position.
                if (value.Length <= 256)
                    this.stringTable.Add(value);
            }
        }

        protected override Type ReadTypeCore(TokenInfo tokenInfo)
        {
            Type value = null;
            // value starts as null so that it has a defined value before it is passed by ref.
            if (!ReadDictionaryEntry(tokenInfo, ref typeTable, TypeToken, ref value))
            {
                value = base.ReadTypeCore(tokenInfo);
                this.typeTable.Add(value);
            }
            return value;
        }

        internal void ReadBaseUnit<T>(out T value) where T : class, IDataUnit
        {
            // The concrete type is read first and is null for a null unit, so a derived class can
            // be rebuilt where T is a base type.
            var type = ReadType();
            if (type == null)
                value = null;
            else
            {
                // The object is created without running any constructor, so ReadContent must set
                // all of its state.
                value = (T)FormatterServices.GetUninitializedObject(type);
                value.ReadContent(this);
            }
        }

        internal void ReadUnit<T>(out T value) where T : IDataUnit
        {
            value = default(T);
            TokenInfo tokenInfo = ReadTokenInfo();
            // The null token is accepted only when T is a reference type, where default(T) is
            // null. For a value type default(T) is not null, so a null token falls through to the
            // check below and throws.
            if (!(value == null && tokenInfo == NullToken))
            {
                if (tokenInfo != DataUnitToken)
                    throw InvalidDataException();
                value = default(T);
                // A value type is filled in place from its default value. A reference type gets an
                // uninitialized instance of exactly typeof(T), never a derived type.
                if (value == null)
                    value = (T)FormatterServices.GetUninitializedObject(typeof(T));
                value.ReadContent(this);
            }
        }

        internal void ReadUnit<T>(out T? value) where T : struct, IDataUnit
        {
            TokenInfo tokenInfo = ReadTokenInfo();
            if (tokenInfo == NullToken)
                value = default(T?);
            else if (tokenInfo == DataUnitToken)
            {
                // The struct starts as its default and ReadContent fills it before it is wrapped
                // in the nullable.
                T child = default(T);
                child.ReadContent(this);
                value = child;
            }
            else
                throw InvalidDataException();
        }

        //#####################################################################
        void Read<T>(TokenInfo tokenInfo, out DequeBuffer<T> value, OutAction<T> itemReader)
        {
            // The array read back is handed over to the list.
            value = new DequeBuffer<T>(ReadArray(tokenInfo, itemReader), takeOwnership: true);
        }

        internal void Read<T>(out DequeBuffer<T> value, OutAction<T> itemReader)
        {
            Read(ReadTokenInfo(), out value, itemReader);
        }

        internal void Read<T>(out DataContainer<T> value) where T : IDataUnit
        {
            DataUnitSerializer.Read(this, out value.Items);
        }

        internal void Read(out EntityId value)
        {
            value = (EntityId)ReadGuid();
        }

        internal void Read(out EntityId? value)
        {
            Guid? child = ReadNGuid();
            if (!child.HasValue)
                value = null;
            else
                value = (EntityId)child.GetValueOrDefault();
        }

        //#####################################################################
        void Read(TokenInfo tokenInfo, out DataContainer<EntityId> value)
        {
            // Passes Read(out EntityId) as the item reader, so each element is read as a Guid.
            Read(tokenInfo, out value.Items, Read);
        }

        internal void Read(out DataContainer<EntityId> value)
        {
            Read(ReadTokenInfo(), out value);
        }

        private struct EntityIdCombinationReader
        {
            /// <summary>
            /// Starts as the default buffer. Sets are added in the order they first appear in full,
            /// matching the writer's set.
            /// </summary>
            DequeBuffer<DataContainer<EntityId>> table;
           
            //#################################################################
            public void Read(DataUnitReader reader, out DataContainer<EntityId> value)
            {
                value = default(DataContainer<EntityId>);
                // The token is read before the dictionary check and then handed to the
                // token-taking Read overload, so it is not read twice.
                var tokenInfo = reader.ReadTokenInfo();
                if (!reader.ReadDictionaryEntry(tokenInfo, ref this.table, EntityIdCombinationToken, ref value))
                {
                    reader.Read(tokenInfo, out value);
                    // Empty sets are not added, matching the writer, which never looks up empty
                    // sets in its table.
                    if (value.Count != 0)
                        this.table.Add(value);
                }
            }
        }

        /// <summary>
        /// Each container kind has its own reader and table, so table positions are counted per
        /// kind. These fields are mutable structs and are not readonly. Calling Read on the field
        /// updates its table in place, whereas calling it on a copy would lose the additions.
        /// </summary>
        EntityIdCombinationReader accessTagsReader;
        internal void Read(out AccessTagDataContainer value)
        {
            this.accessTagsReader.Read(this, out value.Data);
        }

        EntityIdCombinationReader prpResourceFieldsReader;
        internal void Read(out PrpResourceFieldDataContainer value)
        {
            this.prpResourceFieldsReader.Read(this, out value.Data);
        }

        EntityIdCombinationReader resourceFieldsReader;
        internal void Read(out ResourceFieldDataContainer value)
        {
            this.resourceFieldsReader.Read(this, out value.Data);
        }
    }
}
