/*
 * Changes a proposal's date type, a TimeUnit, after a chain of checks. An unchanged value returns
 * at once. A proposal with no period is refused, and so is one whose id has tasks in the task
 * repository. Only when every check passes is the value stored and then OnProposalDateTypeUpdated
 * raised, in that order.
 */
using System;
using System.Threading.Tasks;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using Task = System.Threading.Tasks.Task;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    public sealed class UpdateProposalDateTypeService : IUpdateProposalDateTypeService
    {
        private readonly IServiceProvider provider;

        public UpdateProposalDateTypeService(IServiceProvider provider)
        {
            this.provider = provider ?? throw new ArgumentNullException(nameof(provider));
        }

        public async Task UpdateAsync(Proposal proposal, TimeUnit dateType)
        {
            if (proposal is null)
            {
                throw new ArgumentNullException(nameof(proposal));
            }

            // Returning early skips the period check, the task lookup and the update event when
            // nothing changes.
            if (proposal.DateType == dateType)
            {
                return;
            }

            if (!proposal.HasPeriod)
            {
                throw new ProposalDateTypeWithDurationException();
            }

            // The task repository is resolved from the provider at call time, not held as a field.
            if(await provider.GetService<ITaskRepository>().HasTasksAsync(proposal.Id))
            {
                throw new ProposalDateTypeWithTasksException();
            }

            proposal.Update(dateType);
            proposal.OnProposalDateTypeUpdated();
        }
    }
}
