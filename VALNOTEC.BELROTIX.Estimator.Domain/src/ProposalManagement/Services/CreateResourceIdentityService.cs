/*
 * Builds a ResourceIdentity from IdentityData after a validator chosen by the caller approves it.
 * CreateAsync awaits the validator and throws if the result reports any error. It then maps each
 * part of the data through a small static helper into the info object the factory expects. Because
 * the validator is passed on each call, the same service serves whichever rules the caller picks,
 * such as the alias or travel validators.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    public sealed class CreateResourceIdentityService : ICreateResourceIdentityService
    {
        private readonly IServiceProvider provider;

        public CreateResourceIdentityService(IServiceProvider provider)
        {
            this.provider = provider ?? throw new ArgumentNullException("provider");
        }

        public async Task<ResourceIdentity> CreateAsync(IdentityData identityData, IValidateIdentityDataService validator)
        {
            if(identityData == null) { throw new ArgumentNullException("identityData"); }
            if(validator == null) { throw new ArgumentNullException("validator"); }

            var validationResult = await validator.ValidateAsync(identityData);

            // The exception says nothing of which flag failed, so callers who need that must run
            // the validator themselves and read ValidateIdentityDataResult. For example, if a
            // calendar is given on an alias item whose input type is not "Hours", the alias
            // validator sets AccountingCalendar to false, HasErrors becomes true and this line
            // throws.
            if(validationResult.HasErrors) { throw new InvalidOperationException("Invalid Identity Data"); }

            return ResourceIdentity.Factory.Create(CreateResource(identityData.Resource),
                                                   CreateIndirectPool(identityData.IndirectPool),
                                                   CreateRateBand(identityData.RateBand),
                                                   CreateResourceFields(identityData.ResourceFields),
                                                   CreateLocalFields(identityData.LocalFields),
                                                   CreateAccountingCalendar(identityData.AccountingCalendar));
        }

        /// <summary>
        /// Key is the resource id, which may be null, and Value is its name; both go to
        /// ResourceInfo.Create unchanged.
        /// </summary>
        private static ResourceInfo CreateResource(KeyValuePair<NullableId, StandardName> source)
        {
            return ResourceInfo.Create(source.Key, source.Value, false);
        }

        private static IndirectPoolInfo CreateIndirectPool(NullableId id)
        {
            return IndirectPoolInfo.Create(id, false);
        }

        private static RateBandInfo CreateRateBand(KeyValuePair<NullableId, StandardName> source)
        {
            return RateBandInfo.Create(source.Key, source.Value, false);
        }

        private static AccountingCalendarInfo CreateAccountingCalendar(NullableId id)
        {
            return AccountingCalendarInfo.Create(id, false);
        }

        /// <summary>
        /// Select is deferred, so ResourceFieldInfo objects are built only when the factory
        /// enumerates the result, and built again on each further enumeration.
        /// </summary>
        private static IEnumerable<ResourceFieldInfo> CreateResourceFields(IEnumerable<KeyValuePair<EntityId, EntityId>> source)
        {
            return source.Select(s => ResourceFieldInfo.Create(s.Key, s.Value, false));
        }

        private static IEnumerable<LocalResourceFieldInfo> CreateLocalFields(IEnumerable<KeyValuePair<EntityId, EntityId>> source)
        {
            return source.Select(s => LocalResourceFieldInfo.Create(s.Key, s.Value));
        }
    }
}
