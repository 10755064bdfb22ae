using VALNOTEC.BELROTIX.Estimator.Data.Proposal;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model
{
    public static class DataExtensions
    {
        /// <summary>
        /// LoadingCurve counts as a curve method and also as a loading method, so both checks
        /// can be true for it.
        /// </summary>
        public static bool IsCurveMethod(this SpreadMethod source)
        {
            switch (source)
            {
                case SpreadMethod.RepeatingAvg:
                case SpreadMethod.LoadingCurve:
                case SpreadMethod.WeightedAvg:
                    return true;
                default: return false;
            }
        }

        /// <summary>
        /// Load is a loading method but not a curve method; it is the loading kind that
        /// needs no curve.
        /// </summary>
        public static bool IsLoadingMethod(this SpreadMethod source)
        {
            switch (source)
            {
                case SpreadMethod.LoadingCurve:
                case SpreadMethod.Load:
                    return true;
                default: return false;
            }
        }

        public static bool IsIn(this SpreadMethod source, params SpreadMethod[] methods)
        {
            return System.Array.IndexOf(methods, source) >= 0;
        }
    }
}
