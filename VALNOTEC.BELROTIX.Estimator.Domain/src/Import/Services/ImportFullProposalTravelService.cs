/*
 * Imports one travel from a full proposal as a domain Travel. Import resolves the travel's
 * destination, resource, indirect pool, rate band, resource fields and local custom fields against
 * the imported source data, writing the resolved ids back into the input info objects and marking
 * them processed. It then builds a ResourceIdentity from those ids, renames the travel while a
 * same-named travel in pbsTravels differs, and passes the result to a task-travel service taken
 * from the service provider. After that it builds the expenses and the Travel. Any name that
 * cannot be found in a library throws instead of producing a failed result.
 */
namespace VALNOTEC.BELROTIX.Estimator.Domain.Import.Services {

    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Data;
    using Model;
    using ProposalManagement.Model;
    using SharedKernel;
    using SharedKernel.ValueObjects;
    using DestinationInfo = ProposalManagement.Model.DestinationInfo;
    using ResourceInfo = ProposalManagement.Model.ResourceInfo;
    using IndirectPoolInfo = ProposalManagement.Model.IndirectPoolInfo;
    using RateBandInfo = ProposalManagement.Model.RateBandInfo;
    using AccountingCalendarInfo = ProposalManagement.Model.AccountingCalendarInfo;

    public sealed class ImportFullProposalTravelService : IImportFullProposalTravelService
    {
        /// <summary>
        /// Used only to resolve the task-travel service, once on each Import call.
        /// </summary>
        private readonly IServiceProvider provider;

        public ImportFullProposalTravelService(IServiceProvider provider)
        {
            this.provider = provider ?? throw new ArgumentNullException(nameof(IServiceProvider));
        }

        /// <summary>
        /// Returns Fail when the task-travel service reports an error, Skip when it reports the
        /// travel as skipped, and Success with the built Travel otherwise. Lookups of unknown names
        /// throw, so none of these results is produced for them.
        /// </summary>
        public ImportFullProposalTravelResult Import(
            ImportFullProposalTravelInfo travelInfo,
            Proposal proposal,
            ImportedProposalDataResult importedData,
            IList<Guid> travelIds,
            IList<Travel> pbsTravels)
        {
            if (travelInfo == null)
            {
                throw new ArgumentNullException(nameof(travelInfo));
            }
            if (proposal == null)
            {
                throw new ArgumentNullException(nameof(proposal));
            }
            if (travelIds == null)
            {
                throw new ArgumentNullException(nameof(travelIds));
            }

            // Runs before the identity and name steps because both need the resolved library ids
            // that this call stores on travelInfo.
            TravelSourceDataInfo travelSourceData = ProcessTravelSourceData(travelInfo, importedData.SourceData);
            LocalResourceFieldValuesImportResult localFieldImportResult = ProcessLocalFieldData(travelInfo.CustomFields, importedData.LocalCustomFields);
            // The travel identity is built with an empty accounting calendar; the local custom
            // field values come from the travel's own custom fields.
            ResourceIdentity identity = ResourceIdentity.Factory.Import(travelSourceData.Resource, travelSourceData.IndirectPool, travelSourceData.RateBand, travelSourceData.ResourceFields, localFieldImportResult.Success, AccountingCalendarInfo.Empty);
            // Runs before Process and Travel.Factory.Import because it may rename travelInfo in
            // place, and both of those read the name from it.
            GenerateTravelName(travelInfo, identity, travelSourceData.Destination, pbsTravels);

            IImportFullProposalProcessTaskTravelService travelService = this.provider.GetService<IImportFullProposalProcessTaskTravelService>();
            // On an error, the method returns before any expense is looked up, so expense lookups
            // never throw for a travel that has already failed.
            ImportFullProposalProcessTaskTravelResult travelProcessResult = travelService.Process(travelInfo, travelIds, pbsTravels);
            if (travelProcessResult.HasError)
            {
                return ImportFullProposalTravelResult.Factory.Fail(travelInfo, travelProcessResult.Error);                
            }

            TravelExpenseImportResult expenseImportResult = ProcessTravelExpenses(travelInfo.Expenses, importedData);
            Travel travel = Travel.Factory.Import(
                new EntityId(travelInfo.Id),
                proposal.Id,
                new EntityId(travelInfo.PBS.Id),
                new StandardName(travelInfo.Name),
                travelSourceData.Destination,
                identity,
                expenseImportResult.Success);

            // On a skip the travel is still built, which runs the same validation, but only a
            // successful result carries it.
            return travelProcessResult.Skipped ? ImportFullProposalTravelResult.Factory.Skip(travelInfo, "Travel already exists") : ImportFullProposalTravelResult.Factory.Success(travel);
        }

