namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    /// <summary>
    /// Deletes a batch of resource aliases by id.
    /// </summary>
    public interface IDeleteMultipleResourceAliasService : IDeleteMultipleElementsService
    {
    }
}
