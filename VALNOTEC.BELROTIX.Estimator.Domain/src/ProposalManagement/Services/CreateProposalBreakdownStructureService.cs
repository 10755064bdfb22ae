using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System;
using System.Threading.Tasks;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    /// <summary>
    /// Builds a root or sub element once its name is free in the proposal; a sub element's parent
    /// must be an element of the same proposal. The caller stores the element.
    /// </summary>
    public sealed class CreateProposalBreakdownStructureService : ICreateProposalBreakdownStructureService
    {
        private readonly IServiceProvider provider;

        public CreateProposalBreakdownStructureService(IServiceProvider provider)
        {
            this.provider = provider ?? throw new ArgumentNullException(nameof(provider));
        }

        public async Task<ProposalBreakdownStructure> CreateAsync(Guid id, Guid proposal, ElementName name, bool supportsEstimates)
        {
            await VerifyNameAsync(proposal, name);

            return ProposalBreakdownStructure.Factory.Create(new EntityId(id), new EntityId(proposal), name, supportsEstimates);
        }

        public async Task<ProposalBreakdownStructure> CreateSubAsync(Guid id, Guid parent, Guid proposal, ElementName name, bool supportsEstimates)
        {
            await VerifyNameAsync(proposal, name);

            // The parent is looked up through the cache too, so a parent created earlier in the
            // same call, and not stored yet, is found.
            var repository = provider.GetService<IProposalBreakdownStructureRepository>();
            var parentElement = await repository.FindByAsync(new EntityId(parent), provider.GetService<IProposalBreakdownStructureCache>());
            if (parentElement == null)
            {
                throw new PBSNotFoundException(new EntityId(parent));
            }

            if (parentElement.Proposal != new EntityId(proposal))
            {
                throw new ProposalMismatchException(new EntityId(proposal), parentElement.Proposal);
            }

            return ProposalBreakdownStructure.Factory.CreateSub(new EntityId(id), parentElement.Id, parentElement.Proposal, name, supportsEstimates);
        }

        private async System.Threading.Tasks.Task VerifyNameAsync(Guid proposal, ElementName name)
        {
            if (name == null)
            {
                throw new ArgumentNullException(nameof(name));
            }

            var repository = provider.GetService<IProposalBreakdownStructureRepository>();
            if (await repository.ExistsAsync(new EntityId(proposal), name))
            {
                throw new DuplicatedPBSException(name);
            }
        }
    }
}
