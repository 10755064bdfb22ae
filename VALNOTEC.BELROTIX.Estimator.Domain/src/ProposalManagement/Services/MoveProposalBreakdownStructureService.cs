using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using System;
using Task = System.Threading.Tasks.Task;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    /// <summary>
    /// Moves an element under another element of its proposal, never under itself or one of its
    /// own descendants; the element records the move.
    /// </summary>
    public sealed class MoveProposalBreakdownStructureService : IMoveProposalBreakdownStructureService
    {
        private readonly IServiceProvider provider;

        public MoveProposalBreakdownStructureService(IServiceProvider provider)
        {
            this.provider = provider ?? throw new ArgumentNullException(nameof(provider));
        }

        public async Task MoveAsync(ProposalBreakdownStructure element, ProposalBreakdownStructure newParent)
        {
            if (element == null)
                throw new ArgumentNullException(nameof(element));

            if (newParent == null)
                throw new ArgumentNullException(nameof(newParent));

            if (element.Proposal != newParent.Proposal)
                throw new ProposalMismatchException(element.Proposal, newParent.Proposal);

            if (element.Id == newParent.Id || element.Parent == newParent.Id)
                return;

            var repository = provider.GetService<IProposalBreakdownStructureRepository>();
            if (await repository.IsChildAsync(newParent, element))
                throw new InvalidOperationException($"PBS '{element.Name.Value}' can't be moved under its own child '{newParent.Name.Value}'.");

            element.MoveTo(newParent);
        }

        public Task MakeRootAsync(ProposalBreakdownStructure element)
        {
            if (element == null)
                throw new ArgumentNullException(nameof(element));

            element.MakeRoot();

            return Task.CompletedTask;
        }
    }
}
