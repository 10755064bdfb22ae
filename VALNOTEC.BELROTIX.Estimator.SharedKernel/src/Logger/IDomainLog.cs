namespace VALNOTEC.BELROTIX.Estimator.SharedKernel.Logger
{
    /// <summary>
    /// Marks an entry that can be recorded by an IDomainLogger.
    /// </summary>
    public interface IDomainLog
    {
    }
}
