/*
 * Copies a resource alias into a target proposal and breakdown structure, stores the copy, and can
 * copy its estimates too. CopyAsync checks its arguments and checks that the proposal and
 * breakdown structure agree, then builds the copy. It can reject a duplicated name, creates the
 * copy through the alias repository and then, when allowed, copies each estimate of the source
 * alias onto the new alias.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System;
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    public sealed class CopyResourceAliasService
        : ICopyResourceAliasService
    {
        private readonly IServiceProvider provider;

        public CopyResourceAliasService(IServiceProvider provider)
        {
            this.provider = provider ?? throw new ArgumentNullException(nameof(provider));
        }

        public async Task<ResourceAlias> CopyAsync(ResourceAlias sourceAlias, ResourceAliasAggregateInfo aggregateInfo,
            EntityId targetId, StandardName targetName, ResourceIdentity targetIdentity, bool copyEstimates = true, bool supportDuplicates = false)
        {
            if (sourceAlias == null)
            {
                throw new ArgumentNullException(nameof(sourceAlias));
            }

            if (aggregateInfo == null)
            {
                throw new ArgumentNullException(nameof(aggregateInfo));
            }

            if (targetName == null)
            {
                throw new ArgumentNullException(nameof(targetName));
            }

            if (targetIdentity == null)
            {
                throw new ArgumentNullException(nameof(targetIdentity));
            }

            // Check data consistency
            if (aggregateInfo.Proposal.Id != aggregateInfo.PBS.Proposal)
            {
                // The copy takes both its proposal id and its breakdown structure id from
                // aggregateInfo, so the breakdown structure must belong to that proposal before
                // anything is built.
                throw new ProposalMismatchException(aggregateInfo.Proposal.Id, aggregateInfo.PBS.Proposal);
            }

            ResourceAlias alias = ResourceAlias.Factory.CopyFrom(sourceAlias, targetId, aggregateInfo.Proposal.Id,
                aggregateInfo.PBS.Id, targetName, targetIdentity);

            // With supportDuplicates false, the check runs on the built copy before anything is
            // stored, so a duplicated name leaves the repository untouched.
            if (!supportDuplicates)
            {
                IVerifyResourceAliasIdentityService factory = provider.GetService<IVerifyResourceAliasIdentityService>();

                ResourceAliasVerificationResult result = await factory.IsDuplicatedAsync(alias);
                if (result.IsNameDuplicated)
                {
                    throw new CopyResourceAliasDuplicatedException(alias, result);
                }
            }

            // The alias must exist before its estimates are copied, because each copied estimate
            // points at the new alias id.
            IResourceAliasRepository repository = provider.GetService<IResourceAliasRepository>();
            await repository.CreateAsync(alias);

            // Estimates follow only when the source alias already sits in the target breakdown
            // structure. For example, copying into a different breakdown structure with
            // copyEstimates true still creates the alias alone.
            if (copyEstimates && sourceAlias.ProposalBreakdownStructure == aggregateInfo.PBS.Id)
            {
                await CopyEstimates(sourceAlias, alias);
            }

            return alias;
        }

        /// <summary>
        /// Reads every estimate of the source alias and creates a copy of each, with a fresh id and
        /// the target alias id, using one repository call per estimate.
        /// </summary>
        private async Task CopyEstimates(ResourceAlias sourceAlias, ResourceAlias targetAlias)
        {
            IResourceEstimateRepository repository = provider.GetService<IResourceEstimateRepository>();

            foreach (ResourceEstimate item in (await repository.FindByAliasAsync(sourceAlias.Id)))
            {
                // The Info value is cast to SpreadInfo, so an estimate holding any other Info type
                // ends the loop with InvalidCastException after the earlier copies were already
                // created.
                ResourceEstimate newItem = ResourceEstimate.Factory.CopyFrom(item, EntityId.NextId(), (SpreadInfo)item.Info,
                    targetAlias.Id);

                await repository.CreateAsync(newItem);
            }
        }
    }
}
