/*
 * Pairs a data unit with entity ids in three shapes: DataRecord holds Id, DataRecord2 holds
 * ParentId, and DataRecord3 holds both. Each serializes its ids in a fixed order and then the data
 * through DataUnitSerializer. For .NET ISerializable, each puts its whole binary form under its
 * own constant key in SerializationInfo. The conversion methods move between shapes by adding the
 * id that is missing or dropping the one that is not needed. The static DataRecord class gives
 * extension methods that wrap any IDataUnit.
 */
using System;
using System.Runtime.Serialization;
using VALNOTEC.Core;
using VALNOTEC.ProPricer.Data.Core.DTO;

namespace VALNOTEC.ProPricer.Data.Core
{
    internal static class DataRecord
    {
        /// <summary>
        /// Extension helpers so that data.ToDataRecord(id) wraps a data unit without naming TData.
        /// </summary>
        public static DataRecord<TData> ToDataRecord<TData>(this TData data, EntityId id) where TData : IDataUnit
        {
            return new DataRecord<TData>(id, data);
        }

        public static DataRecord2<TData> ToDataRecord2<TData>(this TData data, EntityId parentId) where TData : IDataUnit
        {
            return new DataRecord2<TData>(parentId, data);
        }

        public static DataRecord3<TData> ToDataRecord3<TData>(this TData data, EntityId id, EntityId parentId) where TData : IDataUnit
        {
            return new DataRecord3<TData>(id, parentId, data);
        }
    }
    [Serializable]
    [System.Diagnostics.DebuggerStepThrough]
    [System.Diagnostics.DebuggerDisplay("Id: {Id}")]
    public struct DataRecord<TData> : IDataRecord<TData>, IIdProvider, IIdProvider<EntityId>, IDataUnit, ISerializable where TData : IDataUnit
    {
        /// <summary>
        /// Internal fields: outside the assembly, the id and data are read only through the
        /// explicit interface members below.
        /// </summary>
        internal EntityId Id;
        internal TData Data;

        // Initialization

        internal DataRecord(EntityId id, TData data)
        {
            this.Id = id;
            this.Data = data;
        }

        // Interface adaptations

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        TData IDataRecord<TData>.Data
        {
            // The explicit implementation exposes the field through the interface, and
            // DebuggerBrowsable.Never stops the debugger from showing it twice.
            get { return this.Data; }
        }

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        EntityId IIdProvider<EntityId>.Id
        {
            get { return this.Id; }
        }

        // Serialization

        private const string SerializedDataName = "dr"; // don't rename!

        /// <summary>
        /// The whole record is stored as one binary blob under SerializedDataName. Renaming that
        /// key would make data saved earlier unreadable.
        /// </summary>
        void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
        {
            using (var writer = new DataUnitWriter())
            {
                this.WriteContent(writer);
                writer.Save(info, SerializedDataName);
            }
        }

        /// <summary>
        /// : this() zeroes every field before ReadContent is called, because a struct constructor
        /// cannot call instance members until all fields are assigned.
        /// </summary>
        private DataRecord(SerializationInfo info, StreamingContext context) : this()
        {
            using (var reader = new DataUnitReader(info, SerializedDataName))
                this.ReadContent(reader);
        }

        // IDataUnit

        public void WriteContent(DataUnitWriter writer)
        {
            // The order is Id then Data; ReadContent reads in the same order.
            writer.Write(this.Id);
            DataUnitSerializer.Write(writer, this.Data);
        }

        public void ReadContent(DataUnitReader reader)
        {
            reader.Read(out this.Id);
            DataUnitSerializer.Read(reader, out this.Data);
        }

        // Conversions

        internal DataRecord2<TData> ToDataRecord2(EntityId parentId)
        {
            // Drops Id and keeps only the parent link.
            return new DataRecord2<TData>(parentId, this.Data);
        }

        /// <summary>
        /// Keeps Id and adds a parent.
        /// </summary>
        internal DataRecord3<TData> ToDataRecord3(EntityId parentId)
        {
            return new DataRecord3<TData>(this.Id, parentId, this.Data);
        }
    }
    [Serializable]
    [System.Diagnostics.DebuggerStepThrough]
    [System.Diagnostics.DebuggerDisplay("ParentId: {ParentId}")]
    public struct DataRecord2<TData> : IDataRecord<TData>, IDataUnit, ISerializable where TData : IDataUnit
    {
        /// <summary>
        /// Only the parent link is kept; this shape has no id of its own and so does not implement
        /// IIdProvider.
        /// </summary>
        internal EntityId ParentId;
        internal TData Data;

