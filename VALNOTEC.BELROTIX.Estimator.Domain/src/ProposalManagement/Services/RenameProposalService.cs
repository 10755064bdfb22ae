using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using System;
using Task = System.Threading.Tasks.Task;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    /// <summary>
    /// Renames a proposal when no other proposal has the name; the proposal records the rename.
    /// </summary>
    public sealed class RenameProposalService : IRenameProposalService
    {
        private readonly IProposalRepository repository;

        public RenameProposalService(IProposalRepository repository)
        {
            this.repository = repository ?? throw new ArgumentNullException(nameof(repository));
        }

        public async Task RenameAsync(Proposal proposal, ProposalName newName)
        {
            if (proposal == null)
            {
                throw new ArgumentNullException(nameof(proposal));
            }

            if (newName == null)
            {
                throw new ArgumentNullException(nameof(newName));
            }

            if (!await repository.CanRenameAsync(proposal.Id, newName))
            {
                throw new DuplicatedProposalException(newName);
            }

            proposal.Rename(newName);
        }
    }
}
