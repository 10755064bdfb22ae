/*
 * Bit flags naming which inputs to a cost calculation changed, so several can be combined in one
 * value. Each member is a distinct power of two, from bit 0 up to bit 18. For example, BurdenRates
 * | Calendar is 0x4 | 0x80 = 0x84. None is zero and means no change.
 */
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Model.General;
using VALNOTEC.ProPricer.Model.Operations;
using System;

namespace VALNOTEC.ProPricer.Model.Core
{
    [Flags]
    internal enum CostChangeInfo
    {
        None = 0x0,
        ProposalGeneralInfo = 0x1,
        Algorithm = 0x2,
        BurdenRates = 0x4,
        ResourceRates = 0x8,
        BandRates = 0x10,
        ScheduledRates = 0x20,
        FactorRates = 0x40,
        Calendar = 0x80,
        ExchangeRates = 0x100,
        ResourceDecimals = 0x200,
        ProposalFee = 0x400,
        TaskFee = 0x800,
        TaskQuantity = 0x1000,
        TaskBurdenPool = 0x2000,
        CardRates = 0x4000,
        RateModifiers = 0x8000,
        Costs = 0x10000,
        EscalationRateBaseDate = 0x20000,
        TravelRates = 0x40000
    }
}
