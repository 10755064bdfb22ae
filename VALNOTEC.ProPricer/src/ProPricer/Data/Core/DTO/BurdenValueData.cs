/*
 * Carries one burden value, keyed by position and type, and writes it to or reads it from a data
 * unit stream. The reader takes the three fields in the same order the writer emits them, so any
 * change must be made to both methods in step.
 */
using System;

namespace VALNOTEC.ProPricer.Data.Core.DTO
{
    [Serializable]
    internal struct BurdenValueData : IDataUnit
    {
        internal int Position;
        internal BurdenValueType Type;
        internal double Value;

        internal BurdenValueData(int position, BurdenValueType type, double value)
        {
            Position = position;
            Type = type;
            Value = value;
        }

        void IDataUnit.WriteContent(DataUnitWriter writer)
        {
            writer.Write(Position);
            DataUnitSerializer.Write(writer, Type);
            writer.Write(Value);
        }

        void IDataUnit.ReadContent(DataUnitReader reader)
        {
            reader.Read(out Position);
            DataUnitSerializer.Read(reader, out Type);
            reader.Read(out Value);
        }
    }
}
