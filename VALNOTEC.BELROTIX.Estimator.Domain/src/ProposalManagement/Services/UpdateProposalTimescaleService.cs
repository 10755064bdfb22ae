using System;
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.Data.Proposal;
using Task = System.Threading.Tasks.Task;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    /// <summary>Represents a domain service used to update the proposal timescale.</summary>
    public sealed class UpdateProposalTimescaleService : IUpdateProposalTimescaleService
    {
        private readonly IServiceProvider provider;

        /// <summary>Initializes a new instance of the <see cref="UpdateProposalTimescaleService"/> type.</summary>
        /// <param name="provider">The <see cref="IServiceProvider"/> used to resolve services.</param>
        public UpdateProposalTimescaleService(IServiceProvider provider)
        {
            this.provider = provider ?? throw new ArgumentNullException(nameof(provider));
        }

        /// <summary>Updates the proposal's timescale.</summary>
        /// <param name="proposal">The proposal to update.</param>
        /// <param name="timescale">The new timescale to set.</param>
        /// <returns>An awaitable task.</returns>
        public async Task UpdateAsync(Proposal proposal, Timescale timescale)
        {
            if (proposal is null)
            {
                throw new ArgumentNullException(nameof(proposal));
            }

            // An unchanged timescale returns before any repository is resolved or queried, so no
            // check runs and no update is announced.
            if (proposal.Timescale == timescale)
            {
                return;
            }

            IResourceEstimateRepository estRepo = provider.GetService<IResourceEstimateRepository>();
            ITravelEstimateRepository travelEstimateRepository = provider.GetService<ITravelEstimateRepository>();

            // Travel estimates are queried only when the labour estimates hold no discrete entry;
            // one discrete entry in either blocks the change.
            bool hasDiscrete = await estRepo.HasDiscrete(proposal.Id);

            if (!hasDiscrete)
            {
                hasDiscrete = await travelEstimateRepository.HasDiscrete(proposal.Id);
            }

            if (hasDiscrete)
            {
                // The refusal is thrown before the proposal is touched, so a rejected change
                // leaves its timescale as it was.
                throw new ProposalTimescaleWithDiscreteException();
            }

            proposal.Update(timescale);
            // Announced only after the new timescale is set, so dependent data reads the updated
            // value.
            proposal.OnProposalTimescaleUpdated();
        }
    }
}
