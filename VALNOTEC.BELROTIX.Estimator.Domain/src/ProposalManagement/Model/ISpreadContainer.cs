/*
 * Contract for an object holding spread data: an ISpreadInfo summary, a discrete amount and a set
 * of discrete SpreadValues, with EstimateType saying which kind of estimate it belongs to. Callers
 * shift values in time, assign values with the none methods, clear values outside a range, and set
 * the amount with or without a new curve and method.
 */
using System.Collections.Generic;
using VALNOTEC.BELROTIX.Estimator.Data.Proposal;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model
{
    public interface ISpreadContainer
    {
        ISpreadInfo Info { get; }

        IEnumerable<SpreadValue> GetDiscreteValues(); 

        double DiscreteAmount { get; }

        void FlexShift(Duration duration);
        /// <summary>
        /// Unlike FlexShift, which takes a Duration value, this takes raw integer offset and
        /// duration plus a flag about values outside the period.
        /// </summary>
        void FlexShiftDiscretes(int offset, int duration, bool cutOutsidePeriodValues);
        void AssignNoneMethod(IEnumerable<SpreadValue> values, int offset);
        void AssignAnnualNoneMethod(IEnumerable<SpreadValue> values);
        void ClearOutside(int constrainDelta, int durationValue);

        void SetAmount(double amount);
        /// <summary>
        /// Overload that sets the curve and spread method together with the amount.
        /// </summary>
        void SetAmount(double amount, CurveInfo curve, SpreadMethod method);

        void ClearDiscretes();
        void SetDiscrete(SpreadValue value);

        EstimateType EstimateType { get; }
    }
}
