/*
 * Holds one input row for batch-creating a resource estimate described by an amount, a curve, a
 * spread method, a duration and an offset rather than by per-period values. It only stores the
 * constructor arguments, and its setters are private, so the values cannot change after
 * construction.
 */
using VALNOTEC.BELROTIX.Estimator.Data.Proposal;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    public sealed class CreateInnerBatchResourceEstimateDurationData
    {
        /// <summary>
        /// Arguments are assigned as given, with no null or range checks, so any validation falls
        /// to whatever reads this object.
        /// </summary>
        public CreateInnerBatchResourceEstimateDurationData(EntityId id, StandardName task, StandardName alias, double amount, string curve, CurveType curveType, SpreadMethod method, DurationValue duration, DurationOffset offset, bool isEquivalentHeads, double? fee)
        {
            this.Id = id;
            this.Task = task;
            this.Alias = alias;
            this.Amount = amount;
            this.Curve = curve;
            this.CurveType = curveType;
            this.Method = method;
            this.Duration = duration;
            this.Offset = offset;
            this.IsEquivalentHeads = isEquivalentHeads;
            this.Fee = fee;
        }

        public EntityId Id { get; private set; }

        public StandardName Task { get; private set; }

        public StandardName Alias { get; private set; }

        public double Amount { get; private set; }

        public string Curve { get; private set; }

        public CurveType CurveType { get; private set; }

        public SpreadMethod Method { get; private set; }

        public DurationValue Duration { get; private set; }

        public DurationOffset Offset { get; private set; }

        public bool IsEquivalentHeads { get; private set; }

        public double? Fee { get; private set; }
    }
}
