/*
 * Removes an alias's rate band and, where the remaining input type is not "Hours", also drops its
 * accounting calendar, then re-verifies name and identity. The proposal's direct rate table
 * supplies the resource entry whose rate band decides which input type applies.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;

using System;
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    public sealed class RemoveResourceAliasRateBandService : BaseResourceAliasIdentityVerificationService, IRemoveResourceAliasRateBandService
    {
        public RemoveResourceAliasRateBandService(IServiceProvider provider) : base(provider)
        {

        }

        async public Task RemoveAsync(ResourceAlias alias)
        {
            if (alias == null)
                throw new ArgumentNullException(nameof(alias));

            var repository = provider.GetService<IDirectRateTableRepository>();
            var direct = await repository.FindByProposalAsync(alias.Proposal);
            // A resource absent from the proposal's direct rate table throws before the alias is
            // changed.
            var resource = direct.GetElement(alias.Identity.Resource.Id.Value) ??
                throw new ResourceNotFoundException(alias.Identity.Resource.Id.Value);

            // The rate band's input type decides when the table entry has a rate band; otherwise
            // the alias resource's own input type does. For example, a rate band typed "Days" on
            // an alias holding a calendar clears that calendar.
            if (resource.RateBand.HasValue)
            {
                if (resource.RateBand.InputType != "Hours" && alias.Identity.AccountingCalendar.HasValue)
                {
                    alias.AssignAccountingCalendar(AccountingCalendarInfo.Empty);
                }
            }
            else
            {
                if (alias.Identity.Resource.InputType != "Hours" && alias.Identity.AccountingCalendar.HasValue)
                {
                    alias.AssignAccountingCalendar(AccountingCalendarInfo.Empty);
                }
            }

            // The rate band is cleared in every branch, after any calendar change.
            alias.AssignRateBand(RateBandInfo.Empty);

            await base.VerifyNameIdentityAsync(alias);
        }
    }
}
