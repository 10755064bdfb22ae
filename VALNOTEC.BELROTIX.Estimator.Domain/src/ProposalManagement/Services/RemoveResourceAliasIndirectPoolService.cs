using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;

using System;
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    public sealed class RemoveResourceAliasIndirectPoolService : BaseResourceAliasIdentityVerificationService, IRemoveResourceAliasIndirectPoolService
    {
        public RemoveResourceAliasIndirectPoolService(IServiceProvider provider) : base(provider)
        {

        }

        async public Task RemoveAsync(ResourceAlias alias)
        {
            if (alias == null)
                throw new ArgumentNullException(nameof(alias));

            // Clearing the indirect pool changes the alias identity, so the inherited verification
            // below must run afterwards to catch a clash with another alias.
            alias.AssignIndirectPool(IndirectPoolInfo.Empty);

            await base.VerifyNameIdentityAsync(alias);
        }
    }
}
