/*
 * Assigns an indirect pool from the proposal's library to a resource alias, then re-checks the
 * alias name through the base class. The pool ID is resolved against the library loaded for the
 * alias's own proposal, and only a pool found there is assigned.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System;
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    public sealed class UpdateResourceAliasIndirectPoolService 
        : BaseResourceAliasIdentityVerificationService
        , IUpdateResourceAliasIndirectPoolService
    {
        public UpdateResourceAliasIndirectPoolService(IServiceProvider provider)
            : base(provider)
        {
            
        }

        /// <summary>
        /// Throws ArgumentNullException for a null alias or pool ID before any repository work is
        /// done.
        /// </summary>
        public async Task UpdateAsync(
            ResourceAlias alias, EntityId indirectPool)
        {
            //1. validate agruments;
            if (alias is null)
            {
                throw new ArgumentNullException(nameof(alias));
            }
            if (indirectPool is null)
            {
                throw new ArgumentNullException(nameof(indirectPool));
            }
            //2. load source data and check
            var indirectPoolLibrary = await this.provider.GetService<IIndirectPoolLibraryRepository>()
                                       .FindByProposalAsync(alias.Proposal);
            // The pool is looked up only within this proposal's library, so an ID that exists
            // elsewhere still raises IndirectPoolNotFoundException.
            IndirectPool selectedIndirectPool = indirectPoolLibrary.GetElementBy(indirectPool)
                                        ?? throw new IndirectPoolNotFoundException(indirectPool);

            // Stores the found pool's own Id rather than the incoming argument, paired with a
            // false flag.
            alias.AssignIndirectPool(IndirectPoolInfo.Create(NullableId.Create(selectedIndirectPool.Id), false));
            // Name verification runs against the alias as already updated, after the assignment
            // above.
            await VerifyNameIdentityAsync(alias);
        }
    }
}
