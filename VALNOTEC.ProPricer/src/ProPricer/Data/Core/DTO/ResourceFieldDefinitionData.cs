/*
 * Describes a resource field: its data type, one length value whose meaning depends on that type,
 * options, default value and position. MaxLength and Decimals are type-checked views over the
 * single stored length. Master carries type, length, options and position; Master1 separately
 * carries the default value id.
 */
using System;
using VALNOTEC.Core.IO;

namespace VALNOTEC.ProPricer.Data.Core.DTO
{
    [Serializable]
    public sealed class ResourceFieldDefinitionData : NamedEntityData
    {
        internal ResourceFieldDataType DataType;
        [DataColumnName("MaxLen")]
        private byte? dataLength;
        [DataColumnName("Flags")]
        internal ValueListOption Options;
        [DataFlags(CoreDataFlags.Master1), DataScope(DataScope.Read)]
        internal EntityId? DefaultValueId;
        [AutoNumber, DataScope(DataScope.Read)]
        internal int InternalPosition;

        /// <summary>
        /// Example: with DataType Number, setting MaxLength to 20 changes nothing and reading it
        /// gives null, while Decimals returns the stored byte.
        /// </summary>
        internal byte? MaxLength
        {
            get { return this.DataType == ResourceFieldDataType.Text ? this.dataLength : null; }
            set { if (this.DataType == ResourceFieldDataType.Text) this.dataLength = value; }
        }

        internal byte? Decimals
        {
            get { return this.DataType == ResourceFieldDataType.Number ? this.dataLength : null; }
            set { if (this.DataType == ResourceFieldDataType.Number) this.dataLength = value; }
        }

        internal ResourceFieldDefinitionData() {}

        protected override void WriteContent(DataUnitWriter writer)
        {
            base.WriteContent(writer);

            if (dataFlags[CoreDataFlags.Master])
            {
                DataUnitSerializer.Write(writer, this.DataType);
                // The raw byte is written regardless of type, so it survives a round trip even
                // when neither accessor exposes it.
                writer.Write(this.dataLength);
                DataUnitSerializer.Write(writer, this.Options);
                writer.Write(this.InternalPosition);
            }

            // Master1 is checked on its own, so the default value id can travel with or without
            // the Master block.
            if(this.dataFlags[CoreDataFlags.Master1])
            {
                writer.Write(this.DefaultValueId);
            }
        }

        protected override void ReadContent(DataUnitReader reader)
        {
            base.ReadContent(reader);

            if (dataFlags[CoreDataFlags.Master])
            {
                DataUnitSerializer.Read(reader, out this.DataType);
                reader.Read(out this.dataLength);
                DataUnitSerializer.Read(reader, out this.Options);
                reader.Read(out this.InternalPosition);
            }

            if(this.dataFlags[CoreDataFlags.Master1])
            {
                reader.Read(out this.DefaultValueId);
            }
        }
    }
}
