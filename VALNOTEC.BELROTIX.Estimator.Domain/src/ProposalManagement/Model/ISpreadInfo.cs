/*
 * Read-only view of spread settings: amount, an optional curve flagged by HasCurve and
 * IsCurveConflicted, the spread method and the duration. GetSnapshot produces a SpreadSnapshot,
 * and ISpreadContainer exposes this view through Info.
 */
using VALNOTEC.BELROTIX.Estimator.Data.Proposal;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model
{
    public interface ISpreadInfo
    {
        double Amount { get; }

        bool HasCurve { get; }

        CurveInfo Curve { get; }

        SpreadMethod Method { get; }

        Duration Duration { get; }

        bool IsCurveConflicted { get; }

        SpreadSnapshot GetSnapshot();
    }
}
