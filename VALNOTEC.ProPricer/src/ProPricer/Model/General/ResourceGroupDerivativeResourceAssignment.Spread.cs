namespace VALNOTEC.ProPricer.Model.General
{
    using VALNOTEC.ProPricer.General;
    using VALNOTEC.ProPricer.Model.Core.DataBuffers;

    public sealed partial class ResourceGroupDerivativeResourceAssignment
    {
        internal sealed partial class SpreadInfo
        {
            /// <summary>
            /// The spread takes the amounts as its discrete periods, its period covering them
            /// within the constraining period; the calculated heads spread is worked out again.
            /// </summary>
            internal void Update(AmountBuffer amounts)
            {
                SpreadBuffer buffer = Reset(Original);
                buffer.periods = amounts.Clone();
                buffer.PeriodsBuilt = true;
                buffer.AdjustMasterPeriod(ConstrainingPeriod);
                buffer.version++;
                InvalidateCalculation();
            }
        }
    }
}
