using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model.Core.EntityModels
{
    public abstract partial class MaterialCostSource<TCollection, TObject>
    {
        public abstract partial class BMObject
        {
            /// <summary>
            /// Compares every master field that PushContent writes under CoreDataFlags.Master.
            /// </summary>
            private static bool MasterDataEquals(MaterialCostSourceDataBuffer x, MaterialCostSourceDataBuffer y)
            {
                return BONameDataBuffer.Equals(x, y)
                    && x.Revision == y.Revision
                    && x.FromDate == y.FromDate
                    && x.ToDate == y.ToDate
                    && x.Vendor == y.Vendor
                    && x.LeadTime == y.LeadTime
                    && x.MinBuyQty == y.MinBuyQty
                    && x.Comments == y.Comments
                    && x.EscalationBaseDate == y.EscalationBaseDate
                    && x.EscalationRate == y.EscalationRate
                    && x.EnableDeEscalation == y.EnableDeEscalation
                    && x.Currency == y.Currency;
            }

            /// <summary>
            /// The escalation factor of the period: the actual escalation rate of the period divided
            /// by its rate at the escalation base date, so a source is priced in base-date money.
            /// Periods before the base date are de-escalated only when de-escalation is enabled.
            /// Null means the source is not escalated for the period.
            /// </summary>
            private double? GetEscalationFactorCore(TimeFrame period)
            {
                var escalationRate = ActualEscalationRate;
                if (escalationRate == null || dataBuffer.EscalationBaseDate == null)
                    return null;

                var baseDate = dataBuffer.EscalationBaseDate.Value;
                if (!dataBuffer.EnableDeEscalation && period.ConvertTo(baseDate.Unit) < baseDate)
                    return null;

                Rate rate = escalationRate.GetRate(period), baseRate = escalationRate.GetRate(baseDate);
                if (!rate.IsDefined || !baseRate.IsDefined || baseRate.Value == 0)
                    return null;

                return rate.Value / baseRate.Value;
            }
        }
    }
}
