/*
 * Clears an existing alias's accounting calendar by assigning the empty value, then re-runs the
 * inherited name and identity verification. The alias's identity has changed, so it may now clash
 * with another alias.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;

using System;
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    public sealed class RemoveResourceAliasAccountingCalendarService : BaseResourceAliasIdentityVerificationService, IRemoveResourceAliasAccountingCalendarService
    {
        public RemoveResourceAliasAccountingCalendarService(IServiceProvider provider) : base(provider)
        {

        }

        async public Task RemoveAsync(ResourceAlias alias)
        {
            if (alias == null)
                throw new ArgumentNullException(nameof(alias));

            alias.AssignAccountingCalendar(AccountingCalendarInfo.Empty);

            await base.VerifyNameIdentityAsync(alias);
        }
    }
}
