/*
 * Declares an asynchronous yes or no check on whether a proposal's task custom field text link
 * type may become newLinkType.
 */
using VALNOTEC.BELROTIX.Estimator.Data.Proposal;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System.Threading.Tasks;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    public interface ITextLinkTypeVerificationService
    {
        Task<bool> CanUpdate(EntityId proposal, TaskCustomFieldTextLink newLinkType);
    }
}
