using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Template.Services
{
    /// <summary>
    /// Deletes a batch of proposal templates by id.
    /// </summary>
    public interface IDeleteMultipleProposalTemplateService : IDeleteMultipleElementsService
    {
    }
}
