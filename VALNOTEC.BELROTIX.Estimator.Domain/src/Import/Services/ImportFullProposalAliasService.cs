/*
 * Resolves the named references carried by an imported alias (resource, optional indirect pool,
 * rate band and accounting calendar, resource fields and local custom fields) to ids from the
 * imported libraries, and builds a Direct ResourceAlias from them. The alias itself serves as the
 * IFullProposalSourceDataProvider: each lookup writes the id and conflict flag back into it and
 * marks that part processed, so a part already marked processed is not looked up again. A missing
 * library entry throws rather than giving a Fail result. After resolution, a task-alias processing
 * service taken from the provider decides whether the alias fails, is skipped or succeeds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNOTEC.BELROTIX.Estimator.Data.Proposal;
using VALNOTEC.BELROTIX.Estimator.Domain.Import.Data;
using VALNOTEC.BELROTIX.Estimator.Domain.Import.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using ResourceInfo = VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.ResourceInfo;
using IndirectPoolInfo = VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.IndirectPoolInfo;
using RateBandInfo = VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.RateBandInfo;
using AccountingCalendarInfo = VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.AccountingCalendarInfo;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Import.Services
{
    public sealed class ImportFullProposalAliasService : IImportFullProposalAliasService
    {
        /// <summary>
        /// Used only to resolve IImportFullProposalProcessTaskAliasService, which is looked up on
        /// every Import call rather than held.
        /// </summary>
        private readonly IServiceProvider provider;

        public ImportFullProposalAliasService(IServiceProvider provider)
        {
            this.provider = provider ?? throw new ArgumentNullException(nameof(provider));
        }

        /// <summary>
        /// Resolution runs first and may throw; the process service then decides the outcome, and
        /// Fail takes precedence over Skip, which takes precedence over Success.
        /// </summary>
        public ImportFullProposalAliasResult Import(ImportFullProposalAliasInfo alias, Proposal proposal, ImportedProposalDataResult importedData, IList<Guid> aliasIds, IList<ResourceAlias> pbsAliases)
        {
            if (alias == null) { throw new ArgumentNullException(nameof(alias)); }
            if (proposal == null) { throw new ArgumentNullException(nameof(proposal)); }
            if (aliasIds == null) { throw new ArgumentNullException(nameof(aliasIds)); }

            // Source data and local custom fields are both resolved before the identity is built,
            // because the identity needs their ids and conflict flags.
            var sourceData = ProcessSourceDataAsync(alias, importedData.SourceData);
            var localCustomFields = ProcessLocalIdentity(alias.CustomFields, importedData.LocalCustomFields);

            var identity = ResourceIdentity.Factory.Import(sourceData.Resource, sourceData.IndirectPool, sourceData.RateBand,
                sourceData.ResourceFields, localCustomFields.Success, sourceData.AccountingCalendar);

            // The process service gets the finished identity along with aliasIds and pbsAliases,
            // so all resolution must be complete before this call.
            var processResult = provider.GetService<IImportFullProposalProcessTaskAliasService>().Process(alias, identity, aliasIds, pbsAliases);
            if (processResult.HasError)
            {
                return ImportFullProposalAliasResult.Factory.Fail(alias, processResult.Error);
            }

            // The model is built before the Skip check but is only returned on Success; a skipped
            // alias gives just the alias and a message.
            var aliasModel = ResourceAlias.Factory.Import(new EntityId(alias.Id), proposal.Id, new EntityId(alias.PBS.Id), (StandardName)alias.AliasName, identity, ResourceAliasType.Direct);

            if (processResult.Skipped)
            {
                return ImportFullProposalAliasResult.Factory.Skip(alias, "Alias already exists");
            }

            return ImportFullProposalAliasResult.Factory.Success(aliasModel);
        }

        /// <summary>
        /// The four single-reference steps only mutate the provider's parts, while the
        /// resource-field step returns its list; the parts are read back afterwards to build
        /// SourceDataInfo. A null optional part becomes the matching Empty info.
        /// </summary>
        private static SourceDataInfo ProcessSourceDataAsync(IFullProposalSourceDataProvider dataProvider, ImportedSourceData sourceData)
        {
            ProcessResourceDataAsync(dataProvider, sourceData.ResourceLibrary);
            ProcessIndirectPoolDataAsync(dataProvider, sourceData.IndirectPoolLibrary);
            ProcessRateBandDataAsync(dataProvider, sourceData.RateBandLibrary);
            ProcessAccountingCalendarDataAsync(dataProvider, sourceData.AccountingCalendarLibrary);
            var resourceFields = ProcessResourceFieldDataAsync(dataProvider, sourceData.ResourceFieldLibrary);

            return new SourceDataInfo
            {
                Resource = ResourceInfo.Create(dataProvider.Resource.Id, dataProvider.Resource.InputType, dataProvider.Resource.IsConflicted),
                IndirectPool = dataProvider.IndirectPool != null ? IndirectPoolInfo.Create(dataProvider.IndirectPool.Id, dataProvider.IndirectPool.IsConflicted) : IndirectPoolInfo.Empty,
                RateBand = dataProvider.RateBand != null ? RateBandInfo.Create(dataProvider.RateBand.Id, dataProvider.RateBand.InputType, dataProvider.RateBand.IsConflicted) : RateBandInfo.Empty,
                AccountingCalendar = dataProvider.AccountingCalendar != null ? AccountingCalendarInfo.Create(dataProvider.AccountingCalendar.Id, dataProvider.AccountingCalendar.IsConflicted) : AccountingCalendarInfo.Empty,
                ResourceFields = resourceFields,
            };
        }

        private static void ProcessResourceDataAsync(IFullProposalSourceDataProvider dataProvider, ResourceLibrary library)
        {
            // Resource is required: unlike the optional parts it is dereferenced with no null
            // check, and an already processed resource keeps its stored id and conflict flag.
            if (dataProvider.Resource.IsProcessed) { return; }
            var info = library.GetResourceInfo(new StandardName(dataProvider.Resource.Name));

            // An unknown resource name aborts the whole import with an exception instead of a Fail
            // result.
            if (!info.HasValue) { throw new ResourceNotFoundException((StandardName)dataProvider.Resource.Name); }

            // Past the throw, info always has a value, so the conflict flag recorded is the
            // library's.
            dataProvider.Resource.Update(info.Id.Value);
            dataProvider.Resource.MarkAsProcessed(info.HasValue ? info.Conflicted : true);
        }

        private static void ProcessIndirectPoolDataAsync(IFullProposalSourceDataProvider dataProvider, IndirectPoolLibrary library)
        {
            // A null pool counts as processed through the ?? true, so a missing optional pool
            // skips the lookup and later maps to IndirectPoolInfo.Empty.
            if (dataProvider.IndirectPool?.IsProcessed ?? true) { return; }
            var info = library.GetIndirectPoolInfo(new StandardName(dataProvider.IndirectPool.Name));

            if (!info.HasValue) { throw new IndirectPoolNotFoundException((StandardName)dataProvider.IndirectPool.Name); }

            dataProvider.IndirectPool.Update(info.Id.Value);
            dataProvider.IndirectPool.MarkAsProcessed(info.HasValue ? info.Conflicted : true);
        }

        private static void ProcessRateBandDataAsync(IFullProposalSourceDataProvider dataProvider, RateBandLibrary library)
        {
            // Same rule as the indirect pool: a null rate band is skipped here and becomes
            // RateBandInfo.Empty.
            if (dataProvider.RateBand?.IsProcessed ?? true) { return; }
            var info = library.GetRateBandInfo(new StandardName(dataProvider.RateBand.Name));

            if (!info.HasValue) { throw new RateBandNotFoundException((StandardName)dataProvider.RateBand.Name); }

            dataProvider.RateBand.Update(info.Id.Value);
            dataProvider.RateBand.MarkAsProcessed(info.HasValue ? info.Conflicted : true);
        }

        private static void ProcessAccountingCalendarDataAsync(IFullProposalSourceDataProvider dataProvider, AccountingCalendarLibrary library)
        {
            // Same rule again: a null accounting calendar is skipped here and becomes
            // AccountingCalendarInfo.Empty.
            if (dataProvider.AccountingCalendar?.IsProcessed ?? true) { return; }
            var info = library.GetAccountingCalendarInfoBy(new StandardName(dataProvider.AccountingCalendar.Name));

            if (!info.HasValue) { throw new AccountingCalendarNotFoundException((StandardName)dataProvider.AccountingCalendar.Name); }

            dataProvider.AccountingCalendar.Update(info.Id.Value);
            dataProvider.AccountingCalendar.MarkAsProcessed(info.HasValue ? info.Conflicted : true);
        }

        /// <summary>
        /// For every assignment the field definition is looked up, even when its value is already
        /// processed, because rfModel.Id is needed for the result; only the value lookup depends on
        /// IsProcessed.
        /// </summary>
        private static List<ResourceFieldInfo> ProcessResourceFieldDataAsync(IFullProposalSourceDataProvider dataProvider, ResourceFieldLibrary library)
        {
            var result = new List<ResourceFieldInfo>();
            if (dataProvider.ResourceFields.Count == 0) { return result; }

            foreach (var assignment in dataProvider.ResourceFields.GetItems())
            {
                var rfModel = library.GetResourceFieldBy((StandardName)assignment.Definition);
                if (rfModel == null) { throw new ResourceFieldNotFoundException((StandardName)assignment.Definition); }

                if (!assignment.Value.IsProcessed)
                {
                    var value = rfModel.GetResourceFieldInfo(new SpecialFieldValueName(assignment.Value.Value));
                    if (value == null) { throw new ResourceFieldValueNotFoundException((SpecialFieldValueName)assignment.Value.Value); }

                    assignment.Value.Update(value.Value.Value);
                    assignment.Value.MarkAsProcessed();
                }

                // Resource field infos are always created with the conflicted flag false, whatever
                // the library lookup found.
                result.Add(ResourceFieldInfo.Create(rfModel.Id, new EntityId(assignment.Value.Id), false));
            }

            return result;
        }

        /// <summary>
        /// Local custom fields are matched by the assignment's Definition as an EntityId against
        /// the imported fields; with duplicate ids, FirstOrDefault takes the first match.
        /// </summary>
        private static LocalResourceFieldValuesImportResult ProcessLocalIdentity(CustomResourceFieldAssignmentCollection customFields, IEnumerable<LocalResourceCustomField> importedLocalCustomFields)
        {
            var success = new List<LocalResourceFieldInfo>();

            foreach (var assignment in customFields.GetItems())
            {
                if (!assignment.Value.IsProcessed)
                {
                    var resourceField = importedLocalCustomFields.FirstOrDefault(f => f.Id == new EntityId(assignment.Definition));
                    if (resourceField == null) { throw new CustomResourceFieldNotFoundException((EntityId)assignment.Definition); }

                    var resourceFieldValue = resourceField.FindValue(new SpecialFieldValueName(assignment.Value.Value));
                    if (resourceFieldValue == null) { throw new CustomResourceFieldValueNotFoundException((StandardName)assignment.Value.Value); }

                    assignment.Value.Update(resourceFieldValue.Id.Value);
                    // A resolved custom field value is always marked not conflicted.
                    assignment.Value.MarkAsProcessed(false);
                }

                success.Add(LocalResourceFieldInfo.Create(new EntityId(assignment.Definition), new EntityId(assignment.Value.Id)));
            }

            return new LocalResourceFieldValuesImportResult(success);
        }

        /// <summary>
        /// Carries only the resolved local field infos; its Success list goes straight into
        /// ResourceIdentity.Factory.Import.
        /// </summary>
        private sealed class LocalResourceFieldValuesImportResult
        {
            public LocalResourceFieldValuesImportResult(IEnumerable<LocalResourceFieldInfo> success)
            {
                this.Success = success;
            }

            public IEnumerable<LocalResourceFieldInfo> Success { get; private set; }
        }
    }
}
