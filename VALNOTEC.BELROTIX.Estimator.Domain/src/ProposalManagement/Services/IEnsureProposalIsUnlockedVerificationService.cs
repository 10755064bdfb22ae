/*
 * Declares an asynchronous yes or no check on the proposal identified by the given EntityId.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System.Threading.Tasks;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    public interface IEnsureProposalIsUnlockedVerificationService
    {
        Task<bool> EnsureProposalIsUnlocked(EntityId proposalId);
    }
}