        /// <summary>
        /// Finds a name that does not clash with an existing travel of the same PBS. A clash is a
        /// travel with the same name but a different destination or identity. A same-named travel
        /// with an equal destination and identity ends the loop and keeps the name. The loop also
        /// stops as soon as no travel has the candidate name.
        /// </summary>
        private static void GenerateTravelName(
            ImportFullProposalTravelInfo travelInfo,
            ResourceIdentity identity,
            DestinationInfo destination,
            IList<Travel> pbsTravels)
        {
            string name = travelInfo.Name;
            int openIndex = 0;
            int closeIndex = 0;

            Travel fromDb = pbsTravels.FirstOrDefault(t => t.Name.Value == travelInfo.Name);
            // For example, "Trip" held by a travel to another destination becomes "Trip (1)". A
            // name such as "Trip (a)" has no number in its last parentheses, so it becomes "Trip
            // (a) (1)".
            while (fromDb != null && (fromDb.Destination != destination || !fromDb.Identity.Equals(identity)))
            {
                openIndex = name.LastIndexOf('(');
                closeIndex = name.LastIndexOf(')');
                int number;
                // A number is bumped only when ")" comes after the last "(" and the text between
                // them parses as an int. Otherwise " (1)" is appended.
                if (closeIndex > openIndex && int.TryParse(name.Substring(openIndex + 1, closeIndex - openIndex - 1), out number))
                {
                    // Keeps everything before the last "(", including any space, and then the new
                    // number in parentheses is added.
                    name = name.Remove(openIndex);
                    name = string.Format("{0} ({1})", name, ++number);
                }
                else
                {
                    name += " (1)";
                }
                // Writes the candidate back to travelInfo on every pass, so the final name is the
                // one later used for the Travel.
                travelInfo.UpdateName(name);
                fromDb = pbsTravels.FirstOrDefault(t => t.Name.Value == name);
            }
        }

        /// <summary>
        /// Resolves the destination first, then the source data that travels and expenses share,
        /// and packs the resolved ids with their conflict flags.
        /// </summary>
        private static TravelSourceDataInfo ProcessTravelSourceData(ImportFullProposalTravelInfo dataContainer, ImportedSourceData sourceData)
        {
            ProcessDestinationData(dataContainer.Destination, sourceData.DestinationLibrary);
            SourceDataInfo data = ProcessSourceData(dataContainer, sourceData);
            return new TravelSourceDataInfo
            {
                Destination = DestinationInfo.Create(dataContainer.Destination.Id, dataContainer.Destination.IsConflicted),
                Resource = data.Resource,
                IndirectPool = data.IndirectPool,
                RateBand = data.RateBand,
                ResourceFields = data.ResourceFields
            };
        }

        /// <summary>
        /// Shared by travels and expenses through IFullProposalSourceDataProvider. A resource is
        /// required, while a null indirect pool or rate band yields the matching Empty info.
        /// </summary>
        private static SourceDataInfo ProcessSourceData(IFullProposalSourceDataProvider dataContainer, ImportedSourceData sourceData)
        {
            ProcessResourceData(dataContainer, sourceData.ResourceLibrary);
            ProcessIndirectPoolData(dataContainer, sourceData.IndirectPoolLibrary);
            ProcessRateBandData(dataContainer, sourceData.RateBandLibrary);
            var resourceFields = ProcessResourceFieldData(dataContainer, sourceData.ResourceFieldLibrary);
            return new SourceDataInfo
            {
                Resource = ResourceInfo.Create(dataContainer.Resource.Id, dataContainer.Resource.InputType, dataContainer.Resource.IsConflicted),
                IndirectPool = dataContainer.IndirectPool != null ? IndirectPoolInfo.Create(dataContainer.IndirectPool.Id, dataContainer.IndirectPool.IsConflicted) : IndirectPoolInfo.Empty,
                RateBand = dataContainer.RateBand != null ? RateBandInfo.Create(dataContainer.RateBand.Id, dataContainer.RateBand.InputType, dataContainer.RateBand.IsConflicted) : RateBandInfo.Empty,
                ResourceFields = resourceFields
            };
        }

