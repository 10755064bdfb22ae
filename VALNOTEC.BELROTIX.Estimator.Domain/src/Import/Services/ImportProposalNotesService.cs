/*
 * Creates a ProposalNotes record with a fresh id for the given proposal, hands it to the notes
 * repository from the service provider, and returns that same instance.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Import.Services
{
    public sealed class ImportProposalNotesService : IImportProposalNotesService
    {
        private readonly IServiceProvider provider;

        public ImportProposalNotesService(IServiceProvider provider)
        {
            this.provider = provider ?? throw new ArgumentNullException("IServiceProvider");

        }

        public ProposalNotes Import(EntityId proposalId)
        {
            // proposalId is required; the null test goes through its ValueObject<EntityId> base
            // type.
            if (proposalId as ValueObject<EntityId> == null) { throw new ArgumentNullException("proposalId"); }

            // Only the two ids reach the factory, so no notes content is taken from outside.
            ProposalNotes proposalNotes = ProposalNotes.Factory.Import(EntityId.NextId(), proposalId);
            IProposalNotesRepository notesRepository = provider.GetService<IProposalNotesRepository>();
            notesRepository.Create(proposalNotes);

            return proposalNotes;
        }
    }
}
