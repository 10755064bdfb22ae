namespace VALNOTEC.BELROTIX.Estimator.Data.Proposal
{
    public enum SpreadMethod : byte
    {
        None        = 0,
        RepeatingAvg    = 1,
        LoadingCurve    = 2,
        WeightedAvg     = 3,
        Load            = 4,
    }
}
