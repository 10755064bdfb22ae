namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    /// <summary>
    /// Deletes a batch of travels by id.
    /// </summary>
    public interface IDeleteMultipleTravelService : IDeleteMultipleElementsService
    {
    }
}
