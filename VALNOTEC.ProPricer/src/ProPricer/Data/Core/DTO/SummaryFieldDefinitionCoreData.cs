/*
 * Serves as the shared base for summary field definitions: data type, maximum length and options
 * under Master, and the default value id under the separate Master1 flag, all after the
 * named-entity base content.
 */
using System;
using VALNOTEC.Core.IO;

namespace VALNOTEC.ProPricer.Data.Core.DTO
{
    [Serializable]
    public abstract class SummaryFieldDefinitionCoreData : NamedEntityData
    {
        internal SummaryFieldDataType DataType;
        [DataColumnName("MaxLen")]
        internal byte MaxLength;
        [DataColumnName("Flags")]
        internal SummaryFieldOption Options;
        [DataScope(DataScope.Read)]
        internal EntityId? DefaultValueId;

        protected override void WriteContent(DataUnitWriter writer)
        {
            base.WriteContent(writer);

            if (dataFlags[CoreDataFlags.Master])
            {
                DataUnitSerializer.Write(writer, this.DataType);
                writer.Write(this.MaxLength);
                DataUnitSerializer.Write(writer, this.Options);
            }

            // Master1 is checked separately, so a caller can send only the default value id with
            // Master clear.
            if (this.dataFlags[CoreDataFlags.Master1])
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
                reader.Read(out this.MaxLength);
                DataUnitSerializer.Read(reader, out this.Options);
            }

            if (this.dataFlags[CoreDataFlags.Master1])
            {
                reader.Read(out this.DefaultValueId);
            }
        }
    }
}
