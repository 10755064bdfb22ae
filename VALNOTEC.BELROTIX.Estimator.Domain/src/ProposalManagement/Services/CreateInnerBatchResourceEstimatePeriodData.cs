/*
 * Holds one input row for a batch of resource estimates whose timing is given as a start date and
 * an end date rather than a duration and an offset.
 */
using System;

using VALNOTEC.BELROTIX.Estimator.Data.Proposal;

using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    public sealed class CreateInnerBatchResourceEstimatePeriodData
    {
        /// <summary>
        /// Values are stored exactly as given, with no null, range or date-order checks. StartDate
        /// can therefore come after EndDate.
        /// </summary>
        public CreateInnerBatchResourceEstimatePeriodData(
            EntityId id,
            StandardName task,
            StandardName alias,
            double amount,
            string curve,
            CurveType curveType,
            SpreadMethod method,
            DateTime startDate,
            DateTime endDate,
            bool isEquivalentHeads,
            double? fee)
        {
            Id = id;
            Task = task;
            Alias = alias;
            Amount = amount;
            // The curve is held as a raw string. Consumers convert it to a name and pair it with
            // CurveType when looking it up in a curve library.
            Curve = curve;
            CurveType = curveType;
            Method = method;
            StartDate = startDate;
            EndDate = endDate;
            IsEquivalentHeads = isEquivalentHeads;
            Fee = fee;
        }

        public EntityId Id
        {
            get;
            // Every property has a private setter that is assigned only in the constructor, so an
            // instance stays fixed once it is built.
            private set;
        }
        public StandardName Task
        {
            get;
            private set;
        }
        public StandardName Alias
        {
            get;
            private set;
        }
        public double Amount
        {
            get;
            private set;
        }
        public string Curve
        {
            get;
            private set;
        }
        public CurveType CurveType
        {
            get;
            private set;
        }
        public SpreadMethod Method
        {
            get;
            private set;
        }
        public DateTime StartDate
        {
            get;
            private set;
        }
        public DateTime EndDate
        {
            get;
            private set;
        }
        public bool IsEquivalentHeads
        {
            get;
            private set;
        }
        /// <summary>
        /// A null fee means no fee was supplied.
        /// </summary>
        public double? Fee
        {
            get;
            private set;
        }
    }
}
