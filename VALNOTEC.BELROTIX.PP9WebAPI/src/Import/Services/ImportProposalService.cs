/*
 * Flattens one existing proposal from the workspace into an import DTO. It collects the PBS
 * title-table elements, then each selected task with its PBS entry, custom field values, text,
 * attachments, resource and travel assignments and their spread estimates. GetProposal opens the
 * proposal collection, finds the proposal and builds a per-call ImportProposalContext whose
 * Storage receives every item; ProcessProposal then opens the proposal and checks its timescale
 * and date type before anything is added. Each Open is matched by a Close in a finally block. A
 * task whose PBS field value is empty is skipped with its resources and travels, because the PBS
 * id is needed to link them.
 */
namespace VALNOTEC.BELROTIX.PP9WebAPI.Import.Services
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using Contract = VALNOTEC.BELROTIX.PP9WebAPI.Import.Contracts;
    using DTO = VALNOTEC.BELROTIX.PP9WebAPI.Import.DTOs;
    using VALNOTEC.BELROTIX.PP9WebAPI.Import.Model;
    using VALNOTEC.BELROTIX.PP9WebAPI.Services;
    using VALNOTEC.ProPricer.Data;
    using VALNOTEC.ProPricer.Model;
    using VALNOTEC.ProPricer.Model.General;
    using VALNOTEC.ProPricer.Registration;

    public sealed class ImportProposalService : WorkspaceBaseService
    {
        /// <summary>
        /// Labels for the Start/End Date Type, used only in the mismatch message of
        /// ProcessProposal: a mapped DateType of 4 selects Day, any other value selects Month.
        /// </summary>
        public const string Month = "Month/Year";
        public const string Day = "Day/Month/Year";

        public ImportProposalService(Workspace workspace) : base(workspace)
        {
        }

        /// <summary>
        /// Entry point: returns the storage contents as a DTO after the whole proposal has been
        /// walked, or throws a plain Exception when ProposalId names no proposal in the workspace.
        /// </summary>
        public DTO.ImportDTO GetProposal(Contract.ImportProposalMappings mappings)
        {
            // The collection stays open across Find and all processing; the finally closes it on
            // success, on a missing proposal and on any exception thrown deeper down.
            this.Workspace.Proposals.Open();
            try
            {
                Proposal proposal = this.Workspace.Proposals.Find((EntityId)mappings.ProposalId);
                if (proposal == null)
                {
                    throw new Exception("Proposal not found");
                }

                // A fresh context per call, so Storage never carries items over from an earlier
                // import.
                ImportProposalContext context = new ImportProposalContext(mappings);
                this.ProcessProposal(context, proposal);
                // GetDTO runs before the finally closes the collection.
                return context.Storage.GetDTO();
            }
            finally
            {
                this.Workspace.Proposals.Close();
            }
        }

        /// <summary>
        /// Opens the proposal for reading, validates it against the mappings, then adds title-table
        /// elements before tasks. Validation happens before either step, so a rejected proposal
        /// leaves Storage empty.
        /// </summary>
        private void ProcessProposal(ImportProposalContext context, Proposal proposal)
        {
            proposal.Open();
            try
            {
                // The label describes the mapped date type, not the proposal's: with
                // Mappings.DateType 4 the message reads Day/Month/Year even though the proposal
                // differs.
                string dateType = context.Mappings.DateType == 4 ? ImportProposalService.Day : ImportProposalService.Month;
                // Timescale is checked first, so a proposal that differs in both timescale and
                // date type reports only the timescale.
                if ((int)proposal.TimescaledPeriodUnit != context.Mappings.Timescale)
                {
                    throw new Exception("Unable to import previous estimates. Select a proposal with the same timescale as your proposal and try again.");
                }
                else if ((int)proposal.PeriodUnit != context.Mappings.DateType)
                {
                    throw new Exception($"The Start/End Date Type of your proposal is {dateType}. Select a proposal with the same Start/End Date Type and try again.");
                }
                this.ProcessTitleTableElements(context, proposal);
                this.ProcessTasks(context, proposal);
            }
            finally
            {
                proposal.Close();
            }
        }

        /// <summary>
        /// Finds the PBS field named by Mappings.WBSId and adds one PBS entry per title in its
        /// title table; any other field type adds nothing here.
        /// </summary>
        private void ProcessTitleTableElements(ImportProposalContext context, Proposal proposal)
        {
            SummaryFieldDefinition FLEXPBSField = proposal.SummaryFieldDefinitions.Find((EntityId)context.Mappings.WBSId);
            if (FLEXPBSField == null)
            {
                throw new Exception("PBS field not found.");
            }

            // This condition holds only when the data type is Text and the field has a TitleTable, so
            // a Text field with no title table adds no elements here.
            if (FLEXPBSField.DataType == ProPricer.Data.SummaryFieldDataType.Text && (FLEXPBSField.DataType != ProPricer.Data.SummaryFieldDataType.Text || FLEXPBSField.TitleTable != null))
            {
                ImportDataStorage storage = context.Storage;
                // Every title is added, whether or not a task uses it.
                foreach (Title title in FLEXPBSField.TitleTable.Elements.Items(false, false))
                {
                    // Each title is wrapped as a summary field value and added with the first flag
                    // false, the Text data type, the numeric flag true, two empty texts and no
                    // attachment lists.
                    ImportPBSHelper.AddPBS(new CESummaryFieldValue(new CETitle(title)), storage, false, (int)SummaryFieldDataType.Text, true, "", "", null, null);
                }
            }
        }

        /// <summary>
        /// Looks up the same PBS field again and walks the tasks in collection order; a task is
        /// added only when it passes the filter and its PBS value is not empty.
        /// </summary>
        private void ProcessTasks(ImportProposalContext context, Proposal proposal)
        {
            SummaryFieldDefinition FLEXPBSField = proposal.SummaryFieldDefinitions.Find((EntityId)context.Mappings.WBSId);
            if (FLEXPBSField == null)
            {
                throw new Exception("PBS field not found.");
            }
            foreach (Task task in proposal.Tasks.Items(false, false))
            {
                if (this.CanProcessTask(context, task))
                {
                    // The PBS entry is created before the task because the task, its aliases,
                    // travels and estimates all reference the returned PBS id.
                    DTO.PBSDTO pbs = this.ProcessPBS(context, task, FLEXPBSField);
                    if (pbs != null)
                    {
                        // A null result means the task has no PBS value, and then nothing of the
                        // task is imported.
                        this.ProcessTask(context, proposal, task, pbs.Id);
                    }
                }
            }
        }

        /// <summary>
        /// Builds one task DTO and then its resources and travels. The offset is the distance from
        /// the proposal's start to the task's start, measured by CalculateOffset; for example a
        /// task starting two frames after the proposal start gets offset 2 and keeps its own
        /// Duration.
        /// </summary>
        private void ProcessTask(ImportProposalContext context, Proposal proposal, Task task, Guid pbsId)
        {
            int taskDuration = task.Period.Duration;
            int taskOffset = this.CalculateOffset(task.Period, proposal.Period);
            // Custom fields go first so their value entries exist in Storage before AddTask
            // receives their ids.
            TaskCustomFieldResults result = this.ProcessTaskCustomFields(context, task, proposal.SummaryFieldDefinitions);
            // BOE is read as the internal document and SOW as the cost manager document, here and
            // in ProcessPBS.
            SummaryFieldTextElement FLEXTaskInternalDoc = task.GetAssociatedTextElement(TaskTextCategory.BOE);
            SummaryFieldTextElement FLEXTaskCostManagerDoc = task.GetAssociatedTextElement(TaskTextCategory.SOW);
            // Task-level attachments are taken only when TextLinkType is "Task"; otherwise both
            // collections are null and become empty lists.
            AttachmentCollection internalDocAttachments = this.ResolveTaskAttachments(FLEXTaskInternalDoc, context.Mappings.TextLinkType);
            AttachmentCollection costManagerDocAttachments = this.ResolveTaskAttachments(FLEXTaskCostManagerDoc, context.Mappings.TextLinkType);

            DTO.TaskDTO taskDto = context.Storage.AddTask(pbsId, task.Name, task.Description, taskOffset, taskDuration, task.Quantity, this.ResolveTaskText(FLEXTaskInternalDoc, context.Mappings.TextLinkType), this.ResolveTaskText(FLEXTaskCostManagerDoc, context.Mappings.TextLinkType),
                task.Fee, result.GetValues(), result.GetDates(), this.ProcessTaskAttachments(internalDocAttachments), this.ProcessTaskAttachments(costManagerDocAttachments));
            // Resources and travels come after AddTask because they need the new task id.
            this.ProcessTaskResources(context, task, taskDto.Id, pbsId);
            this.ProcessTaskTravels(context, task, taskDto.Id, pbsId);
        }

        /// <summary>
        /// A null task list selects every task; otherwise only tasks whose id value is listed are
        /// kept, so an empty list imports no tasks.
        /// </summary>
        private bool CanProcessTask(ImportProposalContext context, Task task)
        {
            if (context.Mappings.Tasks == null)
            {
                return true;
            }

            return context.Mappings.Tasks.Any(i => i == task.Id.Value);
        }

        /// <summary>
        /// A null collection yields an empty list, so AddTask always receives a list and never
        /// null.
        /// </summary>
        private IEnumerable<DTO.TaskAttachmentDTO> ProcessTaskAttachments(AttachmentCollection attachments)
        {
            List<DTO.TaskAttachmentDTO> files = new List<DTO.TaskAttachmentDTO>();
            if (attachments != null)
            {
                foreach (Attachment attachment in attachments)
                {
                    files.Add(this.ProcessTaskAttachment(attachment));
                }
            }
            return files;
        }

        /// <summary>
        /// Reads the whole attachment content into memory; Size is the number of bytes read, so it
        /// always matches Content.Length.
        /// </summary>
        private DTO.TaskAttachmentDTO ProcessTaskAttachment(Attachment attachment)
        {
            byte[] bytes;
            using (MemoryStream memoryStream = new MemoryStream())
            {
                attachment.GetContent().CopyTo(memoryStream);
                bytes = memoryStream.ToArray();
            }

            return new DTO.TaskAttachmentDTO
            {
                FileName = attachment.FileName,
                Size = bytes.Length,
                Content = bytes,
            };
        }

        /// <summary>
        /// Adds the PBS entry for one task's value of the PBS field and returns it, or returns null
        /// when the value is empty. Text and attachments are attached here only when the task's BOE
        /// or SOW element belongs to this same PBS field.
        /// </summary>
        private DTO.PBSDTO ProcessPBS(ImportProposalContext context, Task task, SummaryFieldDefinition pbs)
        {
            // A missing value comes back as Empty from GetSummaryFieldValue, so this check also
            // covers tasks that never set the field.
            SummaryFieldValue value = this.GetSummaryFieldValue(task, pbs);
            if (value.Type == SummaryFieldValueType.Empty)
            {
                return null;
            }

            SummaryFieldTextElement FLEXTaskInternalDoc = task.GetAssociatedTextElement(TaskTextCategory.BOE);
            SummaryFieldTextElement FLEXTaskCostManagerDoc = task.GetAssociatedTextElement(TaskTextCategory.SOW);
            // An element linked to another field gives null attachments and empty text, which
            // become an empty list and an empty string.
            AttachmentCollection internalDocAttachments = this.ResolvePBSAttachments(FLEXTaskInternalDoc, pbs);
            AttachmentCollection costManagerDocAttachments = this.ResolvePBSAttachments(FLEXTaskCostManagerDoc, pbs);
            string costManagerAttachment = this.ResolvePBSText(FLEXTaskCostManagerDoc, pbs);
            string internalAttachment = this.ResolvePBSText(FLEXTaskInternalDoc, pbs);
            // SOW attachments come from the cost manager element and BOE attachments from the
            // internal element, matching the text order passed below.
            IEnumerable<DTO.PBSAttachmentDTO> sowAttachments = this.ProcessPBSAttachments(costManagerDocAttachments);
            IEnumerable<DTO.PBSAttachmentDTO> boeAttachments = this.ProcessPBSAttachments(internalDocAttachments);

            // The first flag is true only for Text fields that have a title table. The second
            // flag is true when the type is not Date and the sort type is Numeric.
            return ImportPBSHelper.AddPBS(ImportPBSHelper.CreateCESummaryFieldValueFrom(value), context.Storage, pbs.DataType == ProPricer.Data.SummaryFieldDataType.Text && pbs.TitleTable != null, (int)SummaryFieldDataType.Text, pbs.DataType != ProPricer.Data.SummaryFieldDataType.Date && pbs.SortType == ProPricer.Data.SummaryFieldSortType.Numeric, costManagerAttachment, internalAttachment, sowAttachments, boeAttachments);
        }

        /// <summary>
        /// Same shape as ProcessTaskAttachments, producing PBS attachment DTOs; null gives an empty
        /// list.
        /// </summary>
        private IEnumerable<DTO.PBSAttachmentDTO> ProcessPBSAttachments(AttachmentCollection attachments)
        {
            List<DTO.PBSAttachmentDTO> files = new List<DTO.PBSAttachmentDTO>();

            if (attachments != null)
            { 
                foreach (Attachment attachment in attachments)
                {
                    files.Add(this.ProcessPBSAttachment(attachment));
                }                
            }            

            return files;
        }

        /// <summary>
        /// Same buffering as ProcessTaskAttachment: the full content is copied into memory and Size
        /// is its byte count.
        /// </summary>
        private DTO.PBSAttachmentDTO ProcessPBSAttachment(Attachment attachment)
        {
            byte[] bytes;
            using (MemoryStream memoryStream = new MemoryStream())
            {
                attachment.GetContent().CopyTo(memoryStream);
                bytes = memoryStream.ToArray();
            }

            return new DTO.PBSAttachmentDTO
            {
                FileName = attachment.FileName,
                Size = bytes.Length,
                Content = bytes
            };
        }

        /// <summary>
        /// Turns an unset field, where the indexer yields null, into SummaryFieldValue.Empty, so
        /// callers test Type and never null.
        /// </summary>
        private SummaryFieldValue GetSummaryFieldValue(Task task, SummaryFieldDefinition definition)
        {
            SummaryFieldValue? value = task.SummaryFields[definition];
            return value ?? SummaryFieldValue.Empty;
        }

        /// <summary>
        /// Maps each configured task custom field from its source definition in the proposal to its
        /// target id and gathers the results for AddTask.
        /// </summary>
        private TaskCustomFieldResults ProcessTaskCustomFields(ImportProposalContext context, Task task, SummaryFieldDefinitionCollection definitions)
        {
            TaskCustomFieldResults results = new TaskCustomFieldResults(context.Storage);
            // A mapped source field that is missing from the proposal fails the whole import.
            // Undefined fields and empty values are skipped instead.
            foreach (Contract.CustomFieldMap customField in context.Mappings.CustomTaskFields)
            {
                SummaryFieldDefinition definition = definitions.Find((EntityId)customField.Source);
                if (definition == null)
                {
                    throw new Exception("Summary field not found.");
                }

                if (!this.CanProcessSummaryFieldDefinition(definition))
                {
                    continue;
                }

                SummaryFieldValue summaryFieldValue = this.GetSummaryFieldValue(task, definition);
                if (!this.CanProcessTaskSummaryFieldValue(summaryFieldValue))
                {
                    continue;
                }

                // Dates are kept as raw DateTime values in the result and add nothing to Storage;
                // every other type becomes a stored value entry built from ToString and
                // Description.
                if (summaryFieldValue.Type == SummaryFieldValueType.Date)
                {
                    results.AddDate(customField.Target, summaryFieldValue.Date.Value.Value);
                }
                else
                {
                    string value = summaryFieldValue.ToString();
                    string description = summaryFieldValue.Description;
                    results.AddValue(customField.Target, value, description);
                }
            }
            return results;
        }

        /// <summary>
        /// Undefined data type is the only definition type skipped.
        /// </summary>
        private bool CanProcessSummaryFieldDefinition(SummaryFieldDefinition definition)
        {
            return definition.DataType != SummaryFieldDataType.Undefined;
        }

        /// <summary>
        /// Empty is the only value type skipped; any other value, including a blank text, is
        /// mapped.
        /// </summary>
        private bool CanProcessTaskSummaryFieldValue(SummaryFieldValue summaryFieldValue)
        {
            return summaryFieldValue.Type != SummaryFieldValueType.Empty;
        }

        /// <summary>
        /// Each resource assignment of the task becomes one alias with its own estimate.
        /// </summary>
        private void ProcessTaskResources(ImportProposalContext context, Task task, Guid cacheTaskId, Guid cachePBSId)
        {
            foreach (ResourceAssignment resource in task.Resources.Items(false, false))
            {
                this.ProcessTaskResource(context, task, resource, cacheTaskId, cachePBSId);
            }
        }

        /// <summary>
        /// Adds the lookup entries an alias refers to (calendar, burden pool, rate band, resource
        /// and custom field values), then the alias itself, then its spread estimate. Optional
        /// entries that the assignment lacks become null ids on the alias.
        /// </summary>
        private void ProcessTaskResource(ImportProposalContext context, Task task, ResourceAssignment resource, Guid cacheTaskId, Guid cachePBSId)
        {
            // The id type comes from the proposal that owns the assignment and is stored on the
            // alias as a byte.
            NameType resourceIdType = resource.GetProposal().ResourceIdType;
            // With no resource ids (None), the alias takes the resource's own name instead of the
            // assignment name, which is then undefined.
            bool isRestricted = resourceIdType == NameType.None;
            // Calendar hours are passed as a list of (key value, hours) tuples taken from the
            // calendar's Hours pairs.
            DTO.AccountingCalendarDTO accountingCalenderDTO = resource.Info.Calendar == null ? null : context.Storage.AddAccountingCalendar(resource.Info.Calendar.Name, resource.Info.Calendar.Description, resource.Info.Calendar.Hours.Select(x => Tuple.Create(x.Key.Value, x.Value)).ToList());
            DTO.BurdenPoolDTO burdenPoolDTO = resource.Info.BurdenPool == null ? null : context.Storage.AddBurdenPool(resource.Info.BurdenPool.Name, resource.Info.BurdenPool.Description);
            // A rate band is added only when the task's direct rate table has a band rate table;
            // otherwise the alias gets no rate band even when the assignment names one.
            bool hasBandRateTable = task.Parent.DirectRateTable.GetBandRateTable() != null;
            // The rate band records the assignment info's RateType, while the resource entry below
            // records the assignment's own RateType.
            DTO.RateBandDTO rateBandDTO = hasBandRateTable ? (resource.Info.RateBand == null ? null : context.Storage.AddRateBand(resource.Info.RateBand.Name, resource.Info.RateBand.Description, resource.Info.RateType.ToString())) : null;
            DTO.ResourceDTO resourceDTO = context.Storage.AddResource(resource.Info.Resource.Name, resource.Info.Resource.Description, resource.Info.Resource.Type.ToString(), resource.Info.ResourceClass.GetNameOrDefault(), resource.RateType.ToString());
            ResourceCustomFieldResults resourceFields = this.ProcessResourceFields(context, resource.Info);
            DTO.AliasDTO aliasDTO = context.Storage.AddAlias(cachePBSId, resourceDTO.Id, (isRestricted ? resource.Info.Resource.Name : resource.Name), (byte)resourceIdType, burdenPoolDTO == null ? (Guid?)null : burdenPoolDTO.Id, rateBandDTO == null ? (Guid?)null : rateBandDTO.Id, resourceFields.GetExternalCustomFieldValues(), resourceFields.GetCustomFieldValues(), accountingCalenderDTO == null ? (Guid?)null : accountingCalenderDTO.Id);
            // The estimate is owned by the new alias and keeps the assignment's amount type, so
            // EquivalentHeads is flagged when the assignment uses it.
            this.ProcessEstimates(context, task, resource.Spread, cachePBSId, cacheTaskId, aliasDTO.Id, EstimateType.Alias, resource.AmountType, resource.Info.Fee);
        }

        /// <summary>
        /// A travel with no destination is skipped entirely, so neither the travel nor its expenses
        /// or estimate are imported.
        /// </summary>
        private void ProcessTaskTravels(ImportProposalContext context, Task task, Guid cacheTaskId, Guid cachePBSId)
        {
            foreach (TravelAssignment travel in task.Travels.Items(false, false))
            {
                if (travel.Destination == null)
                {
                    continue;
                }
                this.ProcessTaskTravel(context, task, travel, cacheTaskId, cachePBSId);
            }
        }

        /// <summary>
        /// Adds one travel with its destination, resource, optional burden pool and rate band,
        /// custom field values and expense list, then its estimate.
        /// </summary>
        private void ProcessTaskTravel(ImportProposalContext context, Task task, TravelAssignment travel, Guid cacheTaskId, Guid cachePBSId)
        {
            bool hasBandRateTable = task.Parent.DirectRateTable.GetBandRateTable() != null;
            DTO.DestinationDTO destinationDTO = context.Storage.AddDestination(travel.Destination.Name, travel.Destination.Description);
            DTO.BurdenPoolDTO burdenPoolDTO = travel.ResourceAssignmentInfo.BurdenPool == null ? null : context.Storage.AddBurdenPool(travel.ResourceAssignmentInfo.BurdenPool.Name, travel.ResourceAssignmentInfo.BurdenPool.Description);
            DTO.RateBandDTO rateBandDTO = hasBandRateTable ? (travel.ResourceAssignmentInfo.RateBand == null ? null : context.Storage.AddRateBand(travel.ResourceAssignmentInfo.RateBand.Name, travel.ResourceAssignmentInfo.RateBand.Description, travel.ResourceAssignmentInfo.RateType.ToString())) : null;
            DTO.ResourceDTO resourceDTO = context.Storage.AddResource(travel.ResourceAssignmentInfo.Resource.Name, travel.ResourceAssignmentInfo.Resource.Description, travel.ResourceAssignmentInfo.Resource.Type.ToString(), travel.ResourceAssignmentInfo.ResourceClass.GetNameOrDefault(), travel.ResourceAssignmentInfo.RateType.ToString());
            ResourceCustomFieldResults resourceFields = this.ProcessResourceFields(context, travel.ResourceAssignmentInfo);
            // Weekly rental-car data counts as enabled only when both the weekly quantity and
            // weekly rate flags are on; monthly works the same way on the next line.
            bool weeklyDataEnabled = task.Parent.TravelRateTable.EnableWeeklyRentalCarQty && task.Parent.TravelRateTable.EnableWeeklyRentalCarRate;
            bool monthlyDataEnabled = task.Parent.TravelRateTable.EnableMonthlyRentalCarQty && task.Parent.TravelRateTable.EnableMonthlyRentalCarRate;
            // Expenses are built before AddTravel because the travel entry takes the finished
            // expense array.
            DTO.TravelExpenseDTO[] expenses = this.ProcessTravelExpenses(context, travel.Expenses, weeklyDataEnabled, monthlyDataEnabled, hasBandRateTable);
            DTO.TravelDTO travelDTO = context.Storage.AddTravel(cachePBSId, travel.Name, destinationDTO.Id, resourceDTO.Id, travel.Comments, travel.People, travel.Days, expenses, travel.ResourceAssignmentInfo.Fee, burdenPoolDTO == null ? (Guid?)null : burdenPoolDTO.Id, rateBandDTO == null ? (Guid?)null : rateBandDTO.Id, resourceFields.GetExternalCustomFieldValues(), resourceFields.GetCustomFieldValues());
            // Travel estimates always use Units, so their EquivalentHeads flag is always false.
            this.ProcessEstimates(context, task, travel.Spread, cachePBSId, cacheTaskId, travelDTO.Id, EstimateType.Travel, ResourceAmountType.Units, travel.ResourceAssignmentInfo.Fee);
        }

        /// <summary>
        /// Each expense gets its own burden pool, rate band, resource and custom field entries in
        /// Storage, then one expense DTO; an empty expense collection gives an empty array.
        /// </summary>
        private DTO.TravelExpenseDTO[] ProcessTravelExpenses(ImportProposalContext context, TravelAssignment.ExpenseCollection expenses, bool weeklyDataEnabled, bool monthlyDataEnabled, bool hasBandRateTable)
        {
            List<DTO.TravelExpenseDTO> results = new List<DTO.TravelExpenseDTO>();
            foreach (TravelAssignment.Expense expense in expenses.Items(false, false))
            {
                DTO.BurdenPoolDTO burdenPoolDTO = expense.ResourceAssignmentInfo.BurdenPool == null ? null : context.Storage.AddBurdenPool(expense.ResourceAssignmentInfo.BurdenPool.Name, expense.ResourceAssignmentInfo.BurdenPool.Description);
                DTO.RateBandDTO rateBandDTO = hasBandRateTable ? (expense.ResourceAssignmentInfo.RateBand == null ? null : context.Storage.AddRateBand(expense.ResourceAssignmentInfo.RateBand.Name, expense.ResourceAssignmentInfo.RateBand.Description, expense.ResourceAssignmentInfo.RateType.ToString())) : null;
                // The description comes from the expense's assignment info, not its resource, and
                // Enum.GetName gives each enum member's name, or null for a value with no named
                // member.
                DTO.ResourceDTO resourceDTO = context.Storage.AddResource(expense.ResourceAssignmentInfo.Resource.Name, expense.ResourceAssignmentInfo.Description, Enum.GetName(typeof(ResourceType), expense.ResourceAssignmentInfo.Resource.Type), expense.ResourceAssignmentInfo.ResourceClass.GetNameOrDefault(), Enum.GetName(typeof(RateType), expense.ResourceAssignmentInfo.RateType));
                ResourceCustomFieldResults resourceFields = this.ProcessResourceFields(context, expense.ResourceAssignmentInfo);
                results.Add(this.ProcessTravelExpense(expense, weeklyDataEnabled, monthlyDataEnabled, resourceDTO, burdenPoolDTO, rateBandDTO, resourceFields));
            }
            return results.ToArray();
        }

        /// <summary>
        /// Chooses how many quantity and rate pairs to fill. A rental car with monthly data on gets
        /// all three pairs; with weekly data only it gets two; any other case gets only the first.
        /// For example, a rental car with weekly on and monthly off takes the second branch and has
        /// no third pair.
        /// </summary>
        private DTO.TravelExpenseDTO ProcessTravelExpense(TravelAssignment.Expense expense, bool weeklyDataEnabled, bool monthlyDataEnabled, DTO.ResourceDTO resource, DTO.BurdenPoolDTO burdenPool, DTO.RateBandDTO rateBand, ResourceCustomFieldResults resourceFields)
        {
            if (expense.Definition.Type == TravelExpenseType.RentalCar && monthlyDataEnabled)
            {
                // In this branch the second pair is kept only when weekly data is also on;
                // Rate2Overriden is still read in either case.
                return new DTO.TravelExpenseDTO
                {
                    Name = expense.Definition.Name,
                    Quantity = expense.Quantity,
                    RateOverriden = expense.IsRateOverridden(),
                    Rate = expense.Rate,
                    Quantity2 = weeklyDataEnabled ? (double?)expense.Quantity2 : null,
                    Rate2Overriden = expense.IsRate2Overridden(),
                    Rate2 = weeklyDataEnabled ? (double?)expense.Rate2 : null,
                    Quantity3 = expense.Quantity3,
                    Rate3Overriden = expense.IsRate3Overridden(),
                    Rate3 = expense.Rate3,
                    Resource = resource.Id,
                    BurdenPool = burdenPool == null ? (Guid?)null : burdenPool.Id,
                    RateBand = rateBand == null ? (Guid?)null : rateBand.Id,
                    Fee = expense.ResourceAssignmentInfo.Fee,
                    ExternalCustomFields = resourceFields.GetExternalCustomFieldValues(),
                    CustomFields = resourceFields.GetCustomFieldValues()
                };
            }
            else if (expense.Definition.Type == TravelExpenseType.RentalCar && weeklyDataEnabled)
            {
                return new DTO.TravelExpenseDTO
                {
                    Name = expense.Definition.Name,
                    Quantity = expense.Quantity,
                    RateOverriden = expense.IsRateOverridden(),
                    Rate = expense.Rate,
                    Quantity2 = expense.Quantity2,
                    Rate2Overriden = expense.IsRate2Overridden(),
                    Rate2 = expense.Rate2,
                    Resource = resource.Id,
                    BurdenPool = burdenPool == null ? (Guid?)null : burdenPool.Id,
                    RateBand = rateBand == null ? (Guid?)null : rateBand.Id,
                    Fee = expense.ResourceAssignmentInfo.Fee,
                    ExternalCustomFields = resourceFields.GetExternalCustomFieldValues(),
                    CustomFields = resourceFields.GetCustomFieldValues(),
                };
            }
            else
            {
                return new DTO.TravelExpenseDTO
                {
                    Name = expense.Definition.Name,
                    Quantity = expense.Quantity,
                    RateOverriden = expense.IsRateOverridden(),
                    Rate = expense.Rate,
                    Resource = resource.Id,
                    BurdenPool = burdenPool == null ? (Guid?)null : burdenPool.Id,
                    RateBand = rateBand == null ? (Guid?)null : rateBand.Id,
                    Fee = expense.ResourceAssignmentInfo.Fee,
                    ExternalCustomFields = resourceFields.GetExternalCustomFieldValues(),
                    CustomFields = resourceFields.GetCustomFieldValues()
                };
            } 
        }

        /// <summary>
        /// Matches the info's global resource fields against CustomResourceFields into the external
        /// list, and its local fields against CustomLocalResourceFields into the local list;
        /// unmapped fields are dropped.
        /// </summary>
        private ResourceCustomFieldResults ProcessResourceFields(ImportProposalContext context, ResourceAssignmentInfo info)
        {
            ResourceCustomFieldResults results = new ResourceCustomFieldResults(context.Storage);
            foreach (KeyValuePair<IResourceFieldDefinition, IResourceFieldStandardValue> resourceField in info.ResourceFields)
            {
                // The lambda captures the current pair, so each mapped field adds its own value
                // with the global flag set.
                this.ProcessResourceField(context, resourceField.Key.Id.Value, resourceField.Value, context.Mappings.CustomResourceFields, (Contract.CustomFieldMap map) =>
                {
                    results.AddFieldValue(map.Target, resourceField.Value, true);
                });
            }

            foreach (KeyValuePair<IResourceFieldDefinition, IResourceFieldStandardValue> prpResourceField in info.PrpResourceFields)
            {
                // Local fields are added with the global flag cleared, so they land in the custom
                // field list rather than the external one.
                this.ProcessResourceField(context, prpResourceField.Key.Id.Value, prpResourceField.Value, context.Mappings.CustomLocalResourceFields, (Contract.CustomFieldMap map) =>
                {
                    results.AddFieldValue(map.Target, prpResourceField.Value, false);
                });
            }
            return results;
        }

        /// <summary>
        /// Invokes the add action only when the value is present and some mapping's Source equals
        /// the definition id; when several mappings share a source, only the first one is used.
        /// </summary>
        private void ProcessResourceField<TMap>(ImportProposalContext context, Guid resFieldDefinitionId, IResourceFieldStandardValue value, IEnumerable<TMap> mappings, Action<TMap> addFieldAction) where TMap : Contract.FieldMapSource
        {
            if (value == null)
            {
                return;
            }
            TMap customField = mappings.FirstOrDefault(m => m.Source == resFieldDefinitionId);
            if (customField == null)
            {
                return;
            }

            addFieldAction(customField);
        }

        /// <summary>
        /// Records how one assignment's amount is spread over time. A discrete spread becomes a
        /// list of (offset, amount) pairs; any other method becomes one estimate with an optional
        /// curve, an amount, and an offset and duration relative to the task.
        /// </summary>
        private void ProcessEstimates(ImportProposalContext context, Task task, SpreadInfo spreadInfo, Guid pbsId, Guid taskId, Guid ownerId, EstimateType estimateType, ResourceAmountType amountType, double? fee)
        {
            if (spreadInfo.Method.IsDiscrete())
            {
                // With a discrete method, a null or empty distribution adds no estimate at all.
                IAmountCollection distribution = spreadInfo?.Distribution;
                if (distribution != null && distribution.Count() > 0)
                {
                    // Only the LastMonth fiscal year definition gives a non-zero offset: the year
                    // difference between the task start and the fiscal period start, plus one when
                    // the fiscal start month is earlier than the task's start month. For example,
                    // a task starting one year after the fiscal period, in month 8 with fiscal
                    // start month 6, gets 1 + 1 = 2.
                    int fiscalYearOffset = task.Parent.FiscalYearDefinition != FiscalYearDefinition.LastMonth ? 0 : (task.Period.Start.Value.Year - task.Parent.FiscalYearPeriod.Start.Value.Year) + (task.Parent.FiscalStartMonth < task.Period.Start.Value.Month ? 1 : 0);
                    // Discrete amounts are measured from this frame. A yearly timescale uses the
                    // fiscal year start moved by the fiscal year offset. Other timescales use the
                    // task start, and a day-based task period is first converted to months so its
                    // start is a month frame.
                    var containerTimeFrame = task.Parent.Timescale != TimeUnit.Year ? (task.Period.Unit != TimeUnit.Day ? task.Period.Start.Value : task.Period.ConvertTo(TimeUnit.Month).Start.Value) : task.Parent.FiscalYearPeriod.Start.Value + fiscalYearOffset;
                    // Each distribution key becomes its distance from the container frame; a frame
                    // three units after the container maps to 3 with its amount unchanged.
                    KeyValuePair<int, double>[] amounts = distribution.Select<KeyValuePair<TimeFrame, double>, KeyValuePair<int, double>>((KeyValuePair<TimeFrame, double> e) => new KeyValuePair<int, double>(this.CalculateOffset(e.Key, containerTimeFrame), e.Value)).ToArray<KeyValuePair<int, double>>();
                    // The estimate type is stored by its enum name, Alias or Travel.
                    context.Storage.AddDiscreteEstimate(pbsId, taskId, ownerId, estimateType.ToString(), amounts, amountType == ResourceAmountType.EquivalentHeads, fee);
                }
                return;
            }
            DTO.CurveDTO curve = null;
            // A curve entry is created only when the spread has one; otherwise the estimate has a
            // null curve id.
            Curve c = spreadInfo?.Curve;
            if (c != null)
            {
                curve = context.Storage.AddCurve(c.Name, c.Description, c.Type.ToString(), c.Weights.ToArray<double>());
            }
            // A missing amount is stored as 0, and the offset is measured from the task's start to
            // the spread period's start, so it is relative to the task and not the proposal.
            context.Storage.AddEstimate(pbsId, taskId, ownerId, estimateType.ToString(), ((curve != null) ? new Guid?(curve.Id) : null), spreadInfo.Method.ToString(), spreadInfo.Amount.GetValueOrDefault(), CalculateOffset(spreadInfo.Period, task.Period), spreadInfo.Period.Duration, amountType == ResourceAmountType.EquivalentHeads, fee);
        }

        /// <summary>
        /// Compares only the two start frames; the end of either period plays no part.
        /// </summary>
        private int CalculateOffset(TimePeriod period, TimePeriod container)
        {
            return this.CalculateOffset(period.Start.Value, container.Start.Value);
        }

        /// <summary>
        /// Uses TimeFrame's subtraction operator with the period first, so a period that starts
        /// after its container gives a positive offset.
        /// </summary>
        private int CalculateOffset(TimeFrame period, TimeFrame container)
        {
            return period - container;
        }

        /// <summary>
        /// Returns the element's RTF text converted to HTML only when the element belongs to the
        /// given PBS field, otherwise an empty string.
        /// </summary>
        private string ResolvePBSText(SummaryFieldTextElement textElement, SummaryFieldDefinition FLEXPBSField)
        {
            if (textElement.Field != FLEXPBSField)
            {
                return string.Empty;
            }
            return RtfHelper.RtfToHtml(textElement.Text);
        }

        /// <summary>
        /// Same rule as ResolvePBSText for attachments: null when the element belongs to another
        /// field.
        /// </summary>
        private AttachmentCollection ResolvePBSAttachments(SummaryFieldTextElement textElement, SummaryFieldDefinition FLEXPBSField)
        {
            if (textElement.Field != FLEXPBSField)
            {
                return null;
            }
            return textElement.Attachments;
        }

        /// <summary>
        /// Task text depends only on the mapping string, which must equal "Task" exactly with the
        /// same case; the element's field plays no part here, unlike the PBS variant.
        /// </summary>
        private string ResolveTaskText(SummaryFieldTextElement textElement, string FLEXTextLink)
        {
            if (FLEXTextLink != "Task")
            {
                return string.Empty;
            }
            return RtfHelper.RtfToHtml(textElement.Text);
        }

        /// <summary>
        /// Returns the element's attachments only for the "Task" link type, otherwise null, which
        /// the caller turns into an empty list.
        /// </summary>
        private AttachmentCollection ResolveTaskAttachments(SummaryFieldTextElement textElement, string FLEXTextLink)
        {
            if (FLEXTextLink != "Task")
            {
                return null;
            }
            return textElement.Attachments;
        }

        /// <summary>
        /// Collects a task's custom field results: pairs of target definition id and stored value
        /// id, plus date pairs kept by value, both handed to AddTask as arrays.
        /// </summary>
        private class TaskCustomFieldResults
        {
            internal TaskCustomFieldResults(ImportDataStorage storage)
            {
                this.storage = storage;
                this.values = new List<KeyValuePair<Guid, Guid>>();
                this.dates = new List<KeyValuePair<Guid, DateTime>>();
            }

            /// <summary>
            /// Each call creates a new value entry in Storage right away, so a target that is
            /// mapped twice produces two entries and two pairs.
            /// </summary>
            internal void AddValue(Guid definitionId, string value, string description)
            {
                DTO.CustomTaskFieldValueDTO valueDTO = this.storage.AddCustomTaskFieldValue(definitionId, value, description);
                this.values.Add(new KeyValuePair<Guid, Guid>(definitionId, valueDTO.Id));
            }

            internal void AddDate(Guid definitionId, DateTime date)
            {
                this.dates.Add(new KeyValuePair<Guid, DateTime>(definitionId, date));
            }

            /// <summary>
            /// ToArray returns a snapshot; values added later do not show up in arrays already
            /// handed out.
            /// </summary>
            internal KeyValuePair<Guid, Guid>[] GetValues()
            {
                return this.values.ToArray();
            }

            internal KeyValuePair<Guid, DateTime>[] GetDates()
            {
                return this.dates.ToArray();
            }
            private List<KeyValuePair<Guid, Guid>> values;
            private List<KeyValuePair<Guid, DateTime>> dates;
            private ImportDataStorage storage;
        }

        /// <summary>
        /// Collects a resource's custom field value ids split into global (external) and local
        /// lists, each entry pairing the target definition id with the stored value id.
        /// </summary>
        private class ResourceCustomFieldResults
        {
            private List<KeyValuePair<Guid, Guid>> externalCustomFields;
            private List<KeyValuePair<Guid, Guid>> customFields;
            private ImportDataStorage storage;

            internal ResourceCustomFieldResults(ImportDataStorage storage)
            {
                this.storage = storage;
                this.externalCustomFields = new List<KeyValuePair<Guid, Guid>>();
                this.customFields = new List<KeyValuePair<Guid, Guid>>();
            }

            /// <summary>
            /// The value's text and description are stored first; the flag only decides which list
            /// receives the resulting id, and it defaults to the local list.
            /// </summary>
            internal void AddFieldValue(Guid definitionId, IResourceFieldStandardValue value, bool isGlobal = false)
            {
                DTO.CustomResourceFieldValueDTO customField = this.storage.AddCustomResourceFieldValue(definitionId, value.GetText(), value.Description);
                if (isGlobal)
                {
                    this.externalCustomFields.Add(new KeyValuePair<Guid, Guid>(definitionId, customField.Id));
                }
                else
                {
                    this.customFields.Add(new KeyValuePair<Guid, Guid>(definitionId, customField.Id));
                }
            }

            internal KeyValuePair<Guid, Guid>[] GetCustomFieldValues()
            {
                return this.customFields.ToArray();
            }

            internal KeyValuePair<Guid, Guid>[] GetExternalCustomFieldValues()
            {
                return this.externalCustomFields.ToArray();
            }
        }

        /// <summary>
        /// Owner kinds for estimates; the member name is passed to Storage as a string, so renaming
        /// a member changes the stored value.
        /// </summary>
        public enum EstimateType
        {
            Alias,
            Travel
        }
    }
}
