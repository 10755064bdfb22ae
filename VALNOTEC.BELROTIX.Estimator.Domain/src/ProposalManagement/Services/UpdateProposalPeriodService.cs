/*
 * Replaces a proposal's period once the repository confirms existing tasks fit the adjustment
 * between the stored and new period. If they don't, ProposalTasksOutsideOfNewPeriodException is
 * thrown and the old period stays. There is no equality shortcut and no check that a period
 * already exists, so the period is written on every call that passes the task check.
 */
using System;
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using Task = System.Threading.Tasks.Task;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    public sealed class UpdateProposalPeriodService : IUpdateProposalPeriodService
    {
        private readonly IProposalRepository repository;

        public UpdateProposalPeriodService(IProposalRepository repository)
        {
            if (repository is null)
            {
                throw new ArgumentNullException(nameof(repository));
            }

            this.repository = repository;
        }

        public async Task UpdateAsync (Proposal proposal, Period period)
        {
            if (proposal is null)
            {
                throw new ArgumentNullException(nameof(proposal));
            }

            if (period is null)
            {
                throw new ArgumentNullException(nameof(period));
            }

            // The adjustment is taken before Update, so it reflects the old period. The same
            // CanChangeDurationAsync check guards duration changes.
            var adjustment = proposal.GetAdjustmentFrom(period);
            if (!await repository.CanChangeDurationAsync(proposal, adjustment))
            {
                throw new ProposalTasksOutsideOfNewPeriodException();
            }

            proposal.Update(period);
        }
    }
}
