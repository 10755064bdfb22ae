namespace VALNOTEC.BELROTIX.Estimator.SharedKernel.Results
{
    /// <summary>
    /// Marks the result of a domain operation.
    /// </summary>
    public interface IDomainResult
    {
    }
}
