/*
 * Holds one text mapping value per entity and streams it after the base content. Merge copies only
 * that value from another instance.
 */
using System;

namespace VALNOTEC.ProPricer.Data.Core.DTO
{
    [Serializable]
    public sealed class MSProjectMappingData : CoreEntityData
    {
        internal NText Value;

        internal MSProjectMappingData() { }

        protected override void WriteContent(DataUnitWriter writer)
        {
            base.WriteContent(writer);
            // The value is cast to string for writing and read back into NText through the
            // serializer.
            writer.Write((string)Value);
        }

        protected override void ReadContent(DataUnitReader reader)
        {
            base.ReadContent(reader);
            DataUnitSerializer.Read(reader, out Value);
        }

        internal void Merge(MSProjectMappingData other)
        {
            Value = other.Value;
        }
    }
}
