using VALNOTEC.BELROTIX.Estimator.Data.Proposal;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model
{
    public static class DataExtensions
    {
        /// <summary>
        /// LoadingInternal counts as a curve method and also as a loading method, so both checks
        /// can be true for it.
        /// </summary>
        public static bool IsCurveMethod(this SpreadMethod source)
        {
            switch (source)
            {
                case SpreadMethod.Curve1:
                case SpreadMethod.LoadingInternal:
                case SpreadMethod.Curve3:
                    return true;
                default: return false;
            }
        }

        /// <summary>
        /// LoadingClient is a loading method but not a curve method; it is the loading kind that
        /// needs no curve.
        /// </summary>
        public static bool IsLoadingMethod(this SpreadMethod source)
        {
            switch (source)
            {
                case SpreadMethod.LoadingInternal:
                case SpreadMethod.LoadingClient:
                    return true;
                default: return false;
            }
        }
    }
}