        /// <summary>
        /// Each Process step follows the same pattern. It skips items that are already processed,
        /// looks the name up in its library, throws when the name is absent, stores the found id
        /// and marks the item processed. The conflict flag comes from the library, since HasValue
        /// is known to be true at that point.
        /// </summary>
        private static void ProcessDestinationData(Data.DestinationInfo info, DestinationLibrary library)
        {
            if (info.IsProcessed)
            {
                return;
            }
            var destinationInfo = library.GetDestinationInfo(new StandardName(info.Name));
            if (!destinationInfo.HasValue)
            {
                throw new DestinationNotFoundException((StandardName)info.Name);
            }
            info.Update(destinationInfo.Id.Value);
            info.MarkAsProcessed(destinationInfo.HasValue ? destinationInfo.Conflicted : true);
        }

        private static void ProcessResourceData(IFullProposalSourceDataProvider dataProvider, ResourceLibrary library)
        {
            if (dataProvider.Resource.IsProcessed)
            {
                return;
            }
            var info = library.GetResourceInfo(new StandardName(dataProvider.Resource.Name));
            if (!info.HasValue)
            {
                throw new ResourceNotFoundException((StandardName)dataProvider.Resource.Name);
            }
            dataProvider.Resource.Update(info.Id.Value);
            dataProvider.Resource.MarkAsProcessed(info.HasValue ? info.Conflicted : true);
        }

        private static void ProcessIndirectPoolData(IFullProposalSourceDataProvider dataProvider, IndirectPoolLibrary library)
        {
            // A null indirect pool counts as nothing to resolve, because the null-conditional read
            // falls back to true.
            if (dataProvider.IndirectPool?.IsProcessed ?? true)
            {
                return;
            }
            var info = library.GetIndirectPoolInfo(new StandardName(dataProvider.IndirectPool.Name));
            if (!info.HasValue)
            {
                throw new IndirectPoolNotFoundException((StandardName)dataProvider.IndirectPool.Name);
            }
            dataProvider.IndirectPool.Update(info.Id.Value);
            dataProvider.IndirectPool.MarkAsProcessed(info.HasValue ? info.Conflicted : true);
        }

        private static void ProcessRateBandData(IFullProposalSourceDataProvider dataProvider, RateBandLibrary library)
        {
            if (dataProvider.RateBand?.IsProcessed ?? true)
            {
                return;
            }
            var info = library.GetRateBandInfo(new StandardName(dataProvider.RateBand.Name));
            if (!info.HasValue)
            {
                throw new RateBandNotFoundException((StandardName)dataProvider.RateBand.Name);
            }
            dataProvider.RateBand.Update(info.Id.Value);
            dataProvider.RateBand.MarkAsProcessed(info.HasValue ? info.Conflicted : true);
        }

        /// <summary>
        /// The field definition is looked up for every assignment, even when its value was
        /// processed earlier. Only unprocessed values are resolved against that definition. Every
        /// entry is created with its conflict flag set to false.
        /// </summary>
        private static List<ResourceFieldInfo> ProcessResourceFieldData(IFullProposalSourceDataProvider dataProvider, ResourceFieldLibrary library)
        {
            var fieldsResult = new List<ResourceFieldInfo>();
            if (dataProvider.ResourceFields.Count == 0)
            {
                return fieldsResult;
            }
            foreach (var assignment in dataProvider.ResourceFields.GetItems())
            {
                var rf = library.GetResourceFieldBy((StandardName)assignment.Definition);
                if (rf == null)
                {
                    throw new ResourceFieldNotFoundException((StandardName)assignment.Definition);
                }
                if (!assignment.Value.IsProcessed)
                {
                    var rfv = rf.GetResourceFieldInfo(new SpecialFieldValueName(assignment.Value.Value));
                    if (rfv == null)
                    {
                        throw new ResourceFieldValueNotFoundException((SpecialFieldValueName)assignment.Value.Value);
                    }
                    assignment.Value.Update(rfv.Value.Value);
                    assignment.Value.MarkAsProcessed();
                }
                // Uses the assignment's value id, which is either just updated or set by an
                // earlier pass.
                fieldsResult.Add(ResourceFieldInfo.Create(rf.Id, new EntityId(assignment.Value.Id), false));
            }
            return fieldsResult;
        }

