/*
 * Streams a phase as its name, cast to string for writing and read back through the serializer,
 * followed by its start date.
 */
using System;

namespace VALNOTEC.ProPricer.Data.Core.DTO
{
    public struct PhaseData : IDataUnit
    {
        internal Text Name;
        internal DateTime StartDate;

        void IDataUnit.WriteContent(DataUnitWriter writer)
        {
            writer.Write((string)Name);
            writer.Write(StartDate);
        }

        void IDataUnit.ReadContent(DataUnitReader reader)
        {
            DataUnitSerializer.Read(reader, out Name);
            reader.Read(out StartDate);
        }
    }
}
