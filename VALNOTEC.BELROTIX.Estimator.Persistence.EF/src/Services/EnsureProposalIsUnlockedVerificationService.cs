/*
 * Answers whether a proposal may still be changed by reading its lock flag from the proposal table
 * without change tracking and returning the negation.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services;
using VALNOTEC.BELROTIX.Estimator.Persistence.EF.DataModel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System.Linq;
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement;
using Microsoft.EntityFrameworkCore;

namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.Services
{
    public class EnsureProposalIsUnlockedVerificationService : BaseContextProvider, IEnsureProposalIsUnlockedVerificationService
    {
        public EnsureProposalIsUnlockedVerificationService(EstimatorDatabaseContext context) :
            base(context)
        {
        }

        public async Task<bool> EnsureProposalIsUnlocked(EntityId proposalId)
        {
            // AsNoTracking keeps this read-only lookup from attaching the entity to the shared
            // context, and SingleOrDefaultAsync throws if more than one row has the id.
            var proposal = await Context.ProposalSet.AsNoTracking().SingleOrDefaultAsync(p => p.Id == proposalId.Value);
            return !proposal.IsLocked;
        }
    }
}
