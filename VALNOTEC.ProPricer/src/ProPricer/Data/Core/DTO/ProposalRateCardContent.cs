/*
 * Packs the rate card elements, periods and period bases into one data unit. Unlike the entity
 * types it has no base content, and the three containers are written and read in the same fixed
 * order.
 */
namespace VALNOTEC.ProPricer.Data.Core.DTO
{
    internal sealed class ProposalRateCardContent : IDataUnit
    {
        internal DataContainer<DataRecord<RateCardElementData>> RateCardElement;
        internal DataContainer<DataRecord3<RateCardPeriodData>> RateCardPeriod;
        internal DataContainer<DataRecord3<RateCardPeriodBaseData>> RateCardPeriodBase;

        public void WriteContent(DataUnitWriter writer)
        {
            writer.Write(RateCardElement);
            writer.Write(RateCardPeriod);
            writer.Write(RateCardPeriodBase);
        }

        public void ReadContent(DataUnitReader reader)
        {
            reader.Read(out RateCardElement);
            reader.Read(out RateCardPeriod);
            reader.Read(out RateCardPeriodBase);
        }
    }
}