        /// <summary>
        /// Matches custom fields by definition id against the proposal's local custom field
        /// definitions rather than a source library. For an assignment that is already processed,
        /// the definition is not checked again.
        /// </summary>
        private static LocalResourceFieldValuesImportResult ProcessLocalFieldData(
            CustomResourceFieldAssignmentCollection customFields,
            IEnumerable<LocalResourceCustomField> definitions)
        {
            var localFieldImportResult = new List<LocalResourceFieldInfo>();
            foreach (var assignment in customFields.GetItems())
            {
                if (!assignment.Value.IsProcessed)
                {
                    // The comparison builds an EntityId from the assignment's definition for each
                    // candidate and relies on EntityId equality.
                    var rf = definitions.FirstOrDefault(d => d.Id == new EntityId(assignment.Definition));
                    if (rf == null)
                    {
                        throw new CustomResourceFieldNotFoundException((EntityId)assignment.Definition);
                    }
                    LocalResourceCustomFieldValue fieldValue = rf.FindValue(new SpecialFieldValueName(assignment.Value.Value));
                    if (fieldValue == null)
                    {
                        throw new CustomResourceFieldValueNotFoundException((StandardName)assignment.Value.Value);
                    }
                    assignment.Value.Update(fieldValue.Id.Value);
                    // Unlike library items, local field values are always marked as not
                    // conflicted.
                    assignment.Value.MarkAsProcessed(false);
                }
                localFieldImportResult.Add(LocalResourceFieldInfo.Create(new EntityId(assignment.Definition), new EntityId(assignment.Value.Id)));
            }
            return new LocalResourceFieldValuesImportResult(localFieldImportResult);
        }

        /// <summary>
        /// Each expense needs an id from the expense library, resolved by name. It also needs its
        /// own source data and custom fields, processed through the same helpers as the travel. The
        /// first missing name throws and ends the whole import.
        /// </summary>
        private static TravelExpenseImportResult ProcessTravelExpenses(
            ImportFullProposalTravelExpenseInfoCollection expensesInfo,
            ImportedProposalDataResult importedData)
        {
            var expensesResult = new List<TravelExpense>();
            TravelExpenseLibrary expenseLibrary = importedData.SourceData.TravelExpenseLibrary;
            foreach (var expenseInfo in expensesInfo.GetItems())
            {
                EntityId expenseIdFromDb = expenseLibrary.ResolveIdBy(new StandardName(expenseInfo.Name));
                if (expenseIdFromDb == null)
                {
                    throw new TravelExpenseNotFoundException((StandardName)expenseInfo.Name);
                }
                // Expense infos act as source-data providers themselves, so they resolve resource,
                // pool, rate band and fields independently of the travel.
                SourceDataInfo expenseIdentityData = ProcessSourceData(expenseInfo, importedData.SourceData);
                LocalResourceFieldValuesImportResult localFieldImportResult = ProcessLocalFieldData(expenseInfo.CustomFields, importedData.LocalCustomFields);
                ResourceIdentity identity = ResourceIdentity.Factory.Import(expenseIdentityData.Resource, expenseIdentityData.IndirectPool, expenseIdentityData.RateBand, expenseIdentityData.ResourceFields, localFieldImportResult.Success, AccountingCalendarInfo.Empty);
                // The expense is imported under the library id, not an id carried by the input.
                TravelExpense item = TravelExpense.Factory.Import(expenseIdFromDb, identity);
                expensesResult.Add(item);
            }
            return new TravelExpenseImportResult(expensesResult);
        }

        /// <summary>
        /// Wraps the resolved local field infos so they can be handed to
        /// ResourceIdentity.Factory.Import as one sequence.
        /// </summary>
        private sealed class LocalResourceFieldValuesImportResult
        {
            public LocalResourceFieldValuesImportResult(IEnumerable<LocalResourceFieldInfo> success)
            {
                Success = success;
            }

            public IEnumerable<LocalResourceFieldInfo> Success { get; private set; }
        }

        /// <summary>
        /// Wraps the built expenses for Travel.Factory.Import.
        /// </summary>
        private sealed class TravelExpenseImportResult
        {
            public TravelExpenseImportResult(IEnumerable<TravelExpense> success)
            {
                Success = success;
            }

            public IEnumerable<TravelExpense> Success { get; private set; }
        }
    }
}
