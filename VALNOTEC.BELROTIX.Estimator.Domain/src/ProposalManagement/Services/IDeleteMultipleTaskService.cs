namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    /// <summary>
    /// Deletes a batch of tasks by id.
    /// </summary>
    public interface IDeleteMultipleTaskService : IDeleteMultipleElementsService
    {
    }
}
