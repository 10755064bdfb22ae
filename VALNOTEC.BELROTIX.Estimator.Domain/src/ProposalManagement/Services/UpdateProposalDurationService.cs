/*
 * Sets a proposal's duration, which is allowed only while the proposal has no period. Otherwise
 * ProposalPeriodDefinedException is thrown. The proposal works out the adjustment the new duration
 * implies, and the repository decides whether existing tasks still fit. If they don't,
 * ProposalTasksOutsideOfNewDurationException is thrown and the proposal stays unchanged.
 */
using System;
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using Task = System.Threading.Tasks.Task;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    public sealed class UpdateProposalDurationService : IUpdateProposalDurationService
    {
        private readonly IProposalRepository repository;

        public UpdateProposalDurationService(IProposalRepository repository)
        {
            if (repository is null)
            {
                throw new ArgumentNullException(nameof(repository));
            }

            this.repository = repository;
        }

        public async Task UpdateAsync(Proposal proposal, DurationValue duration)
        {
            if (proposal is null)
            {
                throw new ArgumentNullException(nameof(proposal));
            }

            if (duration is null)
            {
                throw new ArgumentNullException(nameof(duration));
            }

            if (proposal.HasPeriod)
            {
                throw new ProposalPeriodDefinedException(proposal);
            }

            // GetAdjustmentFrom runs before Update, so it compares the duration still stored on
            // the proposal with the new one.
            if(!await repository.CanChangeDurationAsync(proposal, proposal.GetAdjustmentFrom(duration)))
            {
                throw new ProposalTasksOutsideOfNewDurationException();
            }

            proposal.Update(duration);
        }
    }
}
