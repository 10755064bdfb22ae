/*
 * Mutable carrier for one estimate's distribution settings. The estimate constructors read Method
 * and Curve to validate them, then copy all of its values.
 */
namespace VALNOTEC.BELROTIX.Estimator.Domain.Import.Data
{
    public sealed class EstimateDistributionInfo
    {
        public CurveInfo Curve { get; set; }

        public string Method { get; set; }
        public double Amount { get; set; }
        public int Offset { get; set; }
        public int Duration { get; set; }
        public bool IsEquivalentHeads { get; set; }
    }
}
