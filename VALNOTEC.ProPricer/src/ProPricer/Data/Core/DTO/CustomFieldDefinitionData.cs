/*
 * Carries a custom field definition in which a single stored byte, dataLength, appears as
 * MaxLength for text types or as Decimals for Number, depending on DataType. Serialization writes
 * the base entity first. It then writes the definition block under Master and the default value id
 * under Master1, and ReadContent reads them in the same order.
 */
using System;

namespace VALNOTEC.ProPricer.Data.Core.DTO
{
    [Serializable]
    public sealed class CustomFieldDefinitionData : NamedEntityData
    {
        public CustomFieldDefinitionData()
        {
        }

        /// <summary>
        /// This decides which of MaxLength and Decimals owns the shared dataLength byte, so set it
        /// before setting either property.
        /// </summary>
        internal CustomFieldDataType DataType;
        [DataColumnName("MaxLen")]
        private Byte? dataLength;

        [DataColumnName("Flags")]
        internal CustomFieldOption Options;

        [DataFlags(CoreDataFlags.Master1), DataScope(DataScope.Read)]
        internal EntityId? DefaultValueId;

        /// <summary>
        /// Returns null, and ignores assignments, when DataType is not a text type; setting
        /// MaxLength on a Number field therefore leaves its decimals unchanged.
        /// </summary>
        internal byte? MaxLength
        {
            get
            {
                return this.DataType.IsTextValueType() ? this.dataLength : (Byte?)null;
            }

            set
            {
                if (this.DataType.IsTextValueType())
                    this.dataLength = value;
            }
        }
        /// <summary>
        /// Example: with DataType set to Number, assigning 2 stores 2 in dataLength, and MaxLength
        /// then reads null.
        /// </summary>
        internal byte? Decimals
        {
            get
            {
                return this.DataType == CustomFieldDataType.Number ? this.dataLength : (Byte?)null;
            }

            set
            {
                if (this.DataType == CustomFieldDataType.Number)
                    this.dataLength = value;
            }
        }

        protected override void WriteContent(DataUnitWriter writer)
        {
            base.WriteContent(writer);

            if(this.dataFlags[CoreDataFlags.Master])
            {
                DataUnitSerializer.Write(writer, this.DataType);
                // The raw byte is written whatever DataType is, so its meaning on reading depends
                // on the DataType read just before it.
                writer.Write(this.dataLength);
                DataUnitSerializer.Write(writer, this.Options);
            }

            if (this.dataFlags[CoreDataFlags.Master1])
                writer.Write(this.DefaultValueId);
        }

        protected override void ReadContent(DataUnitReader reader)
        {
            base.ReadContent(reader);

            if (this.dataFlags[CoreDataFlags.Master])
            {
                DataUnitSerializer.Read(reader, out this.DataType);
                reader.Read(out this.dataLength);
                DataUnitSerializer.Read(reader, out this.Options);
            }

            if (this.dataFlags[CoreDataFlags.Master1])
                reader.Read(out this.DefaultValueId);
        }
    }
}
