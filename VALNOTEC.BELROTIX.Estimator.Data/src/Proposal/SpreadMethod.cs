namespace VALNOTEC.BELROTIX.Estimator.Data.Proposal
{
    public enum SpreadMethod : byte
    {
        None        = 0,
        RepeatingAvg    = 1,
        LoadingCurve    = 2,
        WeightedAvg     = 3,
        Load            = 4,

        /// <summary>Values entered period by period, with no spread.</summary>
        Variable        = None,
        /// <summary>An even (weighted average) spread over a curve, the EVEN curve by default.</summary>
        Even            = WeightedAvg,
        /// <summary>The whole amount repeated in every period, with no curve.</summary>
        Repeating       = Load,
    }
}
