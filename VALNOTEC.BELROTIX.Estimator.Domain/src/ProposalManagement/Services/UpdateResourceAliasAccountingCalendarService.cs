/*
 * Assigns a library accounting calendar to an alias, but only after the alias's whole identity,
 * with the new calendar substituted, passes identity data validation. The calendar must exist in
 * the proposal's accounting calendar library. After assignment the inherited name and identity
 * verification runs, so a clash with another alias throws after the calendar has been set.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    public sealed class UpdateResourceAliasAccountingCalendarService : BaseResourceAliasIdentityVerificationService, IUpdateResourceAliasAccountingCalendarService
    {
        public UpdateResourceAliasAccountingCalendarService(IServiceProvider provider) : base(provider)
        {

        }

        async public Task UpdateAsync(ResourceAlias alias, EntityId accountingCalendar)
        {
            if (alias == null)
                throw new ArgumentNullException(nameof(alias));

            if (accountingCalendar == null)
                throw new ArgumentNullException(nameof(accountingCalendar));

            var repository = provider.GetService<IAccountingCalendarLibraryRepository>();
            var library = await repository.FindByProposalAsync(alias.Proposal);
            // An id not found in the proposal's library throws before anything is built or
            // changed.
            var data = library.GetAccountingCalendarBy(accountingCalendar) ??
                       throw new AccountingCalendarNotFoundException(accountingCalendar);

            var resourceIdentity = new KeyValuePair<NullableId, StandardName>(alias.Identity.Resource.Id, alias.Identity.Resource.InputType);
            // The identity data is rebuilt from the alias's current resource, indirect pool, rate
            // band and field lists. A missing indirect pool or rate band becomes NullableId.Null,
            // and a missing rate band also gives a null input type.
            var indirectId = alias.Identity.IndirectPool?.Id ?? NullableId.Null;
            var rateBandIdentity = new KeyValuePair<NullableId, StandardName>(alias.Identity.RateBand?.Id ?? NullableId.Null, alias.Identity.RateBand?.InputType);
            var resourceFields = alias.Identity.GetResourceFieldInfoList().Select(x => new KeyValuePair<EntityId, EntityId>(x.Definition, x.Value));
            var localFields = alias.Identity.GetLocalFieldInfoList().Select(x => new KeyValuePair<EntityId, EntityId>(x.Definition, x.Value));

            // Only the calendar differs from the current identity: the library calendar's id
            // replaces whatever calendar the alias holds.
            var identityData = new IdentityData(alias.Proposal, resourceIdentity, indirectId, rateBandIdentity, resourceFields, localFields, NullableId.Create(data.Id));

            var validation = await provider.GetService<IValidateAliasIdentityDataService>().ValidateAsync(identityData);
            // A failed validation throws here, so an invalid combination leaves the alias's
            // calendar unchanged.
            if (validation.HasErrors)
                throw new InvalidOperationException("Invalid Identity Data");

            alias.AssignAccountingCalendar(AccountingCalendarInfo.Create(NullableId.Create(data.Id), false));

            await base.VerifyNameIdentityAsync(alias);
        }
    }
}
