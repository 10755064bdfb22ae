/*
 * Holds one batch row whose spreads are tied to calendar periods rather than integer positions.
 * Apart from that, it has the same fields as the discrete-duration row.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Results;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    public sealed class CreateInnerBatchResourceEstimateDiscretePeriodData
    {
        public CreateInnerBatchResourceEstimateDiscretePeriodData(EntityId id, StandardName task, StandardName alias, PeriodSpreadValue[] spreads, bool isEquivalentHeads, double? fee)
        {
            Id = id;
            Task = task;
            Alias = alias;
            Spreads = spreads;
            IsEquivalentHeads = isEquivalentHeads;
            Fee = fee;
        }

        public EntityId Id { get; private set; }
        public StandardName Task { get; private set; }
        public StandardName Alias { get; private set; }
        public PeriodSpreadValue[] Spreads { get; private set; }
        public bool IsEquivalentHeads { get; private set; }
        /// <summary>
        /// This is the only member here with a public setter, so the fee can be reassigned after
        /// construction.
        /// </summary>
        public double? Fee { get; set; }
    }

    /// <summary>
    /// Pairs a period, given as a DateTime, with the value spread into it; both are fixed at
    /// construction.
    /// </summary>
    public sealed class PeriodSpreadValue
    {
        public PeriodSpreadValue(DateTime period, double value)
        {
            Period = period;
            Value = value;
        }

        public DateTime Period { get; private set; }
        public double Value { get; private set; }
    }
}