        // Initialization

        internal DataRecord2(EntityId parentId, TData data)
        {
            this.ParentId = parentId;
            this.Data = data;
        }

        // Interface adaptations

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        TData IDataRecord<TData>.Data
        {
            get { return this.Data; }
        }

        // Serialization

        private const string SerializedDataName = "dr2"; // don't rename!

        /// <summary>
        /// Same blob scheme as DataRecord, but under its own key, "dr2".
        /// </summary>
        void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
        {
            using (var writer = new DataUnitWriter())
            {
                this.WriteContent(writer);
                writer.Save(info, SerializedDataName);
            }
        }

        /// <summary>
        /// : this() clears the fields so that ReadContent can run as an instance call.
        /// </summary>
        private DataRecord2(SerializationInfo info, StreamingContext context) : this()
        {
            using (var reader = new DataUnitReader(info, SerializedDataName))
                this.ReadContent(reader);
        }

        // IDataUnit

        public void WriteContent(DataUnitWriter writer)
        {
            // The order is ParentId then Data, which ReadContent mirrors.
            writer.Write(this.ParentId);
            DataUnitSerializer.Write(writer, this.Data);
        }

        public void ReadContent(DataUnitReader reader)
        {
            reader.Read(out this.ParentId);
            DataUnitSerializer.Read(reader, out this.Data);
        }

        // Conversions

        internal DataRecord<TData> ToDataRecord(EntityId id)
        {
            // Builds an Id-only record; ParentId is dropped.
            return new DataRecord<TData>(id, this.Data);
        }

        internal DataRecord3<TData> ToDataRecord3(EntityId id)
        {
            // Combines the given id with the stored parent.
            return new DataRecord3<TData>(id, this.ParentId, this.Data);
        }
    }
    [Serializable]
    [System.Diagnostics.DebuggerStepThrough]
    [System.Diagnostics.DebuggerDisplay("Id: {Id} ParentId: {ParentId}")]
    public struct DataRecord3<TData> : IDataRecord<TData>, IIdProvider, IIdProvider<EntityId>, IDataUnit, ISerializable where TData : IDataUnit
    {
        /// <summary>
        /// The fields are serialized in declaration order: Id, ParentId, Data.
        /// </summary>
        internal EntityId Id;
        internal EntityId ParentId;
        internal TData Data;

        // Initialization

        internal DataRecord3(EntityId id, EntityId parentId, TData data)
        {
            this.Id = id;
            this.ParentId = parentId;
            this.Data = data;
        }

        // Interface adaptations

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        TData IDataRecord<TData>.Data
        {
            get { return this.Data; }
        }

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        EntityId IIdProvider<EntityId>.Id
        {
            get { return this.Id; }
        }

        // Serialization

        private const string SerializedDataName = "dr3"; // don't rename!

        /// <summary>
        /// The whole record is written as one blob under the key "dr3".
        /// </summary>
        void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
        {
            using (var writer = new DataUnitWriter())
            {
                this.WriteContent(writer);
                writer.Save(info, SerializedDataName);
            }
        }

        /// <summary>
        /// Fields are zeroed first, as in the other two shapes, before ReadContent fills them.
        /// </summary>
        private DataRecord3(SerializationInfo info, StreamingContext context) : this()
        {
            using (var reader = new DataUnitReader(info, SerializedDataName))
                this.ReadContent(reader);
        }

        // IDataUnit

        public void WriteContent(DataUnitWriter writer)
        {
            writer.Write(this.Id);
            writer.Write(this.ParentId);
            // The two ids must stay ahead of the data, because ReadContent reads in the order Id,
            // ParentId, Data.
            DataUnitSerializer.Write(writer, this.Data);
        }

        public void ReadContent(DataUnitReader reader)
        {
            reader.Read(out this.Id);
            reader.Read(out this.ParentId);
            DataUnitSerializer.Read(reader, out this.Data);
        }

        // Conversions

        internal DataRecord<TData> ToDataRecord()
        {
            // Drops ParentId.
            return new DataRecord<TData>(this.Id, this.Data);
        }

        internal DataRecord2<TData> ToDataRecord2()
        {
            // Drops Id and keeps ParentId.
            return new DataRecord2<TData>(this.ParentId, this.Data);
        }
    }
}
