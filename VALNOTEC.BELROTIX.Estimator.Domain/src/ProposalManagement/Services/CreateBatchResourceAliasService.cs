/*
 * Creates resource aliases for one proposal in a batch, resolving each item's names against
 * libraries that are loaded once per batch. CreateBatchAsync loads six libraries through
 * GetLibraryDataAsync. For each item it then finds the PBS, resolves names to ids in
 * ResolveIdentityData, builds a ResourceIdentity and creates and stores the alias. A failing item
 * is recorded and the loop goes on. Local field values named by items but not yet defined are
 * added to the shared definitions, and LocalFieldLibraryData keeps track of them so the changed
 * definitions can be written back after the loop.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Results;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    public sealed class CreateBatchResourceAliasService : ICreateBatchResourceAliasService
    {
        /// <summary>
        /// Wraps the proposal's local custom field definitions for one batch and records which
        /// definitions gained values while items were resolved.
        /// </summary>
        public sealed class LocalFieldLibraryData
        {
            private IEnumerable<LocalResourceCustomField> data;
            /// <summary>
            /// Holds each changed definition at most once, since AddValue checks by Id before
            /// adding.
            /// </summary>
            private List<LocalResourceCustomField> modified;

            public LocalFieldLibraryData(IEnumerable<LocalResourceCustomField> data)
            {
                this.data = data;
                this.modified = new List<LocalResourceCustomField>();
            }

            public LocalResourceCustomField GetDefinition(EntityId id) =>
                this.data.FirstOrDefault(d => d.Id == id);

            /// <summary>
            /// Looks up a value on the definition by name and returns its id. If no value has that
            /// name, it creates one with a fresh id, adds it to the definition and marks the
            /// definition modified. The definition object itself changes, so when a later item
            /// names the same value the lookup finds it and reuses its id instead of adding it
            /// again.
            /// </summary>
            public EntityId AddValue(LocalResourceCustomField definition, SpecialFieldValueName value)
            {
                var valueModel = definition.GetValues().FirstOrDefault(v => v.Name == value);
                if (valueModel == null)
                {
                    var newValue = LocalResourceCustomFieldValue.Factory.Create(EntityId.NextId(), value);
                    definition.AddValue(newValue);
                    if (!this.modified.Any(m => m.Id == definition.Id))
                    {
                        this.modified.Add(definition);
                    }

                    return newValue.Id;
                }
                else
                {
                    return valueModel.Id;
                }
            }

            /// <summary>
            /// Returns the live tracking list, which CreateBatchAsync reads only after every item
            /// has been processed.
            /// </summary>
            public IEnumerable<LocalResourceCustomField> GetModified() => this.modified;
        }

        private readonly IServiceProvider provider;

        public CreateBatchResourceAliasService(IServiceProvider provider)
        {
            this.provider = provider ?? throw new ArgumentNullException(nameof(provider));
        }

        public async Task<BatchDomainResult> CreateBatchAsync(ResourceAliasBatchInfo[] items, Proposal proposal)
        {
            if (items == null) throw new ArgumentNullException(nameof(items));
            if (proposal == null) throw new ArgumentNullException(nameof(proposal));

            var success = new List<DomainSuccessResult>();
            var failed = new List<DomainFailResult>();
            // Loaded once before the loop and shared by every item, so a local field value added
            // while resolving one item is visible to the items after it.
            var libraryData = await GetLibraryDataAsync(proposal.Id, provider);
            IResourceAliasRepository repository = provider.GetService<IResourceAliasRepository>();
            IProposalBreakdownStructureRepository pbsRepository = provider.GetService<IProposalBreakdownStructureRepository>();
            ICreateResourceAliasService service = provider.GetService<ICreateResourceAliasService>();
            IProposalBreakdownStructureCache pbsCache = provider.GetService<IProposalBreakdownStructureCache>();

            foreach (ResourceAliasBatchInfo item in items)
            {
                // Any exception is caught here, whether from a missing PBS, from resolution or
                // from creation. It becomes a fail result carrying the item's id and message, and
                // the remaining items still run.
                try
                {
                    var pbs = await pbsRepository.FindByAsync(item.PBS, pbsCache);
                    if (pbs == null) throw new PBSNotFoundException(item.PBS);

                    IdentityData identityData = ResolveIdentityData(item, libraryData);
                    // Runs after resolution, so errors about unknown names are reported before
                    // this one; a calendar resolved for a proposal without a period makes the item
                    // fail.
                    if (!identityData.AccountingCalendar.IsNull && !proposal.HasPeriod)
                        throw new InvalidOperationException("The proposal needs period of performance dates to set an accounting calendar.");

                    ResourceIdentity identity = CreateIdentity(identityData);

                    ResourceAlias alias = await service.CreateAsync(item.Id, new ResourceAliasAggregateInfo(proposal, pbs), new StandardName(item.Name), identity, Data.Proposal.ResourceAliasType.Direct);
                    await repository.CreateAsync(alias);
                    success.Add(new DomainSuccessResult(alias));
                }
                catch (Exception ex)
                {
                    failed.Add(new DomainFailResult(item.Id, ex.Message));
                }
            }

            var localFieldRepository = provider.GetService<ILocalResourceCustomFieldRepository>();
            // Values added during resolution stay on their definitions even when that item fails
            // later, at the period check or at alias creation, and those definitions are still
            // updated here.
            foreach (var modifiedDefinition in libraryData.Item5.GetModified())
                localFieldRepository.Update(modifiedDefinition);

            return new BatchDomainResult { Success = success, Failed = failed };
        }

        /// <summary>
        /// Maps each resolved piece to its info object. The resource and rate band pass their id
        /// and input type, and the two field lists are projected pair by pair into field-to-value
        /// infos.
        /// </summary>
        private static ResourceIdentity CreateIdentity(IdentityData identityData) => ResourceIdentity.Factory.Create(
            ResourceInfo.Create(identityData.Resource.Key, identityData.Resource.Value),
            IndirectPoolInfo.Create(identityData.IndirectPool),
            RateBandInfo.Create(identityData.RateBand.Key, identityData.RateBand.Value),
            identityData.ResourceFields.Select(f => ResourceFieldInfo.Create(f.Key, f.Value)),
            identityData.LocalFields.Select(f => LocalResourceFieldInfo.Create(f.Key, f.Value)),
            AccountingCalendarInfo.Create(identityData.AccountingCalendar));

        /// <summary>
        /// Turns the names and ids in one batch item into library ids and throws on the first one
        /// that cannot be found or is not allowed. The tuple holds, in order, the resource,
        /// indirect pool, rate band, resource field, local field and accounting calendar libraries.
        /// </summary>
        private static IdentityData ResolveIdentityData(ResourceAliasBatchInfo item, Tuple<ResourceLibrary, IndirectPoolLibrary, RateBandLibrary, ResourceFieldLibrary, LocalFieldLibraryData, AccountingCalendarLibrary> library)
        {
            if (item.Resource == null) throw new ArgumentNullException(nameof(Resource));
            Resource resource = library.Item1.GetResourceBy(item.Resource);
            if (resource == null) throw new ResourceNotFoundException(item.Resource);
            var resourceInfo = new KeyValuePair<NullableId, StandardName>(NullableId.Create(resource.Id), resource.InputType);

            IndirectPool indirectPool = null;
            // Indirect pool is optional: a null or valueless entry leaves the pool null and the id
            // NullableId.Null, while a given name that is not in the library throws.
            if (item.IndirectPool?.HasValue ?? false)
            {
                indirectPool = library.Item2.GetElementBy(new StandardName(item.IndirectPool.Value));
                if (indirectPool == null) throw new IndirectPoolNotFoundException(item.IndirectPool.Value);
            }

            NullableId indirectPoolId = indirectPool != null ? NullableId.Create(indirectPool.Id) : NullableId.Null;

            RateBand rateBand = null;
            if (item.RateBand?.HasValue ?? false)
            {
                rateBand = library.Item3.GetRateBandBy(new StandardName(item.RateBand.Value));
                if (rateBand == null) throw new RateBandNotFoundException(item.RateBand.Value);
            }

            // Without a rate band the pair holds NullableId.Null and a null name.
            var rateBandInfo = rateBand != null ? new KeyValuePair<NullableId, StandardName>(NullableId.Create(rateBand.Id), rateBand.InputType) : new KeyValuePair<NullableId, StandardName>(NullableId.Null, null);

            var accountingCalendarId = NullableId.Null;
            if (item.AccountingCalendar?.HasValue ?? false)
            {
                // A calendar is accepted only when the resolved resource's input type is "Hours";
                // for any other type the item is rejected even if the calendar exists.
                if ((string)resource.InputType == "Hours")
                {
                    var accountingCalendar = library.Item6.GetAccountingCalendarBy(new StandardName(item.AccountingCalendar.Value));
                    if (accountingCalendar == null) throw new AccountingCalendarNotFoundException(item.AccountingCalendar.Value);
                    accountingCalendarId = NullableId.Create(accountingCalendar.Id);
                }
                else
                {
                    throw new InvalidOperationException("Only resources with rate type 'Hours' can use an accounting calendar.");
                }
            }

            // Both the field name and the value name must already exist in the resource field
            // library; unlike local fields, no values are created here.
            var resourceFields = new List<KeyValuePair<EntityId, EntityId>>();
            foreach (var fieldValue in item.ResourceFields)
            {
                ResourceField field = library.Item4.GetResourceFieldBy(new StandardName(fieldValue.Key));
                if (field == null) throw new ResourceFieldNotFoundException(new StandardName(fieldValue.Key));

                ResourceFieldValue value = field.GetValueBy(new SpecialFieldValueName(fieldValue.Value));
                if (value == null) throw new ResourceFieldValueNotFoundException(new SpecialFieldValueName(fieldValue.Value));

                resourceFields.Add(new KeyValuePair<EntityId, EntityId>(field.Id, value.Id));
            }

            var localFields = new List<KeyValuePair<EntityId, EntityId>>();
            foreach (var localValue in item.LocalFields)
            {
                // A key that does not parse as a GUID is skipped silently rather than failing the
                // item.
                if (!Guid.TryParse(localValue.Key, out var fieldId)) continue;

                var definition = library.Item5.GetDefinition(new EntityId(fieldId));
                if (definition == null) throw new CustomResourceFieldNotFoundException(new EntityId(fieldId));

                EntityId valueId = null;
                // A value that parses as a GUID is taken as the id of an existing value. Any other
                // text is treated as a value name, which AddValue finds or creates; for example,
                // "Blue" reuses a value named Blue or adds a new one.
                if (Guid.TryParse(localValue.Value, out Guid valueGuid))
                {
                    valueId = definition.GetValueBy(new EntityId(valueGuid)).Id;
                }
                else
                {
                    valueId = library.Item5.AddValue(definition, new SpecialFieldValueName(localValue.Value));
                }
                localFields.Add(new KeyValuePair<EntityId, EntityId>(definition.Id, valueId));
            }

            // Each call gives the identity data a new id from EntityId.NextId.
            return new IdentityData(EntityId.NextId(), resourceInfo, indirectPoolId, rateBandInfo, resourceFields, localFields, accountingCalendarId);
        }

        /// <summary>
        /// Awaits each repository in turn, each lookup finishing before the next starts, and wraps
        /// the local field definitions in LocalFieldLibraryData so additions made during the batch
        /// can be tracked.
        /// </summary>
        private static async Task<Tuple<ResourceLibrary, IndirectPoolLibrary, RateBandLibrary, ResourceFieldLibrary, LocalFieldLibraryData, AccountingCalendarLibrary>> GetLibraryDataAsync(EntityId proposal, IServiceProvider provider)
        {
            var resourceLibrary = await provider.GetService<IResourceLibraryRepository>().FindByProposalAsync(proposal);
            var indirectPoolLibrary = await provider.GetService<IIndirectPoolLibraryRepository>().FindByProposalAsync(proposal);
            var rateBandLibrary = await provider.GetService<IRateBandLibraryRepository>().FindByProposalAsync(proposal);
            var accountingCalendarLibrary = await provider.GetService<IAccountingCalendarLibraryRepository>().FindByProposalAsync(proposal);
            var resourceFieldLibrary = await provider.GetService<IResourceFieldLibraryRepository>().FindByProposalAsync(proposal);
            var localFields = await provider.GetService<ILocalResourceCustomFieldRepository>().FindAllAsync(proposal);

            return Tuple.Create(resourceLibrary, indirectPoolLibrary, rateBandLibrary, resourceFieldLibrary, new LocalFieldLibraryData(localFields), accountingCalendarLibrary);
        }
    }
}
