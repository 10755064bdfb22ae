using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Results;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    /// <summary>
    /// Creates and stores each element of a batch on its own, in the given order; one element's
    /// failure is recorded and does not stop the rest. An element may name as parent (by id) an
    /// element created earlier in the batch.
    /// </summary>
    public sealed class CreateBatchProposalBreakdownStructuresService : ICreateBatchProposalBreakdownStructuresService
    {
        private readonly IServiceProvider provider;

        public CreateBatchProposalBreakdownStructuresService(IServiceProvider provider)
        {
            this.provider = provider ?? throw new ArgumentNullException(nameof(provider));
        }

        public async Task<BatchDomainResult> CreateBatchAsync(CreateInnerBatchPBSElementData[] info, Proposal proposal)
        {
            if (info == null)
                throw new ArgumentNullException(nameof(info));

            if (proposal == null)
                throw new ArgumentNullException(nameof(proposal));

            var createService = provider.GetService<ICreateProposalBreakdownStructureService>();
            var repository = provider.GetService<IProposalBreakdownStructureRepository>();
            var cache = provider.GetService<IProposalBreakdownStructureCache>();

            List<ProposalBreakdownStructure> created = new List<ProposalBreakdownStructure>();
            List<DomainSuccessResult> success = new List<DomainSuccessResult>();
            List<DomainFailResult> failed = new List<DomainFailResult>();

            foreach (var item in info)
            {
                try
                {
                    var name = new ElementName(item.Name);

                    // Elements created earlier in the batch are not stored yet, so the name check
                    // of the create service does not see them.
                    if (created.Any(e => e.Name == name))
                        throw new DuplicatedPBSException(name);

                    ProposalBreakdownStructure element = string.IsNullOrEmpty(item.Parent)
                        ? await createService.CreateAsync(item.Id, proposal.Id.Value, name, item.SupportsEstimates)
                        : await createService.CreateSubAsync(item.Id, new Guid(item.Parent), proposal.Id.Value, name, item.SupportsEstimates);

                    if (!string.IsNullOrEmpty(item.Description))
                        element.Update(new StandardText(item.Description));

                    await repository.CreateAsync(element);
                    created.Add(element);
                    cache?.Add(element.Id, element);

                    success.Add(new DomainSuccessResult(element));
                }
                catch (Exception exception)
                {
                    failed.Add(new DomainFailResult(new EntityId(item.Id), exception.Message));
                }
            }

            return new BatchDomainResult
            {
                Success = success,
                Failed = failed
            };
        }
    }
}
