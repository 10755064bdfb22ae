/*
 * Describes a travel estimate on a task and breakdown node, with a spread, people, days, an
 * optional fee, discrete values and per-expense entries.
 */
using System;
using System.Collections.Generic;

namespace VALNOTEC.BELROTIX.Estimator.Data.Proposal
{
    /// <summary>
    /// Quantity is required, while Rate, the second and third quantity and rate pairs, and Fee are
    /// all nullable.
    /// </summary>
    public sealed class TravelEstimateExpenseSnapshot
    {
        public Guid ExpenseId;
        public double Quantity;
        public double? Rate;
        public double? Quantity2;
        public double? Rate2;
        public double? Quantity3;
        public double? Rate3;
        public double? Fee;
    }

    public sealed class TravelEstimateSnapshot
    {
        public Guid Id;
        public Guid ProposalBreakdownStructure;
        public Guid Task;
        public Guid Travel;
        public SpreadSnapshot Spread;
        public short People;
        public double Days;
        public double? Fee;
        public IDictionary<int, double> DiscreteValues;
        /// <summary>
        /// Has no initializer, so it is null until assigned, as is DiscreteValues.
        /// </summary>
        public IList<TravelEstimateExpenseSnapshot> Expenses;
    }
}
