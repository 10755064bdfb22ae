/*
 * Creates a ProposalText record with a fresh id for the given proposal, hands it to the text
 * repository from the service provider, and returns that same instance.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Import.Services
{
    public sealed class ImportProposalTextService : IImportProposalTextService
    {
        private readonly IServiceProvider provider;

        public ImportProposalTextService(IServiceProvider provider)
        {
            this.provider = provider ?? throw new ArgumentNullException("IServiceProvider");

        }

        public ProposalText Import(EntityId proposalId)
        {
            // proposalId is required; the null test goes through its ValueObject<EntityId> base
            // type.
            if (proposalId as ValueObject<EntityId> == null) { throw new ArgumentNullException("proposalId"); }

            // Only the new id and the proposal id reach the factory; the record is returned after
            // Create, not reloaded.
            ProposalText proposalNotes = ProposalText.Factory.Import(EntityId.NextId(), proposalId);
            IProposalTextRepository textRepository = provider.GetService<IProposalTextRepository>();
            textRepository.Create(proposalNotes);

            return proposalNotes;
        }
    }
}
