/*
 * Checks identity data for an alias item. It confirms that the referenced rate band, or else the
 * referenced resource, exists in the proposal's library, and that an accounting calendar is given
 * only where that item's input type is "Hours". Libraries are fetched through repositories
 * resolved from the service provider. A missing item throws instead of returning a flag. Every
 * other flag and every field entry is reported valid, so the calendar check is the only one that
 * can make HasErrors true.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    public sealed class ValidateAliasIdentityDataService : IValidateAliasIdentityDataService
    {
        private readonly IServiceProvider provider;

        public ValidateAliasIdentityDataService(IServiceProvider provider)
        {
            this.provider = provider ?? throw new ArgumentNullException("provider");
        }

        public async Task<ValidateIdentityDataResult> ValidateAsync(IdentityData identityData)
        {
            if(identityData == null ) { throw new ArgumentNullException("identityData"); }            

            var isValidAccountingCalendar = true;
            // A rate band id takes precedence: when one is set, the resource pair is not examined
            // at all.
            if(!identityData.RateBand.Key.IsNull)
            {
                var repository = this.provider.GetService<IRateBandLibraryRepository>();
                var rateBandLibrary = await repository.FindByProposalAsync(identityData.Proposal);
                // The conflicted lookup runs only if the regular lookup returns null.
                var rateBand = rateBandLibrary.GetRateBandBy(new EntityId(identityData.RateBand.Key.Value)) ??
                               rateBandLibrary.GetConflictedRateBandBy(new EntityId(identityData.RateBand.Key.Value));

                //rateBand is prestige, must exist
                if(rateBand == null) { throw new RateBandNotFoundException((EntityId)identityData.RateBand.Key.Value); }
                // With no calendar the check passes whatever the input type is. With a calendar,
                // InputType is cast to string and must equal "Hours" exactly, with case counted.
                isValidAccountingCalendar = identityData.AccountingCalendar.IsNull ? true : (string)rateBand.InputType == "Hours";
            }
            else
            {
                // Reached only when no rate band id is set, so the resource key is read as the id
                // to look up.
                var repository = this.provider.GetService<IResourceLibraryRepository>();
                var resourceLibrary = await repository.FindByProposalAsync(identityData.Proposal);
                var resource = resourceLibrary.GetResourceBy(new EntityId(identityData.Resource.Key.Value)) ??
                               resourceLibrary.GetConflictedResourceBy(new EntityId(identityData.Resource.Key.Value));

                //resource is prestige, must exist
                if(resource == null) { throw new ResourceNotFoundException((EntityId)identityData.Resource.Key.Value); }
                isValidAccountingCalendar = identityData.AccountingCalendar.IsNull ? true : (string)resource.InputType == "Hours";
            }            

            // Each field entry keeps its key and is marked true. ToList builds the lists now, so
            // later reads of HasErrors do not run the caller's sequences again.
            var validationResult = new ValidateIdentityDataResult()
            {
                Resource = true,
                IndirectPool = true,
                RateBand = true,
                AccountingCalendar = isValidAccountingCalendar,
                ResourceFields = identityData.ResourceFields.Select(f => new KeyValuePair<EntityId, bool>(f.Key, true)).ToList(),
                LocalFields = identityData.LocalFields.Select(f => new KeyValuePair<EntityId, bool>(f.Key, true)).ToList()
            };

            return validationResult;
        }
    }
}
