/*
 * Internal scheduled-rate target that exposes its scheduled rate element and a nullable discount;
 * Update sets both in one call.
 */
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model.Core
{
    internal interface ICoreScheduledRateTarget : IScheduledRateTarget
    {
        ScheduledRateTableElement ScheduledRate { get; }
        double? Discount { get; }
        void Update(ScheduledRateTableElement scheduledRate, double? discount);
    }
}
