/*
 * Imports one incoming travel into a proposal by matching everything it references against the
 * proposal's libraries, then building a domain Travel from the matched ids. ImportAsync first
 * resolves the destination, resource, indirect pool, rate band and resource field values, then the
 * local custom field values. From these it builds a ResourceIdentity and renames the travel until
 * no differing travel holds its name. It then hands off to the task-travel processing service and
 * finally resolves the expenses the same way. Resolution changes the incoming info objects: ids
 * are swapped for matching library ids and items are marked processed, so later calls on the same
 * objects skip that work. Expected failures come back as a Fail result rather than an exception.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;
using VALNOTEC.BELROTIX.Estimator.Domain.Import.Data;
using VALNOTEC.BELROTIX.Estimator.Domain.Import.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using AccountingCalendarInfo = VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.AccountingCalendarInfo;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Import.Services
{
    /// <summary>
    /// Every collaborator is looked up from the service provider inside each call, so each
    /// repository and the task-travel service must be resolvable from it when an import runs.
    /// </summary>
    public sealed class ImportTravelService : IImportTravelService
    {
        /// <summary>
        /// Shared by all the static helpers, which receive it as a parameter to resolve
        /// repositories.
        /// </summary>
        private readonly IServiceProvider provider;

        public ImportTravelService(IServiceProvider provider)
        {
            this.provider = provider ?? throw new ArgumentNullException(nameof(IServiceProvider));
        }
        
        /// <summary>
        /// The order of steps matters. Identity data is resolved before the name is generated
        /// because renaming compares identities. Renaming happens before Process and
        /// Travel.Factory.Import because both read travelInfo.Name. Expenses are handled only after
        /// the travel step succeeds. If Process reports Skipped, the Travel is still built, but the
        /// result is a Skip that carries the info rather than the travel.
        /// </summary>
        public async Task<ImportTravelResult> ImportAsync(TravelInfo travelInfo, Proposal proposal, IList<Guid> travelIds, IList<Travel> pbsTravels)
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

            // Resolving source data can add conflicted elements to the proposal's libraries
            // through repository Update calls, even if a later step makes the import fail.
            var travelSourceData = await ProcessTravelSourceDataAsync(provider, travelInfo, proposal.Id);
            var localResourceFieldValuesImportResult = await ProcessLocalFieldDataAsync(provider, travelInfo.CustomFields);
            
            if (localResourceFieldValuesImportResult.HasError)
            {
                return ImportTravelResult.Factory.Fail(travelInfo, localResourceFieldValuesImportResult.Error);
            }
            
            // Imported travels carry no accounting calendar data, so the identity gets
            // AccountingCalendarInfo.Empty.
            var identity = ResourceIdentity.Factory.Import(travelSourceData.Resource, travelSourceData.IndirectPool, travelSourceData.RateBand, travelSourceData.ResourceFields, localResourceFieldValuesImportResult.Success, AccountingCalendarInfo.Empty);
            // May change travelInfo.Name in place. Every later step reads the final name.
            await GenerateTravelName(this.provider, travelInfo, identity, travelSourceData.Destination, pbsTravels);

            var service = provider.GetService<IProcessTaskTravelService>();
            var travelResult = await service.Process(travelInfo, travelIds, pbsTravels);
            
            if (travelResult.HasError)
            {
                return ImportTravelResult.Factory.Fail(travelInfo, travelResult.Error);
            }
            
            // Expenses are resolved against the proposal's travel expense library and each
            // receives its own identity.
            var travelExpenseImportResult = await ProcessTravelExpensesAsync(this.provider, travelInfo.Expenses, proposal.Id);

            if (travelExpenseImportResult.HasError)
            {
                return ImportTravelResult.Factory.Fail(travelInfo, travelExpenseImportResult.Error);
            }

            var travel = Travel.Factory.Import(new EntityId(travelInfo.Id), proposal.Id, new EntityId(travelInfo.PBS.Id), new StandardName(travelInfo.Name), travelSourceData.Destination, identity, travelExpenseImportResult.Success);

            // A skip is reported only after the expenses were resolved, so any library changes
            // made along the way have already happened.
            return travelResult.Skipped ? ImportTravelResult.Factory.Skip(travelInfo, "Travel already exists") : ImportTravelResult.Factory.Success(travel);
        }

        /// <summary>
        /// Picks a name that is free or already belongs to an equivalent travel. Candidates are
        /// checked first against the in-memory pbsTravels, then against the repository under the
        /// PBS id. The loop stops when no travel holds the candidate name, or when the one that
        /// does has the same destination and an equal identity, in which case the name is kept.
        /// Example: "Trip" collides and becomes "Trip (1)". If that also collides, the 1 is parsed
        /// and replaced by 2.
        /// </summary>
        private static async Task GenerateTravelName(IServiceProvider provider, TravelInfo travelInfo, ResourceIdentity identity, ProposalManagement.Model.DestinationInfo destination, IList<Travel> pbsTravels)
        {
            var repository = provider.GetService<ITravelRepository>();
            var travelName = travelInfo.Name;
            // The cast turns the StandardName into a string so the names compare as text.
            var existingTravel = pbsTravels.FirstOrDefault(t => (string)t.Name == travelInfo.Name);

            if (existingTravel == null)
            {
                existingTravel = await repository.FindByNameAsync((EntityId)travelInfo.PBS.Id, (StandardName)travelInfo.Name);
            }
            
            // Destination is compared with the != operator and identity with Equals. A difference
            // in either one forces another rename.
            while (existingTravel != null && (existingTravel.Destination != destination || !existingTravel.Identity.Equals(identity)))
            {
                var probableIndexIdx = travelName.LastIndexOf('(');
                var length = travelName.LastIndexOf(')');
            
                // The suffix is parsed only when a ')' follows the last '('. A name without
                // parentheses gets -1 from both lookups, and a name like "Trip (x)" fails the
                // parse. Both cases fall to the else branch and get " (1)" appended.
                if (length > probableIndexIdx && int.TryParse(travelName.Substring(probableIndexIdx + 1, length - probableIndexIdx - 1), out var index))
                {
                    // Removes everything from the last '(' onward, then appends a space and the
                    // next number in parentheses.
                    travelName = travelName.Remove(probableIndexIdx);
                    travelName = $"{travelName} ({++index})";
                }
                else
                {
                    travelName += " (1)";
                }
                
                // The info is updated on every pass so the next lookup, and the later steps in
                // ImportAsync, see the candidate name.
                travelInfo.UpdateName(travelName);

                existingTravel = pbsTravels.FirstOrDefault(t => (string)t.Name == travelInfo.Name);

                if (existingTravel == null)
                {
                    existingTravel = await repository.FindByNameAsync((EntityId)travelInfo.PBS.Id, (StandardName)travelName);
                }
            }
        }

        /// <summary>
        /// The destination is resolved first so that DestinationInfo.Create reads the id and
        /// conflict flag that resolution may have replaced.
        /// </summary>
        private static async Task<TravelSourceDataInfo> ProcessTravelSourceDataAsync(IServiceProvider provider, TravelInfo dataContainer, EntityId proposal)
        {
            await ProcessDestinationDataAsync(provider, dataContainer.Destination, proposal);
            var sourceInfo = await ProcessSourceDataAsync(provider, dataContainer, proposal);
            
            return new TravelSourceDataInfo
            {
                Destination = ProposalManagement.Model.DestinationInfo.Create(dataContainer.Destination.Id, dataContainer.Destination.IsConflicted),
                Resource = sourceInfo.Resource,
                IndirectPool = sourceInfo.IndirectPool,
                RateBand = sourceInfo.RateBand,
                ResourceFields = sourceInfo.ResourceFields
            };
        }
        
        /// <summary>
        /// Shared by the travel and by each expense through ISourceDataProvider. The four resolvers
        /// each update the provider's info objects in place before the Info records are built from
        /// them. The resource is read without a null check. A missing indirect pool or rate band
        /// becomes the matching Empty value.
        /// </summary>
        private static async Task<SourceDataInfo> ProcessSourceDataAsync(IServiceProvider provider, ISourceDataProvider dataContainer, EntityId proposal)
        {
            await ProcessResourceDataAsync(provider, dataContainer, proposal);
            await ProcessIndirectPoolDataAsync(provider, dataContainer, proposal);
            await ProcessRateBandDataAsync(provider, dataContainer, proposal);
            var customFields = await ProcessResourceFieldDataAsync(provider, dataContainer, proposal);
            
            var dataInfo = new SourceDataInfo
            {
                Resource = ProposalManagement.Model.ResourceInfo.Create(dataContainer.Resource.Id, dataContainer.Resource.InputType, dataContainer.Resource.IsConflicted),
                IndirectPool = dataContainer.IndirectPool != null
                    ? ProposalManagement.Model.IndirectPoolInfo.Create(dataContainer.IndirectPool.Id, dataContainer.IndirectPool.IsConflicted)
                    : ProposalManagement.Model.IndirectPoolInfo.Empty,
                RateBand = dataContainer.RateBand != null
                    ? ProposalManagement.Model.RateBandInfo.Create(dataContainer.RateBand.Id, dataContainer.RateBand.InputType, dataContainer.RateBand.IsConflicted)
                    : ProposalManagement.Model.RateBandInfo.Empty,
                ResourceFields = customFields
            };

            return dataInfo;
        }
        
        /// <summary>
        /// Looks up the destination by name in the proposal's library. A match means its library id
        /// is adopted. Otherwise a new destination is created from the incoming id, name and
        /// description, added as conflicted, and the library is updated. Info already marked
        /// processed is left as is.
        /// </summary>
        private static async Task ProcessDestinationDataAsync(IServiceProvider provider, Data.DestinationInfo info, EntityId proposal)
        {
            if (info.IsProcessed)
            {
                return;
            }
            
            var repository = provider.GetService<IDestinationLibraryRepository>();
            var library = await repository.FindByProposalAsync(proposal);
            var localInfo = library.GetDestinationInfo(new StandardName(info.Name));
            
            if (localInfo.HasValue)
            {
                info.Update(localInfo.Id.Value);
            }
            else
            {
                var destination = Destination.Factory.Create(new EntityId(info.Id), new StandardName(info.Name), new StandardText(info.Description));
                library.AddConflictedDestination(destination);
                repository.Update(library);
                info.Update(destination.Id.Value);
            }
            
            // Records the library entry's own conflict flag when one was found; a newly added
            // destination is always conflicted.
            info.MarkAsProcessed(localInfo.HasValue ? localInfo.Conflicted : true);
        }
        
        /// <summary>
        /// Follows the same lookup-or-add pattern as destinations. A new resource also carries
        /// Type, the optional Class and InputType from the incoming info.
        /// </summary>
        private static async Task ProcessResourceDataAsync(IServiceProvider provider, ISourceDataProvider dataProvider, EntityId proposal)
        {
            if (dataProvider.Resource.IsProcessed)
            {
                return;
            }
            
            var repository = provider.GetService<IResourceLibraryRepository>();
            var library = await repository.FindByProposalAsync(proposal);
            var localInfo = library.GetResourceInfo(new StandardName(dataProvider.Resource.Name));
            
            if (localInfo.HasValue)
            {
                dataProvider.Resource.Update(localInfo.Id.Value);
            }
            else
            {
                var resourceInfo = dataProvider.Resource;
                var resource = Resource.Factory.Create(new EntityId(resourceInfo.Id), new StandardName(resourceInfo.Name), new StandardText(resourceInfo.Description),
                    new StandardName(resourceInfo.Type), new OptionalName(resourceInfo.Class), new StandardName(resourceInfo.InputType));

                library.AddConflictedResource(resource);
                repository.Update(library);
                dataProvider.Resource.Update(resource.Id.Value);
            }
            
            // The conflict flag comes from the library match, or is true when the resource was
            // just added.
            dataProvider.Resource.MarkAsProcessed(localInfo.HasValue ? localInfo.Conflicted : true);
        }
        
        /// <summary>
        /// The ?? true treats a missing pool the same as one already processed, so a null
        /// IndirectPool returns before any repository is touched.
        /// </summary>
        private static async Task ProcessIndirectPoolDataAsync(IServiceProvider provider, ISourceDataProvider dataProvider, EntityId proposal)
        {
            if (dataProvider.IndirectPool?.IsProcessed ?? true)
            {
                return;
            }
            
            var repository = provider.GetService<IIndirectPoolLibraryRepository>();
            var library = await repository.FindByProposalAsync(proposal);
            var localInfo = library.GetIndirectPoolInfo(new StandardName(dataProvider.IndirectPool.Name));
            
            if (localInfo.HasValue)
            {
                dataProvider.IndirectPool.Update(localInfo.Id.Value);
            }
            else
            {
                // The new element is created with the incoming id, so the info keeps that id
                // without an Update call.
                var indirectPool = dataProvider.IndirectPool;
                var element = IndirectPool.Factory.Create(new EntityId(indirectPool.Id), new StandardName(indirectPool.Name), new StandardText(indirectPool.Description));
                library.AddConflictedElement(element);
                repository.Update(library);
            }
            
            dataProvider.IndirectPool.MarkAsProcessed(localInfo.HasValue ? localInfo.Conflicted : true);
        }
        
        /// <summary>
        /// Follows the same pattern as indirect pools. A null rate band is skipped, and a new one
        /// takes the incoming id along with its InputType.
        /// </summary>
        private static async Task ProcessRateBandDataAsync(IServiceProvider provider, ISourceDataProvider dataProvider, EntityId proposal)
        {
            if (dataProvider.RateBand?.IsProcessed ?? true)
            {
                return;
            }
            
            var repository = provider.GetService<IRateBandLibraryRepository>();
            var library = await repository.FindByProposalAsync(proposal);
            var localInfo = library.GetRateBandInfo(new StandardName(dataProvider.RateBand.Name));
            
            if (localInfo.HasValue)
            {
                dataProvider.RateBand.Update(localInfo.Id.Value);
            }
            else
            {
                var rateBandInfo = dataProvider.RateBand;
                var rateBand = RateBand.Factory.Create(new EntityId(rateBandInfo.Id), new StandardName(rateBandInfo.Name), new StandardText(rateBandInfo.Description), new StandardName(rateBandInfo.InputType));
                library.AddConflictedRateBand(rateBand);
                repository.Update(library);
            }
            
            dataProvider.RateBand.MarkAsProcessed(localInfo.HasValue ? localInfo.Conflicted : true);
        }
        
        /// <summary>
        /// Resolves resource field values against the proposal's resource field library, which is
        /// loaded once for all items. An empty collection returns an empty list without touching
        /// the repository.
        /// </summary>
        private static async Task<List<ResourceFieldInfo>> ProcessResourceFieldDataAsync(IServiceProvider provider, ISourceDataProvider dataProvider, EntityId proposal)
        {
            var fields = new List<ResourceFieldInfo>();
            
            if (dataProvider.ResourceFields.Count == 0)
            {
                return fields;
            }
            
            var repository = provider.GetService<IResourceFieldLibraryRepository>();
            var library = await repository.FindByProposalAsync(proposal);
            
            foreach (var item in dataProvider.ResourceFields.GetItems())
            {
                var field = library.GetResourceFieldBy(new EntityId(item.Definition));

                // An assignment whose field definition is absent from the library is dropped and
                // adds nothing to the result.
                if (field == null)
                {
                    continue;
                }
                
                if (!item.Value.IsProcessed)
                {
                    // Looks up the value by name within that field. A match supplies its library
                    // id. Otherwise the value is added to the field as conflicted, and both the
                    // field and the library are updated.
                    var fieldInfo = field.GetResourceFieldInfo(new SpecialFieldValueName(item.Value.Value));
                    
                    if (fieldInfo != null)
                    {
                        item.Value.Update(fieldInfo.Value.Value);
                    }
                    else
                    {
                        var value = ResourceFieldValue.Factory.Create(new EntityId(item.Value.Id), new SpecialFieldValueName(item.Value.Value), new StandardText(item.Value.Description));
                        field.AddConflictedValue(value);
                        library.Update(field);
                        repository.Update(library);
                    }
                    
                    item.Value.MarkAsProcessed(fieldInfo != null ? fieldInfo.Conflicted : true);
                }
                
                // Added for every known field, including values processed in earlier calls.
                // item.Value.Id is the library id after an Update, or the incoming id otherwise.
                fields.Add(ResourceFieldInfo.Create(field.Id, new EntityId(item.Value.Id), item.Value.IsConflicted));
            }

            return fields;
        }
        
        /// <summary>
        /// Resolves custom field values through the local repository, fetching the field once per
        /// unprocessed assignment. Unlike the library resolvers, an unknown field definition fails
        /// the whole call. Assignments handled before that point stay updated and marked processed.
        /// A value missing from the field is imported with its incoming id. An existing one
        /// supplies its id instead.
        /// </summary>
        private static async Task<LocalResourceFieldValuesImportResult> ProcessLocalFieldDataAsync(IServiceProvider provider, CustomResourceFieldAssignmentCollection customFields)
        {
            var customFieldRepository = provider.GetService<ILocalResourceCustomFieldRepository>();
            var customFieldValues = new List<LocalResourceFieldInfo>();
            
            foreach (var assignment in customFields.GetItems())
            {
                if (!assignment.Value.IsProcessed)
                {
                    var customField = await customFieldRepository.FindByAsync(new EntityId(assignment.Definition));

                    if (customField == null)
                    {
                        return new LocalResourceFieldValuesImportResult("Custom Resource Field not found");
                    }
                    
                    var value = customField.FindValue(new SpecialFieldValueName(assignment.Value.Value));
                    
                    if (value == null)
                    {
                        customField.ImportValue(LocalResourceCustomFieldValue.Factory.Import(new EntityId(assignment.Value.Id), new SpecialFieldValueName(assignment.Value.Value), new StandardText(assignment.Value.Description)));
                        customFieldRepository.Update(customField);
                    }
                    else
                    {
                        assignment.Value.Update(value.Id.Value);
                    }
                    
                    // Custom field values are always recorded as not conflicted, whether they were
                    // found or imported.
                    assignment.Value.MarkAsProcessed(false);
                }
                
                // Assignments already processed are still included, using whatever value id they
                // hold.
                customFieldValues.Add(LocalResourceFieldInfo.Create(new EntityId(assignment.Definition), new EntityId(assignment.Value.Id)));
            }
            
            return new LocalResourceFieldValuesImportResult(customFieldValues);
        }
        
        /// <summary>
        /// Loads the travel expense library once and skips any expense whose name it cannot
        /// resolve. Each remaining expense goes through the same source-data and custom-field
        /// resolution as the travel. The first custom-field error stops the loop and returns only
        /// that error, so expenses built so far are discarded.
        /// </summary>
        private static async Task<TravelExpenseImportResult> ProcessTravelExpensesAsync(IServiceProvider provider, TravelExpenseInfoCollection expensesInfo, EntityId proposal)
        {
            var expenses = new List<TravelExpense>();
            var repository = provider.GetService<ITravelExpenseLibraryRepository>();
            var library = await repository.FindByProposalAsync(proposal);
            
            foreach (var expenseInfo in expensesInfo.GetItems())
            {
                var expenseId = library.ResolveIdBy(new StandardName(expenseInfo.Name));

                if (expenseId == null)
                {
                    continue;
                }

                var sourceData = await ProcessSourceDataAsync(provider, expenseInfo, proposal);
                var customFieldValuesResult = await ProcessLocalFieldDataAsync(provider, expenseInfo.CustomFields);
                
                if (customFieldValuesResult.HasError)
                {
                    return new TravelExpenseImportResult(customFieldValuesResult.Error);
                }
                
                var identity = ResourceIdentity.Factory.Import(sourceData.Resource, sourceData.IndirectPool, sourceData.RateBand, sourceData.ResourceFields, customFieldValuesResult.Success, AccountingCalendarInfo.Empty);
                var expense = TravelExpense.Factory.Import(expenseId, identity);
                
                expenses.Add(expense);
            }
            
            return new TravelExpenseImportResult(expenses);
        }
        
        /// <summary>
        /// Holds either the resolved values or an error message. HasError checks for a non-empty
        /// message.
        /// </summary>
        private sealed class LocalResourceFieldValuesImportResult
        {
            public LocalResourceFieldValuesImportResult(IEnumerable<LocalResourceFieldInfo> success)
            {
                this.Success = success;
                this.Error = null;
            }
            
            public LocalResourceFieldValuesImportResult(string error)
            {
                this.Error = error;
                // An empty array, rather than null, backs Success on the error path.
                this.Success = new LocalResourceFieldInfo[0];
            }
            
            public string Error { get; private set; }
            
            public bool HasError => !string.IsNullOrEmpty(this.Error);
            
            public IEnumerable<LocalResourceFieldInfo> Success { get; private set; }
        }
        
        /// <summary>
        /// Has the same success-or-error shape as LocalResourceFieldValuesImportResult, but for the
        /// resolved travel expenses.
        /// </summary>
        private sealed class TravelExpenseImportResult
        {
            public TravelExpenseImportResult(IEnumerable<TravelExpense> success)
            {
                this.Success = success;
                this.Error = null;
            }
            
            public TravelExpenseImportResult(string error)
            {
                this.Error = error;
                this.Success = new TravelExpense[0];
            }
            
            public string Error { get; private set; }
            
            public bool HasError => !string.IsNullOrEmpty(this.Error);
            
            public IEnumerable<TravelExpense> Success { get; private set; }
        }
    }
}
