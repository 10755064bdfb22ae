/*
 * Builds a new resource alias for one proposal breakdown structure element and returns it after
 * the inherited name and identity verification has run. The proposal and breakdown structure
 * arrive together in a ResourceAliasAggregateInfo. Null arguments are rejected, then the pair is
 * checked for consistency and estimate support before the factory is called. Nothing is stored
 * here; the caller gets the alias back.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.Data.Proposal;

using System;
using System.Threading.Tasks;


namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    public sealed class CreateResourceAliasService : BaseResourceAliasIdentityVerificationService, ICreateResourceAliasService
    { 
        public CreateResourceAliasService(IServiceProvider provider) : base(provider)
        {
        }

        async public Task<ResourceAlias> CreateAsync(EntityId id, ResourceAliasAggregateInfo aggregateInfo, StandardName name, ResourceIdentity identity, ResourceAliasType aliasType)
        {
            if (id == null)
                throw new ArgumentNullException(nameof(id));

            if (aggregateInfo == null)
                throw new ArgumentNullException(nameof(aggregateInfo));

            if (name == null)
                throw new ArgumentNullException(nameof(name));

            if (identity == null)
                throw new ArgumentNullException(nameof(identity));

            // The breakdown structure must belong to the supplied proposal: a proposal with id A
            // and a structure whose Proposal is B throws with both ids.
            if (aggregateInfo.Proposal.Id != aggregateInfo.PBS.Proposal)
                throw new ProposalMismatchException(aggregateInfo.Proposal.Id, aggregateInfo.PBS.Proposal);

            if (aggregateInfo.PBS.SupportsEstimates == false)
                throw new PBSDoesNotSupportEstimatesException();

            var alias = ResourceAlias.Factory.Create(id, aggregateInfo.Proposal.Id, aggregateInfo.PBS.Id, name, identity, aliasType);

            // Verification runs on the fully built alias, so a failure throws and the alias is
            // never returned.
            await base.VerifyNameIdentityAsync(alias);

            return alias;
        }
    }
}
