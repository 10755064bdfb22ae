/*
 * Streams a travel expense definition after the named base content: position, expense type and
 * quantity formula. Position is emitted before the type even though it is declared after it, and
 * ReadContent keeps this stream order.
 */
using System;

namespace VALNOTEC.ProPricer.Data.Core.DTO
{
    [Serializable]
    public sealed class TravelExpenseDefinitionData : NamedEntityData
    {
        internal TravelExpenseType Type;

        /// <summary>
        /// Attributes tag the position as AutoNumber and give it DataScope.Read.
        /// </summary>
        [AutoNumber, DataScope(DataScope.Read)]
        internal int Position;

        internal TravelExpenseQtyFormula QtyFormula;

        internal TravelExpenseDefinitionData() { }

        protected override void WriteContent(DataUnitWriter writer)
        {
            base.WriteContent(writer);
            writer.Write(Position);
            DataUnitSerializer.Write(writer, Type);
            DataUnitSerializer.Write(writer, QtyFormula);
        }

        protected override void ReadContent(DataUnitReader reader)
        {
            base.ReadContent(reader);
            reader.Read(out Position);
            DataUnitSerializer.Read(reader, out Type);
            DataUnitSerializer.Read(reader, out QtyFormula);
        }
    }
}
