using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using System;
using Task = System.Threading.Tasks.Task;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    /// <summary>
    /// Renames an element when no other element of its proposal has the name.
    /// </summary>
    public sealed class UpdateProposalBreakdownStructureService : IUpdateProposalBreakdownStructureService
    {
        private readonly IServiceProvider provider;

        public UpdateProposalBreakdownStructureService(IServiceProvider provider)
        {
            this.provider = provider ?? throw new ArgumentNullException(nameof(provider));
        }

        public async Task RenameAsync(ProposalBreakdownStructure element, ElementName newName)
        {
            if (element == null)
                throw new ArgumentNullException(nameof(element));

            if (newName == null)
                throw new ArgumentNullException(nameof(newName));

            // The repository tells the element itself apart from another element with that name.
            var repository = provider.GetService<IProposalBreakdownStructureRepository>();
            if (!await repository.CanRenameAsync(element.Proposal, element.Id, newName))
                throw new DuplicatedPBSException(newName);

            element.Rename(newName);
        }
    }
}
