/*
 * Imports one alias into a proposal. Each part of the alias (resource, indirect pool, rate band,
 * accounting calendar, resource field values and local custom field values) is matched against the
 * proposal's libraries: an existing entry's id is reused, or the source is added as a new entry.
 * The resolving helpers run in a fixed order and write their results back into the alias's own
 * parts through Update and MarkAsProcessed, so a part already marked processed is skipped on later
 * calls. ImportAsync builds a ResourceIdentity from the resolved ids and hands it to the
 * task-alias service, then builds a ResourceAlias and checks its name for duplicates. It returns a
 * failed, skipped or successful ImportAliasResult.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;
using VALNOTEC.BELROTIX.Estimator.Domain.Import.Data;
using VALNOTEC.BELROTIX.Estimator.Domain.Import.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Import.Services
{
    public sealed class ImportAliasService : IImportAliasService
    {
        /// <summary>
        /// Every repository and service this class uses is looked up from this provider at the
        /// point of use rather than held in a field.
        /// </summary>
        private readonly IServiceProvider provider;

        public ImportAliasService(IServiceProvider provider)
        {
            this.provider = provider ?? throw new ArgumentNullException("provider");
        }

        /// <summary>
        /// The steps run in order: source parts, then local custom field values, then the
        /// task-alias service, and only then the name duplicate check, so Process has already run
        /// when a duplicate name fails the import; pbsAliases may be null and is passed on as
        /// given.
        /// </summary>
        public async Task<ImportAliasResult> ImportAsync(AliasInfo alias, ProposalManagement.Model.Proposal proposal, IList<Guid> aliasIds, IList<ResourceAlias> pbsAliases = null)
        {
            if (alias == null)
            {
                throw new ArgumentNullException("alias");
            }

            if (proposal == null)
            {
                throw new ArgumentNullException("proposal");
            }

            if (aliasIds == null)
            {
                throw new ArgumentNullException("aliasIds");
            }

            // The alias itself is passed as the ISourceDataProvider, so after this call its parts
            // hold resolved ids and processed flags, and any library additions have already been
            // sent to the repositories.
            var sourceData = await ProcessSourceDataAsync(this.provider, alias, proposal.Id);

            var newAlias = alias;
            // no accounting calendar for pools => remove cal conflicts
            if (!proposal.HasPeriod && !sourceData.AccountingCalendar.Id.IsNull)
            {
                // Both the resolved data and the alias are reset, so neither the identity nor the
                // alias passed on below refers to the calendar; when there is no calendar id, the
                // original alias is kept.
                sourceData.AccountingCalendar = ProposalManagement.Model.AccountingCalendarInfo.Empty;
                // The alias is rebuilt from the original's parts with null in one position, and
                // every later step uses newAlias.
                newAlias = AliasInfo.Factory.Create(alias.Id, alias.PBS, alias.Resource, alias.IndirectPool, alias.RateBand, alias.ResourceFields, alias.CustomFields, null, alias.AliasName, alias.ResourceIdType);
            }

            // A custom field that cannot be found stops the import here, after the source parts
            // have already been resolved and saved.
            var importValues = await ProcessLocalIdentityAsync(this.provider, newAlias.CustomFields);
            if(importValues.HasError)
            {
                return ImportAliasResult.Factory.Fail(newAlias, importValues.Error);
            }

            // The identity combines the resolved library ids and conflict flags with the local
            // custom field value ids, and it is shared by the task-alias service and the
            // ResourceAlias below.
            var identity = ResourceIdentity.Factory.Import(
                           sourceData.Resource,
                           sourceData.IndirectPool,
                           sourceData.RateBand,
                           sourceData.ResourceFields,
                           importValues.Success,
                           sourceData.AccountingCalendar);
            var serv = this.provider.GetService<IProcessTaskAliasService>();
            // Process may report Skipped instead of an error; that flag is read only at the end,
            // so a skipped alias still goes through the name duplicate check.
            var aliashResult = await serv.Process(newAlias, identity, aliasIds, pbsAliases);
            if (aliashResult.HasError)
            {
                return ImportAliasResult.Factory.Fail(newAlias, aliashResult.Error);
            }

            // This is built even when the task-alias step skipped the alias, so that its name can
            // be checked for duplicates.
            var resourceAlias = ResourceAlias.Factory.Import(new EntityId(newAlias.Id), proposal.Id, new EntityId(newAlias.PBS.Id), newAlias.AliasName, identity);
            var verificationResult = await this.provider.GetService<IVerifyResourceAliasIdentityService>().IsDuplicatedAsync(resourceAlias);
            if (verificationResult.IsNameDuplicated)
            {
                return ImportAliasResult.Factory.Fail(newAlias, verificationResult.GetReason());
            }

            // A skipped alias yields Skip with a fixed message and no ResourceAlias; otherwise the
            // ResourceAlias is returned in a Success result.
            return aliashResult.Skipped
                    ? ImportAliasResult.Factory.Skip(newAlias, "Alias already exists")
                    : ImportAliasResult.Factory.Success(resourceAlias);
        }

        /// <summary>
        /// Each resolver is awaited before the next starts, and the now-updated parts are then read
        /// back into a SourceDataInfo; the resource fields are the only part whose resolver returns
        /// them directly.
        /// </summary>
        static async Task<SourceDataInfo> ProcessSourceDataAsync(IServiceProvider provider, ISourceDataProvider dataProvider, EntityId proposal)
        {
            await ProcessResourceDataAsync(provider, dataProvider, proposal);
            await ProcessIndirectPoolDataAsync(provider, dataProvider, proposal);
            await ProcessRateBandDataAsync(provider, dataProvider, proposal);
            await ProcessAccountingCalendarDataAsync(provider, dataProvider, proposal);
            var customFields = await ProcessResourceFieldDataAsync(provider, dataProvider, proposal);


            // Resource is read without a null check, while the pool, rate band and calendar fall
            // back to their Empty values when absent.
            return new SourceDataInfo
            {
                Resource = ProposalManagement.Model.ResourceInfo.Create(dataProvider.Resource.Id, dataProvider.Resource.InputType, dataProvider.Resource.IsConflicted),
                IndirectPool = dataProvider.IndirectPool != null ? ProposalManagement.Model.IndirectPoolInfo.Create(dataProvider.IndirectPool.Id, dataProvider.IndirectPool.IsConflicted) : ProposalManagement.Model.IndirectPoolInfo.Empty,
                RateBand = dataProvider.RateBand != null ? ProposalManagement.Model.RateBandInfo.Create(dataProvider.RateBand.Id, dataProvider.RateBand.InputType, dataProvider.RateBand.IsConflicted) : ProposalManagement.Model.RateBandInfo.Empty,
                AccountingCalendar = dataProvider.AccountingCalendar != null ? ProposalManagement.Model.AccountingCalendarInfo.Create(dataProvider.AccountingCalendar.Id, dataProvider.AccountingCalendar.IsConflicted) : ProposalManagement.Model.AccountingCalendarInfo.Empty,
                ResourceFields = customFields
            };
        }

        /// <summary>
        /// Returns at once when the resource is already processed, so repeated imports do not look
        /// it up again.
        /// </summary>
        static async Task ProcessResourceDataAsync(IServiceProvider provider, ISourceDataProvider dataProvider, EntityId proposal)
        {
            if(dataProvider.Resource.IsProcessed)
            {
                return;
            }

            var repository = provider.GetService<IResourceLibraryRepository>();
            var rLibrary = await repository.FindByProposalAsync(proposal);

            // Example: if the library already holds a resource with the source's name, the source
            // takes that resource's id and conflict flag; otherwise the source is added as a new
            // conflicted resource.
            var resource = rLibrary.GetResourceInfo(new StandardName(dataProvider.Resource.Name));
            if (resource.HasValue)
            {
                // update with existing value
                dataProvider.Resource.Update(resource.Id.Value);
            }
            else
            {
                // import new value as a duplicated resource
                var source = dataProvider.Resource;
                // The new resource copies the source's id, name, description, type, class and
                // input type, and the library is saved after the resource is added.
                var newResource = Resource.Factory.Create(new EntityId(source.Id), new StandardName(source.Name), new StandardText(source.Description), 
                                                         new StandardName(source.Type), new OptionalName(source.Class), new StandardName(source.InputType));
                rLibrary.AddConflictedResource(newResource);
                repository.Update(rLibrary);
                dataProvider.Resource.Update(newResource.Id.Value);
            }
            // A newly added resource is always marked conflicted, while a matched one keeps the
            // library entry's Conflicted value.
            dataProvider.Resource.MarkAsProcessed(resource.HasValue ? resource.Conflicted : true);
        }

        static async Task ProcessIndirectPoolDataAsync(IServiceProvider provider, ISourceDataProvider dataProvider, EntityId proposal)
        {
            // A missing pool counts as processed, because the null-conditional yields null and ??
            // turns it into true, so an alias without a pool skips this step.
            if (dataProvider.IndirectPool?.IsProcessed ?? true)
            {
                return;
            }

            var repository = provider.GetService<IIndirectPoolLibraryRepository>();
            var pLibrary = await repository.FindByProposalAsync(proposal);

            var pool = pLibrary.GetIndirectPoolInfo(new StandardName(dataProvider.IndirectPool.Name));
            if (pool.HasValue)
            {
                // update existing pool
                dataProvider.IndirectPool.Update(pool.Id.Value);
            }
            else
            {
                // Unlike the resource branch, the source id is not replaced here: the new pool is
                // created with new EntityId(source.Id), so the source keeps the id of the element
                // just added.
                var source = dataProvider.IndirectPool;
                var newPool = IndirectPool.Factory.Create(new EntityId(source.Id), new StandardName(source.Name), new StandardText(source.Description));
                pLibrary.AddConflictedElement(newPool);
                repository.Update(pLibrary);
            }
            dataProvider.IndirectPool.MarkAsProcessed(pool.HasValue ? pool.Conflicted : true);
        }

        static async Task ProcessRateBandDataAsync(IServiceProvider provider, ISourceDataProvider dataProvider, EntityId proposal)
        {
            // The rate band follows the pool pattern: it is skipped when absent or processed,
            // matched by name, and otherwise added as conflicted under the source's own id.
            if (dataProvider.RateBand?.IsProcessed ?? true)
            {
                return;
            }

            var repository = provider.GetService<IRateBandLibraryRepository>();
            var rLibrary = await repository.FindByProposalAsync(proposal);

            var band = rLibrary.GetRateBandInfo(new StandardName(dataProvider.RateBand.Name));
            if (band.HasValue)
            {
                // update existing band
                dataProvider.RateBand.Update(band.Id.Value);
            }
            else
            {
                var source = dataProvider.RateBand;
                var newBand = RateBand.Factory.Create(new EntityId(source.Id), new StandardName(source.Name), new StandardText(source.Description), new StandardName(source.InputType));
                rLibrary.AddConflictedRateBand(newBand);
                repository.Update(rLibrary);
            }
            dataProvider.RateBand.MarkAsProcessed(band.HasValue ? band.Conflicted : true);
        }

        static async Task ProcessAccountingCalendarDataAsync(IServiceProvider provider, ISourceDataProvider dataProvider, EntityId proposal)
        {
            // The accounting calendar follows the same pattern, and a new calendar also carries
            // the source's AccountingHours.
            if (dataProvider.AccountingCalendar?.IsProcessed ?? true)
            {
                return;
            }

            var repository = provider.GetService<IAccountingCalendarLibraryRepository>();
            var cLibrary = await repository.FindByProposalAsync(proposal);

            var calendar = cLibrary.GetAccountingCalendarInfoBy(new StandardName(dataProvider.AccountingCalendar.Name));
            if (calendar.HasValue)
            {
                // update existing calendar
                dataProvider.AccountingCalendar.Update(calendar.Id.Value);
            }
            else
            {
                var source = dataProvider.AccountingCalendar;
                var newCalendar = AccountingCalendar.Factory.Create(new EntityId(source.Id), new StandardName(source.Name), new StandardText(source.Description), source.AccountingHours);
                cLibrary.AddConflictedAccountingCalendar(newCalendar);
                repository.Update(cLibrary);
            }
            dataProvider.AccountingCalendar.MarkAsProcessed(calendar.HasValue ? calendar.Conflicted : true);
        }



        /// <summary>
        /// Returns one ResourceFieldInfo for each source field whose definition exists in the
        /// proposal's field library; fields not found there are left out of the list.
        /// </summary>
        static async Task<List<ResourceFieldInfo>> ProcessResourceFieldDataAsync(IServiceProvider provider, ISourceDataProvider dataProvider, EntityId proposal)
        {
            var fields = new List<ResourceFieldInfo>();

            // With no fields, the library is never loaded and an empty list is returned.
            if (dataProvider.ResourceFields.Count == 0)
            {
                return fields;
            }

            var repository = provider.GetService<IResourceFieldLibraryRepository>();
            var fLibrary = await repository.FindByProposalAsync(proposal);

            foreach (var item in dataProvider.ResourceFields.GetItems())
            {
                var field = fLibrary.GetResourceFieldBy(new EntityId(item.Definition));

                // processed as part of local identity
                if (field == null)
                {
                    continue;
                }

                if (!item.Value.IsProcessed) // resolve value conflicts 
                {
                    // The field is matched by definition id and its value by name; a new value is
                    // added as conflicted under the source's id, and the field and the library are
                    // saved once for each new value.
                    var value = field.GetResourceFieldInfo(new SpecialFieldValueName(item.Value.Value));
                    if (value != null) // a value with same field and name already exists => use it
                    {
                        item.Value.Update(value.Value.Value);
                    }
                    else // create new value, conflicted
                    {
                        var source = item.Value;
                        var newValue = ResourceFieldValue.Factory.Create(new EntityId(source.Id), new SpecialFieldValueName(source.Value), new StandardText(source.Description));
                        field.AddConflictedValue(newValue);
                        fLibrary.Update(field);
                        repository.Update(fLibrary);
                    }
                    item.Value.MarkAsProcessed(value != null ? value.Conflicted : true);
                }

                // Values that were already processed are added too, so every matched field appears
                // in the result with its current value id and conflict flag.
                fields.Add(ResourceFieldInfo.Create(field.Id, new EntityId(item.Value.Id), item.Value.IsConflicted));
            }

            return fields;
        }

        /// <summary>
        /// Returns an error result on the first definition that is not found; by then, earlier
        /// assignments have already been updated and saved.
        /// </summary>
        static async Task<LocalResourceFieldValuesImportResult> ProcessLocalIdentityAsync(IServiceProvider provider, CustomResourceFieldAssignmentCollection customFields)
        {
            var repository = provider.GetService<ILocalResourceCustomFieldRepository>();

            var customFieldValues = new List<LocalResourceFieldInfo>();

            foreach (var assignment in customFields.GetItems())
            {
                if (!assignment.Value.IsProcessed)
                {
                    var customField = await repository.FindByAsync(new EntityId(assignment.Definition));
                    if(customField == null)
                    {
                        return new LocalResourceFieldValuesImportResult("Custom Resource Field not found");
                    }

                    // When no value with this name exists, the imported value takes the
                    // assignment's own id, so the assignment needs no Update; when one exists, the
                    // assignment takes that value's id.
                    var value = customField.FindValue(new SpecialFieldValueName(assignment.Value.Value));
                    if (value == null)
                    {
                        customField.ImportValue(LocalResourceCustomFieldValue.Factory.Import(new EntityId(assignment.Value.Id), new SpecialFieldValueName(assignment.Value.Value), new StandardText(assignment.Value.Description)));
                        repository.Update(customField);
                    }
                    else
                    {
                        assignment.Value.Update(value.Id.Value);
                    }

                    // Local values are never flagged as conflicted, whether they were imported or
                    // reused.
                    assignment.Value.MarkAsProcessed(isConflicted: false);
                }

                // Every assignment adds an entry, whether it was processed on this call or
                // earlier.
                customFieldValues.Add(LocalResourceFieldInfo.Create(new EntityId(assignment.Definition), new EntityId(assignment.Value.Id)));
            }

            return new LocalResourceFieldValuesImportResult(customFieldValues);
        }

        sealed class LocalResourceFieldValuesImportResult
        {
            public LocalResourceFieldValuesImportResult(IEnumerable<LocalResourceFieldInfo> success)
            {
                this.Success = success;
                this.Error = null;
            }
            public LocalResourceFieldValuesImportResult(string error)
            {
                this.Error = error;
                // In the error case Success is an empty array rather than null, so it can be read
                // without a null check.
                this.Success = new LocalResourceFieldInfo[] { };
            }

            public string Error { get; private set; }
            public bool HasError
            {
                get
                {
                    // A null or empty message counts as no error.
                    return !string.IsNullOrEmpty(this.Error);
                }
            }

            public IEnumerable<LocalResourceFieldInfo> Success { get; private set; }
        }
    }
}
