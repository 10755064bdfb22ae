/*
 * Encodes data units and their values into a binary token stream that DataUnitReader reads back.
 * Doubles, decimals, dates, Guids, short strings, types and non-empty entity id sets go through
 * WriteDictionaryEntry with a per-kind set, and when that call returns false the base encoder
 * writes the value in full. A data unit is written as a token or type, followed by the output of
 * its WriteContent, which calls back into these methods. Save copies the buffered bytes into a
 * SerializationInfo and works only for a writer built with the parameterless constructor.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using VALNOTEC.Core;
using VALNOTEC.Core.Collections;
using VALNOTEC.Core.IO;

namespace VALNOTEC.ProPricer.Data.Core
{
    public sealed class DataUnitWriter : CoreBinaryWriter
    {
        /// <summary>
        /// Per-kind sets of values already written. Each starts empty and is passed by ref to
        /// WriteDictionaryEntry.
        /// </summary>
        SetBuffer<Double>   doubleTable     = new SetBuffer<Double>(0);
        SetBuffer<Decimal>  decimalTable    = new SetBuffer<Decimal>(0);
        SetBuffer<DateTime> dateTable       = new SetBuffer<DateTime>(0);
        SetBuffer<Guid>     guidTable       = new SetBuffer<Guid>(0);
        SetBuffer<String>   stringTable     = new SetBuffer<String>(0);
        SetBuffer<Type>     typeTable       = new SetBuffer<Type>(0);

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

        internal DataUnitWriter() : base(new MemoryStream())
        { }
        /// <summary>
        /// The writer takes ownership of the supplied stream.
        /// </summary>
        internal DataUnitWriter(Stream stream) : base(stream, takeOwnership: true)
        { }

        //#####################################################################
        internal void Save(SerializationInfo info, string name)
        {
            // The cast holds only when the writer was built over its own MemoryStream. ToArray
            // copies the whole buffer whatever the current position is.
            var buffer = ((MemoryStream)this.Stream).ToArray();
            info.AddValue(name, buffer);
        }

        //#####################################################################
        protected override void WriteCore(double value)
        {
            if (!WriteDictionaryEntry(ref doubleTable, DoubleToken, value))
                base.WriteCore(value);
        }

        protected override void WriteCore(decimal value)
        {
            if (!WriteDictionaryEntry(ref decimalTable, DecimalToken, value))
                base.WriteCore(value);
        }

        protected override void WriteCore(DateTime value)
        {
            if (!WriteDictionaryEntry(ref dateTable, DateTimeToken, value))
                base.WriteCore(value);
        }

        protected override void WriteCore(Guid value)
        {
            if (!WriteDictionaryEntry(ref guidTable, GuidToken, value))
                base.WriteCore(value);
        }

        protected override void WriteCore(string value)
        {
            // Strings over 256 characters skip the table and are always written in full, as the
            // reader expects.
            if (value.Length > 256 || !WriteDictionaryEntry(ref stringTable, StringToken, value))
                base.WriteCore(value);
        }

        protected override void WriteCore(Type value)
        {
            if (!WriteDictionaryEntry(ref typeTable, TypeToken, value))
                base.WriteCore(value);
        }

        internal void WriteBaseUnit<T>(T value) where T : class, IDataUnit
        {
            // A null unit is written as a null Type, which the reader turns back into null.
            if (value == null)
                Write(default(Type));
            else
            {
                // The runtime type is written rather than T, so a derived instance is rebuilt as
                // itself.
                Write(value.GetType());
                value.WriteContent(this);
            }
        }

        internal void WriteUnit<T>(T value) where T : IDataUnit
        {
            // For a value type T this test is always false, so a data unit token is always
            // written.
            if (value == null)
                WriteTokenInfo(NullToken);
            else
            {
                WriteTokenInfo(DataUnitToken);
                value.WriteContent(this);
            }
        }

        internal void WriteUnit<T>(T? value) where T : struct, IDataUnit
        {
            if (!value.HasValue)
                WriteTokenInfo(NullToken);
            else
                WriteUnit(value.GetValueOrDefault());
        }

        internal void Write<T>(DequeBuffer<T> value, Action<T> itemWriter)
        {
            WriteList(value, itemWriter);
        }

        internal void Write<T>(DataContainer<T> value) where T : IDataUnit
        {
            DataUnitSerializer.Write(this, value.Items);
        }

        internal void Write(EntityId value)
        {
            base.Write((Guid)value);
        }

        internal void Write(EntityId? value)
        {
            base.Write((Guid?)value);
        }

        internal void Write(DataContainer<EntityId> value)
        {
            // Each id is written as a Guid through Write(EntityId).
            Write(value.Items, Write);
        }

        private struct EntityIdCombinationWriter
        {
            SetBuffer<DataContainer<EntityId>> table;

            //#################################################################
            public void Write(DataUnitWriter writer, DataContainer<EntityId> values)
            {
                // Empty sets are never looked up or stored. This matters because GetHashCode reads
                // obj[0], which requires at least one element.
                if (values.Count != 0)
                {
                    // The field starts as its default with no comparer, so the first non-empty set
                    // creates the set with the content-based comparer.
                    if (this.table.Comparer == null)
                        this.table = new SetBuffer<DataContainer<EntityId>>(Comparer.Instance);
                    if (writer.WriteDictionaryEntry(ref this.table, EntityIdCombinationToken, values))
                        return;
                }
                // The set is written in full as a list of Guids when it is empty or not already in
                // the table.
                writer.Write(values);
            }

            //#################################################################
            sealed class Comparer : IEqualityComparer<DataContainer<EntityId>>
            {
                public static readonly Comparer Instance = new Comparer();
                private Comparer()
                { }
                public bool Equals(DataContainer<EntityId> x, DataContainer<EntityId> y)
                {
                    return x.Items.Equals(y.Items);
                }
                public int GetHashCode(DataContainer<EntityId> obj)
                {
                    // The hash mixes the count with the first id. For example, two sets of three
                    // ids that start with the same id share a hash, and Equals tells them apart.
                    return HashHelper.Combine(obj.Count, obj[0].GetHashCode());
                }
            }
        }

        /// <summary>
        /// Separate writers keep separate tables per container kind, as the reader expects. The
        /// fields are not readonly, so each struct's table is updated in place.
        /// </summary>
        EntityIdCombinationWriter accessTagsWriter;
        internal void Write(AccessTagDataContainer value)
        {
            this.accessTagsWriter.Write(this, value.Data);
        }

        EntityIdCombinationWriter prpResourceFieldsWriter;
        internal void Write(PrpResourceFieldDataContainer value)
        {
            this.prpResourceFieldsWriter.Write(this, value.Data);
        }

        EntityIdCombinationWriter resourceFieldsWriter;
        internal void Write(ResourceFieldDataContainer value)
        {
            this.resourceFieldsWriter.Write(this, value.Data);
        }
    }
}
