namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    /// <summary>
    /// Deletes a batch of proposals by id.
    /// </summary>
    public interface IDeleteMultipleProposalService : IDeleteMultipleElementsService
    {
    }
}
