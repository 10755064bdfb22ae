/*
 * Reads one proposal from the workspace and copies it into the storage held by a new
 * ImportFullProposalContext, then returns that storage's DTO. The proposal's settings, field
 * definitions, PBS entries, tasks, resource assignments and travels are copied, and estimates too
 * when the import options ask for them. GetProposal opens the workspace's proposal list and finds
 * the proposal. ProcessProposal then opens the proposal itself and runs proposal info, title-table
 * elements and tasks, in that order. Proposal defaults stored in the first step are read back
 * during task processing, so the order matters. ProcessTasks creates two lists of field maps
 * shared by all tasks, so a field definition or value met again on a later task reuses the storage
 * id recorded when it was first seen.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Model;
using VALNOTEC.ProPricer.Model.General;
using VALNOTEC.BELROTIX.PP9WebAPI.Import.Contracts;
using VALNOTEC.BELROTIX.PP9WebAPI.Import.DTOs;
using VALNOTEC.BELROTIX.PP9WebAPI.Import.Model.ImportFullProposal;
using VALNOTEC.BELROTIX.PP9WebAPI.Services;

namespace VALNOTEC.BELROTIX.PP9WebAPI.Import.Services.ImportFullProposal
{
    /// <summary>
    /// Builds import DTOs from a proposal in the workspace supplied through the base class; each
    /// public call opens and closes the workspace's proposal collection itself.
    /// </summary>
    public class ImportFullProposalService : WorkspaceBaseService
    {
        
        /// <summary>
        /// Keeps no state of its own; the workspace is passed to the base service.
        /// </summary>
        public ImportFullProposalService(Workspace workspace) : base(workspace)
        {
        }
        /// <summary>
        /// Produces the full import DTO for options.ProposalId, throwing when no proposal has that
        /// id; options also carry the PBS field id and the estimates flag used below.
        /// </summary>
        public ImportFullProposalDTO GetProposal(Contracts.ImportFullProposalInfo options)
        {
            // The proposal collection must be open before Find; the finally block closes it again
            // even when processing throws.
            Workspace.Proposals.Open();

            try
            {
                var proposal = Workspace.Proposals.Find(options.ProposalId);
                if (proposal == null)
                {
                    throw new Exception("Proposal not found");
                }

                // A fresh context per call gives each import its own storage, so data from earlier
                // calls never mixes into this result.
                var context = new ImportFullProposalContext(options);
                
                ProcessProposal(context, proposal);
                
                // Storage has been filled by ProcessProposal; GetDTO turns everything added into
                // the returned object.
                return context.Storage.GetDTO();
            }
            finally
            {
                // Runs on success and on every exception, so the collection is never left open.
                Workspace.Proposals.Close();
            }
        }

        /// <summary>
        /// Returns only the header fields of a proposal, with the same open, find and close pattern
        /// as GetProposal.
        /// </summary>
        public ProposalInfoDTO GetProposalInfo(Guid proposalId)
        {
            Workspace.Proposals.Open();

            try
            {
                var proposal = Workspace.Proposals.Find(proposalId);
                if (proposal == null)
                {
                    throw new Exception("Proposal not found");
                }

                return GetProposalInfo(proposal);
            }
            finally
            {
                Workspace.Proposals.Close();
            }
        }

        /// <summary>
        /// Opens the proposal itself, checks its timescale and copies name, version, description,
        /// duration and the three dates into a ProposalInfoDTO.
        /// </summary>
        private ProposalInfoDTO GetProposalInfo(Proposal proposal)
        {
            proposal.Open();

            try
            {
                // Only month and year timescales can be imported; any other unit throws before a
                // DTO is built.
                if (proposal.TimescaledPeriodUnit != PeriodUnit.Month &&
                    proposal.TimescaledPeriodUnit != PeriodUnit.Year)
                {
                    throw new Exception(
                        "Unable to add the proposal. Select a proposal with a monthly or annual timescale and try again.");
                }

                return new ProposalInfoDTO
                {
                    Name = proposal.Name,
                    Version = proposal.Version,
                    Description = proposal.Description,
                    Duration = proposal.Period.Duration,
                    StartDate = (DateTime)proposal.StartDate,
                    EndDate = (DateTime)proposal.EndDate,
                    DueDate = (DateTime)proposal.DueDate
                };
            }
            finally
            {
                proposal.Close();
            }
        }

        /// <summary>
        /// Drives the import of one proposal; it must run inside an open proposal collection, and
        /// it opens and closes the proposal around the three steps.
        /// </summary>
        private void ProcessProposal(ImportFullProposalContext context, Proposal proposal)
        {
            proposal.Open();

            try
            {
                // Checked before anything is stored, so a proposal with an unsupported timescale
                // leaves the storage untouched.
                if (proposal.TimescaledPeriodUnit != PeriodUnit.Month && proposal.TimescaledPeriodUnit != PeriodUnit.Year)
                {
                    throw new Exception("Unable to add the proposal. Select a proposal with a monthly or annual timescale and try again.");
                }

                // Must come first: it stores the proposal defaults whose TaskCustomFieldTextLink
                // is read by ProcessPBS and ProcessTask later.
                ProcessProposalInfo(context, proposal);
                ProcessTitleTableElements(context, proposal);
                ProcessTasks(context, proposal);
            }
            finally
            {
                proposal.Close();
            }
        }

        /// <summary>
        /// Stores the proposal header, general settings, report settings, defaults and travel
        /// settings, then the task and resource field definitions with their values.
        /// </summary>
        private void ProcessProposalInfo(ImportFullProposalContext context, Proposal proposal)
        {
            // The PBS field is the summary field definition whose id the import options name as
            // WBSId; without it nothing can be imported.
            var pbsDef = proposal.SummaryFieldDefinitions.Find(context.ImportInfo.WBSId);
            if (pbsDef == null)
            {
                throw new Exception("PBS field not found.");
            }

            context.Storage.AddProposalInfo(
                id: Guid.NewGuid(),
                name: proposal.Name,
                version: proposal.Version,
                description: proposal.Description,
                duration: proposal.Period.Duration,
                startDate: (DateTime)proposal.StartDate,
                endDate: (DateTime)proposal.EndDate,
                dueDate: (DateTime)proposal.DueDate,
                isLocked: proposal.Locked);

            // Enum values such as timescale, fiscal-year definition and period unit are stored as
            // their byte values, while contract type is stored as its enum name.
            context.Storage.AddProposalGeneral(
                id: Guid.NewGuid(),
                manager: proposal.Manager,
                number: proposal.Number,
                customerRFQ: proposal.RFQ,
                businessUnit: proposal.BusinessUnit,
                accountingCalendar: proposal.Calendar?.Name,
                contractType: proposal.ContractType.ToString(),
                profitFee: proposal.GlobalProfitFactor,
                targetPrice: proposal.TargetPrice,
                timescale: (byte)proposal.TimescaledPeriodUnit,
                fiscalStartMonth: proposal.FiscalStartMonth,
                fiscalYearDefinition: (byte)proposal.FiscalYearDefinition,
                dateType: (byte)proposal.PeriodUnit);

            // Report footer and headlines are passed through unchanged.
            context.Storage.AddProposalReportSettings(proposal.RptFooter, proposal.RptHeadLines);

            // Number and Date PBS fields both sort numerically; any other data type keeps the
            // field's own sort type.
            var sortType = pbsDef.DataType == SummaryFieldDataType.Number ? SummaryFieldSortType.Numeric :
                           pbsDef.DataType == SummaryFieldDataType.Date ? SummaryFieldSortType.Numeric : pbsDef.SortType;
            // defaultAccountHours takes the proposal's hours per month when set and falls back to
            // the system settings value; the result is narrowed to short.
            context.Storage.AddProposalDefaults(
                id: Guid.NewGuid(),
                taskIdName: proposal.TaskIdLabel,
                taskSortOrder: proposal.TaskIdSortType.ToString(),
                taskCustomFieldTextLink: GetTaskCustomFieldTextLink(proposal, pbsDef.Name),
                pbsSortOrder: sortType.ToString(),
                pbsName: pbsDef.Name,
                profitType: proposal.ProfitType.ToString(),
                defaultAccountHours: (short)(proposal.AccountingHoursPerMonth ?? proposal.Parent.SystemSettings.AccountingHoursPerMonth),
                taskIdLength: proposal.TaskIdMaxLength,
                proposalResourceDecimalPrecision: proposal.ResourceDecimals,
                equivalentHeadDecimalPrecision: proposal.EquivalentHeadsDecimals);

            context.Storage.AddProposalTravelInfo(
                id: Guid.NewGuid(),
                peoplePerCar: proposal.PeoplePerCar,
                miscQtyFormula: proposal.MiscQtyFormula.ToString(),
                perDiemSingleDayPercent: proposal.PerDiemSingleDay,
                perDiemFirstDayPercent: proposal.PerDiemFirstDay,
                perDiemLastDayPercent: proposal.PerDiemLastDay);

            // Runs after the defaults are stored and adds field definitions for every summary
            // field except the PBS field, plus every defined resource field.
            ProcessTaskCustomFields(context, proposal);
            ProcessProposalResourceFields(context, proposal);
        }

        /// <summary>
        /// Adds a task field definition for each summary field definition whose data type is
        /// defined, skipping the PBS field, and then stores that definition's allowed values.
        /// </summary>
        private void ProcessTaskCustomFields(ImportFullProposalContext context, Proposal proposal)
        {
            var pbsDef = proposal.SummaryFieldDefinitions.Find(context.ImportInfo.WBSId);
            if (pbsDef == null)
            {
                throw new Exception("PBS field not found.");
            }

            // Items(false, false) is the enumeration used throughout this class to walk the
            // model's collections.
            foreach (var definition in proposal.SummaryFieldDefinitions.Items(false, false))
            {
                if (!CanProcessSummaryFieldDefinition(definition))
                {
                    continue;
                }

                // skip pbs field summary field id
                if (definition == pbsDef)
                {
                    continue;
                }

                // Data type and sort order are stored as strings; see the two resolvers below for
                // the mapping.
                var dataType = ResolveSummaryFieldDataType(definition);
                var sortType = ResolveSummaryFieldSortType(definition);
                // The returned DTO's Id is what the value rows point at.
                var dto =
                    context.Storage.AddCustomTaskFieldDefinition(
                        name: definition.Name,
                        dataType: dataType,
                        sortOrder: sortType,
                        required: definition.Required);

                // proposal values
                ProcessTaskCustomFieldValues(context, definition, dto);
            }
        }

        /// <summary>
        /// A definition gets values either from its value list (List type) or from its title table
        /// (Text type with a table); both helpers return early for the other types.
        /// </summary>
        private void ProcessTaskCustomFieldValues(
            ImportFullProposalContext context,
            SummaryFieldDefinition definition,
            CustomTaskFieldDefinitionDTO dto)
        {
            ProcessTaskCustomFieldValueList(context, definition, dto);
            ProcessTaskCustomFieldTitleTableValues(context, definition, dto);
        }

        /// <summary>
        /// Stores each entry of a List-typed definition's value list with its description; any
        /// other data type adds nothing.
        /// </summary>
        private void ProcessTaskCustomFieldValueList(
            ImportFullProposalContext context,
            SummaryFieldDefinition definition,
            CustomTaskFieldDefinitionDTO dto)
        {
            if (definition.DataType != SummaryFieldDataType.List)
            {
                return;
            }

            foreach (var value in definition.ValueList.Items(false, false))
            {
                context.Storage.AddCustomTaskFieldValue(
                    definition: dto.Id,
                    value: value.Value,
                    description: value.Description);
            }
        }

        /// <summary>
        /// For Text definitions backed by a title table, each table element's name becomes a value
        /// with the element's description.
        /// </summary>
        private void ProcessTaskCustomFieldTitleTableValues(
            ImportFullProposalContext context,
            SummaryFieldDefinition definition,
            CustomTaskFieldDefinitionDTO dto)
        {
            // A Text definition without a title table is free text, so it has no fixed values to
            // store.
            if (definition.DataType != SummaryFieldDataType.Text || definition.TitleTable == null)
            {
                return;
            }

            foreach (var value in definition.TitleTable.Elements.Items(false, false))
            {
                context.Storage.AddCustomTaskFieldValue(
                    definition: dto.Id,
                    value: value.Name,
                    description: value.Description);
            }
        }

        /// <summary>
        /// Only Date definitions keep their type; every other data type, Number and List included,
        /// is stored as Text.
        /// </summary>
        private string ResolveSummaryFieldDataType(SummaryFieldDefinition definition)
        {
            var dataType = definition.DataType == SummaryFieldDataType.Date ? 
                    "Date" : 
                    "Text";
            return dataType;
        }

        /// <summary>
        /// Number definitions always sort numerically and Date definitions get an empty sort order;
        /// every other type uses the definition's own sort type name.
        /// </summary>
        private string ResolveSummaryFieldSortType(SummaryFieldDefinition definition)
        {
            switch (definition.DataType)
            {
                case SummaryFieldDataType.Number:
                    return SummaryFieldSortType.Numeric.ToString();
                case SummaryFieldDataType.Date:
                    return string.Empty;
            }

            return definition.SortType.ToString();
        }

        /// <summary>
        /// Returns the SOW field's name only when SOW and BOE are both bound to fields with the
        /// same name and that name equals the PBS field's; otherwise returns Task.
        /// </summary>
        private string GetTaskCustomFieldTextLink(Proposal proposal, string pbsFieldName)
        {
            // Example: SOW bound, BOE unbound leads to Task; both bound to a field named Area
            // while the PBS field is also Area leads to Area.
            if (proposal.SOW.Field == null || proposal.BOE.Field == null)
            {
                return "Task";
            }

            if (proposal.SOW.Field.Name != proposal.BOE.Field.Name)
            {
                return "Task";
            }

            if (proposal.SOW.Field.Name != pbsFieldName)
            {
                return "Task";
            }

            return proposal.SOW.Field.Name;
        }

        /// <summary>
        /// Adds every title-table element of the PBS field as a PBS entry, so PBS values exist even
        /// when no task uses them.
        /// </summary>
        private void ProcessTitleTableElements(ImportFullProposalContext context, Proposal proposal)
        {
            var pbsDef = proposal.SummaryFieldDefinitions.Find(context.ImportInfo.WBSId);
            if (pbsDef == null)
            {
                throw new Exception("PBS field not found.");
            }

            // Only a Text PBS field with a title table has elements to add; a Number, Date or
            // plain Text PBS field returns here.
            var allowProcessTitleTableElements = pbsDef.DataType == SummaryFieldDataType.Text &&
                                                 pbsDef.TitleTable != null;

            if (!allowProcessTitleTableElements)
            {
                return;
            }
            var dataStorage = context.Storage;

            foreach (var element in pbsDef.TitleTable.Elements.Items(false, false))
            {
                // Each table element is wrapped as a title, then as a summary field value, the
                // form ImportProposalHelper.AddPBS accepts.
                var ceObj = new CESummaryFieldValue(new CETitle(element));
                // Empty texts and null attachment collections are passed because title-table
                // elements carry no SOW or BOE text here.
                ImportProposalHelper.AddPBS(ceObj, dataStorage, false, 1, true, string.Empty, string.Empty, null, null);
            }
        }

        /// <summary>
        /// Adds a resource field definition for each defined resource field definition, with Text
        /// stored as Alphabetic and every other defined type as Numeric.
        /// </summary>
        private void ProcessProposalResourceFields(ImportFullProposalContext context, Proposal proposal)
        {
            foreach (var definition in proposal.ResourceFieldDefinitions.Items(false, false))
            {
                if (!CanProcessResourceFieldDefinition(definition))
                {
                    continue;
                }

                var dataType = definition.DataType == ResourceFieldDataType.Text ? "Alphabetic" : "Numeric";
                var dto = context.Storage.AddCustomResourceFieldDefinition(definition.Name, dataType);

                ProcessProposalResourceFieldValues(context, definition, dto);
            }
        }

        /// <summary>
        /// Copies a resource field's value list into storage; a definition with no value list gets
        /// no stored values.
        /// </summary>
        private void ProcessProposalResourceFieldValues(ImportFullProposalContext context, PrpResourceFieldDefinition definition, CustomResourceFieldDefinitionDTO dto)
        {
            if(definition.ValueList == null)
            {
                return;
            }

            foreach (var value in definition.ValueList.Items(false, false))
            {
                context.Storage.AddCustomResourceFieldValue(
                    definition: dto.Id,
                    value: value.Value.ToString(),
                    description: value.Description);
            }
        }

        /// <summary>
        /// Imports every task whose PBS field has a value; tasks without one are skipped along with
        /// their resources and travels.
        /// </summary>
        private void ProcessTasks(ImportFullProposalContext context, Proposal proposal)
        {
            var pbsDef = proposal.SummaryFieldDefinitions.Find(context.ImportInfo.WBSId);
            if (pbsDef == null)
            {
                throw new Exception("PBS field not found.");
            }

            // The two map lists start empty for each proposal and are shared by all of its tasks,
            // so definitions and values found on earlier tasks are reused by later ones.
            var resourceFieldMaps = new List<CustomResourceFieldMap>();
            var taskFieldMaps = new List<TaskCustomFieldMap>();

            foreach (var task in proposal.Tasks.Items(false, false))
            {
                // A null result means the task's PBS value is empty, see ProcessPBS.
                var pbs = ProcessPBS(context, task, pbsDef);
                if (pbs == null)
                {
                    continue;
                }

                ProcessTask(context, proposal, task, pbs.Id, pbsDef, taskFieldMaps, resourceFieldMaps);
            }
        }

        /// <summary>
        /// Stores one task under pbsId with its timing, custom field values, BOE and SOW text and
        /// attachments, then its resource assignments and travels.
        /// </summary>
        private void ProcessTask(
            ImportFullProposalContext context,
            Proposal proposal,
            Task task,
            Guid pbsId,
            SummaryFieldDefinition pbsField,
            IList<TaskCustomFieldMap> taskFieldMaps,
            IList<CustomResourceFieldMap> resourceFieldMaps)
        {
            var duration = task.Period.Duration;
            // The task's offset is measured from the proposal's start, and its duration is the
            // task period's own.
            var offset = CalculateOffset(task.Period, proposal.Period);
            // Also fills taskFieldMaps with any definitions or values not seen on earlier tasks.
            var taskCustomFields = ProcessTaskCustomFields(context, task, taskFieldMaps);
            var travelTextElement = task.GetAssociatedTextElement(ProPricer.Data.TaskTextCategory.BOE);
            var pbsTextElement = task.GetAssociatedTextElement(ProPricer.Data.TaskTextCategory.SOW);
            // The text link is read from the stored proposal defaults, so ProcessProposalInfo must
            // already have run.
            var taskAttachments = ResolveTaskAttachments(context.Storage.GetProposalDefaults().TaskCustomFieldTextLink, pbsField, travelTextElement);
            var pbsAttachments = ResolveTaskAttachments(context.Storage.GetProposalDefaults().TaskCustomFieldTextLink, pbsField, pbsTextElement);
            // When the text link names the PBS field, the BOE and SOW text and attachments resolve
            // to empty or null here, because ProcessPBS has put them on the PBS entry instead.
            var taskDTO = context.Storage.AddTask(
                pbs: pbsId,
                name: task.Name,
                description: task.Description,
                offset: offset,
                duration: duration,
                quantity: task.Quantity, 
                boe: ResolveTaskText(context.Storage.GetProposalDefaults().TaskCustomFieldTextLink, pbsField, travelTextElement), 
                sow: ResolveTaskText(context.Storage.GetProposalDefaults().TaskCustomFieldTextLink, pbsField, pbsTextElement),
                fee: task.Fee,
                customTextFields: taskCustomFields.GetValues(),
                customDateFields: taskCustomFields.GetDates(),
                boeAttachments: ProcessTaskAttachments(taskAttachments),
                sowAttachments: ProcessTaskAttachments(pbsAttachments));
            // Both calls need the stored task id, so they follow AddTask.
            ProcessTaskResources(context, task, taskDTO.Id, pbsId, resourceFieldMaps);
            ProcessTaskTravels(context, task, taskDTO.Id, pbsId, resourceFieldMaps);
        }

        /// <summary>
        /// Turns each attachment into a DTO with its bytes; a null collection yields an empty list
        /// rather than null.
        /// </summary>
        private IEnumerable<TaskAttachmentDTO> ProcessTaskAttachments(AttachmentCollection attachments)
        {
            var dtos = new List<TaskAttachmentDTO>();
            if (attachments != null)
            {
                foreach (var attachment in attachments)
                {
                    dtos.Add(ProcessTaskAttachment(attachment));
                }
            }

            return dtos;
        }

        /// <summary>
        /// Reads the attachment's whole content stream into memory; Size is the byte count read, so
        /// it always matches Content.Length.
        /// </summary>
        private TaskAttachmentDTO ProcessTaskAttachment(
            VALNOTEC.ProPricer.Model.General.Attachment attachment)
        {
            byte[] bytes;
            using (var ms = new MemoryStream())
            {
                attachment.GetContent().CopyTo(ms);
                bytes = ms.ToArray();
            }

            return new TaskAttachmentDTO
            {
                FileName = attachment.FileName,
                Size = bytes.Length,
                Content = bytes
            };
        }

        /// <summary>
        /// Adds the task's PBS value as a PBS entry and returns its DTO, or returns null when the
        /// task has no value for the PBS field.
        /// </summary>
        private PBSDTO ProcessPBS(ImportFullProposalContext context, Task task, SummaryFieldDefinition pbs)
        {
            var summaryFieldValue = GetSummaryFieldValue(task, pbs);
            // GetSummaryFieldValue maps a missing value to Empty, so tasks without a PBS value
            // take this branch.
            if (summaryFieldValue.Type == ProPricer.Data.SummaryFieldValueType.Empty)
            {
                return null;
            }

            // Text and attachments reach the PBS entry only when the text link equals the PBS
            // field name and the text element belongs to the PBS field; otherwise the resolvers
            // give empty text and null attachments.
            var textLink = context.Storage.GetProposalDefaults().TaskCustomFieldTextLink;
            var travelTextElement = task.GetAssociatedTextElement(ProPricer.Data.TaskTextCategory.BOE);
            var pbsTextElement = task.GetAssociatedTextElement(ProPricer.Data.TaskTextCategory.SOW);
            var pbsAttachments = ResolvePBSAttachments(textLink, pbs, travelTextElement);
            var taskAttachments = ResolvePBSAttachments(textLink, pbs, pbsTextElement);
            var pbsText = ResolvePBSText(textLink, pbs, pbsTextElement);
            var taskText = ResolvePBSText(textLink, pbs, travelTextElement);
            var tempTaskAttachmentCollection = ProcessPBSAttachments(taskAttachments);
            var tempPBSAttachmentCollection = ProcessPBSAttachments(pbsAttachments);
            // Converts the model value into the form ImportProposalHelper.AddPBS accepts.
            var ceobj = ImportPBSHelper.CreateCESummaryFieldValueFrom(summaryFieldValue);

            // Same sort rule as the proposal defaults: Number and Date fields sort numerically.
            var sortType = pbs.DataType == SummaryFieldDataType.Number ? SummaryFieldSortType.Numeric :
                pbs.DataType == SummaryFieldDataType.Date ? SummaryFieldSortType.Numeric : pbs.SortType;
            // The third argument is true only for a Text PBS field with a title table, the case
            // where ProcessTitleTableElements already added entries.
            var result = ImportProposalHelper.AddPBS(
                ceobj, 
                context.Storage,
                pbs.DataType == SummaryFieldDataType.Text && pbs.TitleTable != null,
                1,
                sortType == SummaryFieldSortType.Numeric,
                pbsText,
                taskText,
                tempTaskAttachmentCollection,
                tempPBSAttachmentCollection);

            return result;
        }

        /// <summary>
        /// Same conversion as ProcessTaskAttachments, but producing PBS attachment DTOs.
        /// </summary>
        private IEnumerable<PBSAttachmentDTO> ProcessPBSAttachments(AttachmentCollection attachments)
        {
            var dtos = new List<PBSAttachmentDTO>();
            if (attachments != null)
            {
                foreach (var attachment in attachments)
                {
                    dtos.Add(ProcessPBSAttachment(attachment));
                }
            }

            return dtos;
        }

        /// <summary>
        /// Reads the whole content stream into a byte array and records its length as Size.
        /// </summary>
        private PBSAttachmentDTO ProcessPBSAttachment(
            VALNOTEC.ProPricer.Model.General.Attachment attachment)
        {
            byte[] bytes;
            using (var ms = new MemoryStream())
            {
                attachment.GetContent().CopyTo(ms);
                bytes = ms.ToArray();
            }

            return new PBSAttachmentDTO
            {
                FileName = attachment.FileName,
                Size = bytes.Length,
                Content = bytes
            };
        }

        /// <summary>
        /// Looks up the task's value for the definition and turns an entry with no value into
        /// SummaryFieldValue.Empty, so callers test one Type instead of a nullable.
        /// </summary>
        private SummaryFieldValue GetSummaryFieldValue(Task task, SummaryFieldDefinition definition)
        {
            var summaryFieldValue = task.SummaryFields[definition];
            if (!summaryFieldValue.HasValue)
            {
                return SummaryFieldValue.Empty;
            }
            return summaryFieldValue.Value;
        }

        /// <summary>
        /// Collects a task's custom field values as storage ids, creating definitions and values in
        /// storage the first time a source definition or value is met.
        /// </summary>
        private TaskCustomFieldResults ProcessTaskCustomFields(ImportFullProposalContext context, Task task, IList<TaskCustomFieldMap> taskFieldMaps)
        {
            var result = new TaskCustomFieldResults();

            // Each entry pairs a summary field definition with the task's nullable value for it.
            foreach (var item in task.SummaryFields)
            {
                var definition = item.Key;
                if (!CanProcessSummaryFieldDefinition(definition))
                {
                    continue;
                }

                // skip PBS Field
                if (definition.Id.Value == context.ImportInfo.WBSId)
                {
                    continue;
                }

                // Entries with no value, or with an Empty value just below, add nothing for this
                // task.
                if (item.Value == null)
                {
                    continue;
                }

                var value = item.Value.Value;
                if (!CanProcessTaskSummaryFieldValue(value))
                {
                    continue;
                }

                // Maps are matched by the source definition id; at most one map is added per
                // definition, because a map is only created when none is found.
                var map = taskFieldMaps.FirstOrDefault(t => t.GetCEDefinitionId() == definition.Id.Value);
                // A new definition is stored with null data type and sort order and is never
                // required.
                if (map == null)
                {
                    var dto = context.Storage.AddCustomTaskFieldDefinition(
                    name: definition.Name,
                    dataType: null,
                    sortOrder: null,
                    required: false);

                    var tempMap = new TaskCustomFieldMap(definition.Id.Value, dto.Id);
                    // Every non-empty value the definition lists is stored up front and cached by
                    // its string form. A second value with the same string makes Dictionary.Add
                    // throw.
                    if (definition.Values != null)
                    {
                        foreach (var i in definition.Values.Items(false, false))
                        {
                            var currentValue = new SummaryFieldValue(i);
                            if (CanProcessTaskSummaryFieldValue(currentValue))
                            {
                                var dtoValue = context.Storage.AddCustomTaskFieldValue(dto.Id, currentValue.ToString(), currentValue.Description);
                                tempMap.AddValue(currentValue.ToString(), dtoValue.Id);
                            }
                        }
                    }

                    map = tempMap;
                    taskFieldMaps.Add(map);
                }

                // Dates go to a separate list as raw DateTime, while other types are stored as
                // values and referenced by id.
                if (value.Type == SummaryFieldValueType.Date)
                {
                    result.AddDate(map.GetFlexDefinitionId(), value.Date.Value.Value);
                }
                else
                {
                    // Guid.Empty means no value with this string is cached yet. The value is then
                    // stored and cached, so a later task using the same string reuses its id.
                    var tempValueId = map.GetValueId(value.ToString());
                    if (tempValueId == Guid.Empty)
                    {
                        var dtoValue = context.Storage.AddCustomTaskFieldValue(map.GetFlexDefinitionId(), value.ToString(), value.Description);
                        result.AddValue(map.GetFlexDefinitionId(), dtoValue.Id);

                        map.AddValue(value.ToString(), dtoValue.Id);
                    }
                    else
                    {
                        result.AddValue(map.GetFlexDefinitionId(), tempValueId);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Definitions with an Undefined data type are skipped everywhere in this class.
        /// </summary>
        private bool CanProcessSummaryFieldDefinition(SummaryFieldDefinition definition)
        {
            return definition.DataType != SummaryFieldDataType.Undefined;
        }

        /// <summary>
        /// Same filter for resource fields; it works on the interface so both kinds of resource
        /// field definition can use it.
        /// </summary>
        private bool CanProcessResourceFieldDefinition(IResourceFieldDefinition definition)
        {
            return definition.DataType != ResourceFieldDataType.Undefined;
        }

        /// <summary>
        /// Empty values carry nothing to store, so callers skip them.
        /// </summary>
        private bool CanProcessTaskSummaryFieldValue(SummaryFieldValue summaryFieldValue)
        {
            return summaryFieldValue.Type != SummaryFieldValueType.Empty;
        }

        /// <summary>
        /// Imports each resource assignment of the task, linking each one to the stored task and
        /// PBS ids.
        /// </summary>
        private void ProcessTaskResources(ImportFullProposalContext context, Task task, Guid cacheTaskId, Guid cachePBSId, IList<CustomResourceFieldMap> resourceFieldMaps)
        {
            foreach (var resource in task.Resources.Items(false, false))
            {
                ProcessTaskResource(context, task, resource, cacheTaskId, cachePBSId, resourceFieldMaps);
            }
        }

        /// <summary>
        /// Stores the supporting records (calendar, burden pool, rate band, resource, field values)
        /// and then an alias that ties them to the task; estimates follow when requested.
        /// </summary>
        private void ProcessTaskResource(ImportFullProposalContext context, Task task, ResourceAssignment resource, Guid cacheTaskId, Guid cachePBSId, IList<CustomResourceFieldMap> resourceFieldMaps)
        {
            // With the None id type the alias is keyed by the resource's own name; otherwise
            // it uses the assignment name. The id type value is stored as a byte.
            var resourceIdType = task.GetProposal().ResourceIdType;
            var cached = resourceIdType == ProPricer.Data.NameType.None;

            // Calendar hours are passed as a list of key and value tuples; an assignment without a
            // calendar gets a null calendar id on the alias.
            var calendar = resource.Info.Calendar != null ? context.Storage.AddAccountingCalendar(
                                                                name: resource.Info.Calendar.Name,
                                                                description: resource.Info.Calendar.Description,
                                                                hours: resource.Info.Calendar.Hours.Select(x => Tuple.Create(x.Key.Value, x.Value)).ToList()) : null;

            var burdenPool = resource.Info.BurdenPool != null ? 
                context.Storage.AddBurdenPool(resource.Info.BurdenPool.Name, resource.Info.BurdenPool.Description) : null;

            // A rate band is stored only when the proposal's direct rate table has a band rate
            // table and the assignment has a rate band; otherwise the alias gets null.
            var rateBand = task.Parent.DirectRateTable.GetBandRateTable() != null ? resource.Info.RateBand != null ? context.Storage.AddRateBand(
                                                                                                                name: resource.Info.RateBand.Name,
                                                                                                                description: resource.Info.RateBand.Description,
                                                                                                                rateType: resource.Info.RateType.ToString()) : null : null;
            // Type and rate type are stored as enum names, and class as the name from
            // GetNameOrDefault.
            var dto = context.Storage.AddResource(
                name: resource.Info.Resource.Name, 
                description: resource.Info.Resource.Description,
                type: resource.Info.Resource.Type.ToString(),
                @class: resource.Info.ResourceClass.GetNameOrDefault(), 
                rateType: resource.RateType.ToString());
            var resourceFields = ProcessResourceFields(context, resource.Info, resourceFieldMaps);
            // The alias ties the task and PBS ids to the resource, the optional burden pool, rate
            // band and calendar ids, and both kinds of field values.
            var alias = context.Storage.AddAlias(
                cacheTaskId,
                cachePBSId,
                dto.Id,
                cached ? resource.Info.Resource.Name : resource.Name,
                (byte)resourceIdType, 
                burdenPool?.Id,
                rateBand?.Id,
                resource.Info.Fee,
                resourceFields.GetExternalCustomFieldValues(),
                resourceFields.GetCustomFieldValues(),
                calendar?.Id);
            // The estimate's owner is the alias just stored, with the owner type recorded as
            // Alias.
            if (context.ImportInfo.IncludeEstimates)
            {
                ProcessEstimates(context, task, resource.Spread, cachePBSId, cacheTaskId, alias.Id, EstimateType.Alias, resource.AmountType, resource.Info.Fee);
            }
        }

        /// <summary>
        /// Imports the task's travel assignments, skipping any without a destination or without a
        /// resource.
        /// </summary>
        private void ProcessTaskTravels(ImportFullProposalContext context, Task task, Guid cacheTaskId, Guid cachePBSId, IList<CustomResourceFieldMap> resourceFieldMaps)
        {
            foreach (var travel in task.Travels.Items(false, false))
            {
                // skip invalid travels
                if (travel.Destination == null || travel.ResourceAssignmentInfo.Resource == null)
                {
                    continue;
                }

                ProcessTaskTravel(context, task, travel, cacheTaskId, cachePBSId, resourceFieldMaps);
            }
        }

        /// <summary>
        /// Stores the destination, burden pool, rate band, resource, field values and expenses of
        /// one travel, then the travel record and optionally its estimate.
        /// </summary>
        private void ProcessTaskTravel(ImportFullProposalContext context, Task task, TravelAssignment travel, Guid cacheTaskId, Guid cachePBSId, IList<CustomResourceFieldMap> resourceFieldMaps)
        {
            // These three flags decide which rate band and rental-car columns the expenses carry.
            var hasBandRateTable = task.Parent.DirectRateTable.GetBandRateTable() != null;
            // Weekly and monthly rental-car data count as enabled only when both their quantity
            // and rate switches are on.
            var hasWeeklyFlags = task.Parent.TravelRateTable.EnableWeeklyRentalCarQty &&
                                 task.Parent.TravelRateTable.EnableWeeklyRentalCarRate;
            var hasMonthlyFlags = task.Parent.TravelRateTable.EnableMonthlyRentalCarQty &&
                                  task.Parent.TravelRateTable.EnableMonthlyRentalCarRate;
            // A destination row is added for each travel, keyed by name and description.
            var destination = context.Storage.AddDestination(travel.Destination.Name, travel.Destination.Description);
            var burdenPool = travel.ResourceAssignmentInfo.BurdenPool != null ? 
                        context.Storage.AddBurdenPool(travel.ResourceAssignmentInfo.BurdenPool.Name, travel.ResourceAssignmentInfo.BurdenPool.Description) : null;
            var rateBand = hasBandRateTable ? travel.ResourceAssignmentInfo.RateBand != null ? 
                context.Storage.AddRateBand(travel.ResourceAssignmentInfo.RateBand.Name, travel.ResourceAssignmentInfo.RateBand.Description, travel.ResourceAssignmentInfo.RateType.ToString()) : null : null;
            var resource = context.Storage.AddResource(
                travel.ResourceAssignmentInfo.Resource.Name,
                travel.ResourceAssignmentInfo.Resource.Description,
                travel.ResourceAssignmentInfo.Resource.Type.ToString(),
                travel.ResourceAssignmentInfo.ResourceClass.GetNameOrDefault(),
                travel.ResourceAssignmentInfo.RateType.ToString());

            var resourceFields = ProcessResourceFields(context, travel.ResourceAssignmentInfo, resourceFieldMaps);

            // Expenses are built before AddTravel because the travel record takes them as an
            // array.
            var expenses = ProcessTravelExpenses(context, travel.Expenses, hasWeeklyFlags, hasMonthlyFlags, hasBandRateTable, resourceFieldMaps);
            var travelDTO = context.Storage.AddTravel(
            task: cacheTaskId,
            pbs: cachePBSId,
            name: travel.Name,
            destination: destination.Id,
            resource: resource.Id,
            comment: travel.Comments,
            people: travel.People,
            days: travel.Days,
            expenses: expenses,
            fee: travel.ResourceAssignmentInfo.Fee,
            burdenPool: burdenPool?.Id,
            rateBand: rateBand?.Id,
            externalCustomFields: resourceFields.GetExternalCustomFieldValues(),
            customFields: resourceFields.GetCustomFieldValues());
            // The owner is the stored travel, and the amount type is the enum default because
            // travels have no amount type of their own.
            if (context.ImportInfo.IncludeEstimates)
            {
                ProcessEstimates(context, 
                    task,
                    travel.Spread, 
                    cachePBSId, 
                    cacheTaskId,
                    travelDTO.Id, 
                    EstimateType.Travel,
                    default(ResourceAmountType), 
                    travel.ResourceAssignmentInfo.Fee);
            }
        }

        /// <summary>
        /// Converts each expense into a DTO with its own resource, burden pool, rate band and field
        /// values; the flags decide which columns are filled.
        /// </summary>
        private FullProposalTravelExpenseDTO[] ProcessTravelExpenses(
            ImportFullProposalContext context, 
            TravelAssignment.ExpenseCollection expenses, 
            bool weeklyDataEnabled, 
            bool monthlyDataEnabled, 
            bool hasBandRateTable, 
            IList<CustomResourceFieldMap> resourceFieldMaps)
        {
            var result = new List<FullProposalTravelExpenseDTO>();

            foreach (var expense in expenses.Items(false, false))
            {
                var burdenPool = expense.ResourceAssignmentInfo.BurdenPool != null ? 
                                context.Storage.AddBurdenPool(expense.ResourceAssignmentInfo.BurdenPool.Name, expense.ResourceAssignmentInfo.BurdenPool.Description) : null;
                var rateBand = hasBandRateTable ? expense.ResourceAssignmentInfo.RateBand != null ? 
                                        context.Storage.AddRateBand(expense.ResourceAssignmentInfo.RateBand.Name, expense.ResourceAssignmentInfo.RateBand.Description, expense.ResourceAssignmentInfo.RateType.ToString()) : null : null;
                // Enum.GetName returns the member name, or null for a value that matches no member
                // of the enum.
                var resource = context.Storage.AddResource(
                        expense.ResourceAssignmentInfo.Resource.Name,
                        expense.ResourceAssignmentInfo.Description,
                        System.Enum.GetName(typeof(ResourceType), expense.ResourceAssignmentInfo.Resource.Type),
                        expense.ResourceAssignmentInfo.ResourceClass.GetNameOrDefault(),
                        System.Enum.GetName(typeof(RateType), expense.ResourceAssignmentInfo.RateType));

                // Expense field values go through the same shared maps as task resources and
                // travels.
                var resourceFields = ProcessResourceFields(context, expense.ResourceAssignmentInfo, resourceFieldMaps);

                result.Add(ProcessTravelExpense(expense, weeklyDataEnabled, monthlyDataEnabled, resource, burdenPool, rateBand, resourceFields));
            }

            return result.ToArray();
        }

        /// <summary>
        /// Builds one expense DTO; the shape depends on the expense type and on which rental-car
        /// flags are enabled.
        /// </summary>
        private FullProposalTravelExpenseDTO ProcessTravelExpense(
            TravelAssignment.Expense expense, 
            bool weeklyDataEnabled, 
            bool monthlyDataEnabled, 
            ResourceDTO resource,
            BurdenPoolDTO burdenPool,
            RateBandDTO rateBand,
            ResourceCustomFieldResults resourceFields)
        {
            // Under a month, year or quarter travel rate timescale, a rate is kept only if it was
            // overridden; under any other timescale every rate is kept.
            var allowRateOverridesImport =
                expense.Parent.ParentProposal.TravelRateTimescale == TimeUnit.Month
                || expense.Parent.ParentProposal.TravelRateTimescale == TimeUnit.Year
                || expense.Parent.ParentProposal.TravelRateTimescale == TimeUnit.Quarter;
            // Example: a rental car with monthly and weekly flags on and a Month timescale has
            // Quantity, Quantity2 and Quantity3 set, but Rate2 is null unless Rate2 was
            // overridden.
            if (expense.Definition.Type == TravelExpenseType.RentalCar && monthlyDataEnabled)
            {
                // using month values
                return new FullProposalTravelExpenseDTO
                {
                    Name = expense.Definition.Name,
                    Quantity = expense.Quantity,
                    Rate = !allowRateOverridesImport || expense.IsRateOverridden() ? (double?)expense.Rate : null,
                    Quantity2 = weeklyDataEnabled ? (double?)expense.Quantity2 : null,
                    Rate2 = weeklyDataEnabled && (!allowRateOverridesImport || expense.IsRate2Overridden()) ? (double?)expense.Rate2 : null,
                    Quantity3 = expense.Quantity3,
                    Rate3 = !allowRateOverridesImport || expense.IsRate3Overridden() ? (double?)expense.Rate3 : null,
                    Resource = resource.Id,
                    BurdenPool = burdenPool?.Id,
                    RateBand = rateBand?.Id,
                    Fee = expense.ResourceAssignmentInfo.Fee,
                    ExternalCustomFields = resourceFields.GetExternalCustomFieldValues(),
                    CustomFields = resourceFields.GetCustomFieldValues()
                };

            }
            else if (expense.Definition.Type == TravelExpenseType.RentalCar && weeklyDataEnabled)
            {
                // using weekly values
                return new FullProposalTravelExpenseDTO
                {
                    Name = expense.Definition.Name,
                    Quantity = expense.Quantity,
                    Rate = !allowRateOverridesImport || expense.IsRateOverridden() ? (double?)expense.Rate : null,
                    Quantity2 = expense.Quantity2,
                    Rate2 = !allowRateOverridesImport || expense.IsRate2Overridden() ? (double?)expense.Rate2 : null,
                    Resource = resource.Id,
                    BurdenPool = burdenPool?.Id,
                    RateBand = rateBand?.Id,
                    Fee = expense.ResourceAssignmentInfo.Fee,
                    ExternalCustomFields = resourceFields.GetExternalCustomFieldValues(),
                    CustomFields = resourceFields.GetCustomFieldValues()
                };

            }
            else
            {
                // Expenses that are not rental cars, or rental cars with neither flag enabled,
                // carry only the first quantity and rate.
                return new FullProposalTravelExpenseDTO
                {
                    Name = expense.Definition.Name,
                    Quantity = expense.Quantity,
                    Rate = !allowRateOverridesImport || expense.IsRateOverridden() ? (double?)expense.Rate : null,
                    Resource = resource.Id,
                    BurdenPool = burdenPool?.Id,
                    RateBand = rateBand?.Id,
                    Fee = expense.ResourceAssignmentInfo.Fee,
                    ExternalCustomFields = resourceFields.GetExternalCustomFieldValues(),
                    CustomFields = resourceFields.GetCustomFieldValues()
                };

            }
        }

        /// <summary>
        /// Reads the assignment's value for a proposal resource field; a missing value is returned
        /// as null.
        /// </summary>
        private IResourceFieldStandardValue GetResourceFieldValue(ResourceAssignmentInfo resource, PrpResourceFieldDefinition definition)
        {
            var value = resource.PrpResourceFields[definition];
            if (value == null)
            {
                value = null;
            }

            return value;
        }

        /// <summary>
        /// Collects an assignment's resource field values as storage ids, split into external
        /// fields keyed by name and proposal fields keyed by the stored definition id.
        /// </summary>
        private ResourceCustomFieldResults ProcessResourceFields(ImportFullProposalContext context, ResourceAssignmentInfo info, IList<CustomResourceFieldMap> resourceFieldMaps)
        {
            var result = new ResourceCustomFieldResults(context.Storage);

            // External field values are stored each time they appear, as the definition name with
            // the value's component title, and are not cached.
            foreach (var resourceField in info.ResourceFields)
            {
                if (resourceField.Value == null)
                {
                    continue;
                }

                var value = context.Storage.AddResourceFieldValue(resourceField.Key.Name, resourceField.Value.ComponentTitle);
                result.AddExternalFieldValue(resourceField.Key.Name, value.Id);
            }

            // Proposal resource fields go through the shared maps, the same way task custom fields
            // do.
            foreach (var prpResourceField in info.PrpResourceFields)
            {
                if (prpResourceField.Value == null)
                {
                    continue;
                }

                var map = resourceFieldMaps.FirstOrDefault(m => m.CEDefinitionId == prpResourceField.Key.Id.Value);
                // The first time a definition is seen it is stored with a null data type and its
                // value list is cached by string; duplicate strings there make Dictionary.Add
                // throw.
                if (map == null)
                {
                    var definition = prpResourceField.Key;
                    if (!CanProcessResourceFieldDefinition(definition))
                    {
                        continue;
                    }

                    var dto = context.Storage.AddCustomResourceFieldDefinition(definition.Name, null);
                    var tempMap = new CustomResourceFieldMap(definition.Id.Value, dto.Id);

                    if (definition.ValueList != null)
                    {
                        foreach (var value in definition.ValueList.Items(false, false))
                        {
                            var valueDTO = context.Storage.AddCustomResourceFieldValue(dto.Id, value.Value.ToString(), value.Description);
                            tempMap.AddValue(value.Value.ToString(), valueDTO.Id);
                        }
                    }

                    map = tempMap;
                    resourceFieldMaps.Add(map);
                }

                // A value not yet cached is stored and cached, so later assignments with the same
                // string reuse its id.
                var cacheValueId = map.GetValueId(prpResourceField.Value.Value.ToString());
                if (cacheValueId == Guid.Empty)
                {
                    var valueDTO = context.Storage.AddCustomResourceFieldValue(map.FlexDefinitionId, prpResourceField.Value.Value.ToString(), prpResourceField.Value.Description);
                    map.AddValue(prpResourceField.Value.Value.ToString(), valueDTO.Id);
                    cacheValueId = valueDTO.Id;
                }

                result.AddLocalFieldValue(map.FlexDefinitionId, cacheValueId);
            }

            return result;
        }

        /// <summary>
        /// Stores the spread of an alias or travel. Discrete spreads with data become per-period
        /// values, other spreads a single curve-based estimate. Discrete spreads without data store
        /// nothing.
        /// </summary>
        private void ProcessEstimates(ImportFullProposalContext context, Task task, ProPricer.Model.General.SpreadInfo spreadInfo, 
            Guid pbsId, Guid taskId, Guid ownerId, EstimateType estimateType, ResourceAmountType amountType, double? fee)
        {
            if (spreadInfo.Method.IsDiscrete())
            {
                var distribution = spreadInfo?.Distribution;
                // A null or empty distribution adds no estimate.
                if (distribution != null && distribution.Count() > 0)
                {
                    // The offset is nonzero only under the LastMonth fiscal-year definition.
                    // Example: a task starting two years after the fiscal period's start year, in
                    // month 8, with FiscalStartMonth 6, gives 2 + 1 = 3.
                    var fiscalYearOffset = task.Parent.FiscalYearDefinition != FiscalYearDefinition.LastMonth ? 
                        0 : (task.Period.Start.Value.Year - task.Parent.FiscalYearPeriod.Start.Value.Year) + (task.Parent.FiscalStartMonth < task.Period.Start.Value.Month ? 1 : 0);

                    // Distribution keys are measured from this origin. Non-yearly timescales use
                    // the task start, with day periods first converted to months so keys and
                    // origin share a unit. Yearly timescales use the fiscal-year start moved by
                    // the offset above.
                    var containerTimeFrame = task.Parent.Timescale != TimeUnit.Year ? 
                        task.Period.Unit != TimeUnit.Day ? task.Period.Start.Value : task.Period.ConvertTo(TimeUnit.Month).Start.Value : 
                            task.Parent.FiscalYearPeriod.Start.Value + fiscalYearOffset;

                    // Each distribution key is replaced by its offset from the origin; the values
                    // are kept unchanged.
                    var mappedDistribution =
                        distribution.Select(e => 
                            new KeyValuePair<int, double>(
                                CalculateOffset(period: e.Key, container: containerTimeFrame),
                                value: e.Value)).ToArray();
                    // isEquivalentHeads is true only for the EquivalentHeads amount type, so
                    // travels, which pass the enum default, get it only if that default is
                    // EquivalentHeads.
                    context.Storage.AddDiscreteEstimate(
                        pbs: pbsId,
                        task: taskId,
                        owner: ownerId,
                        ownerType: estimateType.ToString(),
                        values: mappedDistribution,
                        isEquivalentHeads: amountType == ResourceAmountType.EquivalentHeads,
                        fee: fee);

                    return;
                }
            }
            else
            {
                // A curve row is stored only when the spread's curve is a Curve; otherwise the
                // estimate's curve id is null.
                CurveDTO curveId = null;
                if (spreadInfo?.Curve is ProPricer.Model.Curve curve)
                {
                    curveId = context.Storage.AddCurve(curve.Name, curve.Description, curve.Type.ToString(), curve.Weights.ToArray());
                }

                // A missing amount is stored as 0.0, and the estimate's offset is measured from
                // the task's start, not the proposal's.
                context.Storage.AddEstimate(
                   pbs: pbsId,
                   task: taskId,
                   owner: ownerId,
                   estimateType: estimateType.ToString(),
                   curve: curveId?.Id,
                   method: spreadInfo.Method.ToString(),
                   amount: spreadInfo.Amount ?? 0.0,
                   offset: CalculateOffset(spreadInfo.Period, task.Period),
                   duration: spreadInfo.Period.Duration,
                   isEquivalentHeads: amountType == ResourceAmountType.EquivalentHeads,
                   fee: fee);
            }
        }

        /// <summary>
        /// Compares only the start frames of the two periods, so their lengths do not affect the
        /// result.
        /// </summary>
        private int CalculateOffset(ProPricer.Data.TimePeriod period, ProPricer.Data.TimePeriod container)
        {
            return CalculateOffset(period.Start.Value, container.Start.Value);
        }

        /// <summary>
        /// The offset is whatever the TimeFrame subtraction operator returns for the period minus
        /// the container.
        /// </summary>
        private int CalculateOffset(ProPricer.Data.TimeFrame period, ProPricer.Data.TimeFrame container)
        {
            return period - container;
        }

        /// <summary>
        /// Returns the element's text converted from RTF to HTML only when the text link names the
        /// PBS field and the element belongs to that field; otherwise returns an empty string.
        /// </summary>
        private string ResolvePBSText(string textLink, SummaryFieldDefinition FLEXPBSField, SummaryFieldTextElement textElement)
        {
            // A null element fails the field comparison through ?., so no dereference of
            // textElement happens on that path.
            if (textLink != FLEXPBSField.Name || FLEXPBSField != textElement?.Field)
            {
                return string.Empty;
            }
            return RtfHelper.RtfToHtml(textElement.Text);
        }

        /// <summary>
        /// Same condition as ResolvePBSText; attachments go to the PBS entry only when its text is
        /// linked to it.
        /// </summary>
        private AttachmentCollection ResolvePBSAttachments(string textLink, SummaryFieldDefinition FLEXPBSField, SummaryFieldTextElement textElement)
        {
            return textLink == FLEXPBSField.Name && FLEXPBSField == textElement?.Field ?
                 textElement.Attachments : null;
        }

        /// <summary>
        /// This mirrors the PBS rule: when the text link names the PBS field the task gets an empty
        /// string, and a missing element gives null.
        /// </summary>
        private string ResolveTaskText(string textLink, SummaryFieldDefinition FLEXPBSField, SummaryFieldTextElement textElement)
        {
            if (textLink == FLEXPBSField.Name)
            {
                return string.Empty;
            }
            if (textElement == null)
            {
                return null;
            }
            return RtfHelper.RtfToHtml(textElement.Text);
        }

        /// <summary>
        /// Returns null when the text goes to the PBS entry, and otherwise the element's
        /// attachments, or null when there is no element.
        /// </summary>
        private AttachmentCollection ResolveTaskAttachments(string textLink, SummaryFieldDefinition FLEXPBSField, SummaryFieldTextElement textElement)
        {
            if (textLink == FLEXPBSField.Name)
            {
                return null;
            }
            return textElement?.Attachments;
        }

        /// <summary>
        /// Member names are stored as owner type strings through ToString, so renaming a member
        /// changes the stored data.
        /// </summary>
        public enum EstimateType
        {
            Alias,
            Travel,
        }

        /// <summary>
        /// Links a source summary field definition to the definition stored for it, and caches the
        /// stored value ids by the value's string form.
        /// </summary>
        private class TaskCustomFieldMap
        {
            /// <summary>
            /// Id of the definition in storage, used as the key of collected task values.
            /// </summary>
            private Guid flexDefinitionId;
            private Guid ceDefinitionId;

            /// <summary>
            /// Keys are value strings as produced by SummaryFieldValue.ToString; keys are
            /// case-sensitive, since the dictionary uses the default comparer.
            /// </summary>
            private Dictionary<string, Guid> values;

            internal TaskCustomFieldMap(Guid ceId, Guid flexId)
            {
                ceDefinitionId = ceId;
                flexDefinitionId = flexId;
                values = new Dictionary<string, Guid>();
            }

            /// <summary>
            /// Throws when the string is already present, so callers add only after GetValueId
            /// returned Guid.Empty.
            /// </summary>
            internal void AddValue(string value, Guid flexId)
            {
                values.Add(value, flexId);
            }

            internal Guid GetFlexDefinitionId()
            {
                return flexDefinitionId;
            }

            internal Guid GetCEDefinitionId()
            {
                return ceDefinitionId;
            }

            /// <summary>
            /// Returns Guid.Empty for an unknown string, which callers treat as not yet stored.
            /// </summary>
            internal Guid GetValueId(string value)
            {
                if (!values.ContainsKey(value))
                {
                    return Guid.Empty;
                }

                return values[value];
            }
        }

        /// <summary>
        /// Holds one task's field results: value ids and dates, each paired with the stored
        /// definition id, in the order added.
        /// </summary>
        private class TaskCustomFieldResults
        {
            private List<KeyValuePair<Guid, Guid>> values;
            private List<KeyValuePair<Guid, DateTime>> dates;

            internal TaskCustomFieldResults()
            {
                values = new List<KeyValuePair<Guid, Guid>>();
                dates = new List<KeyValuePair<Guid, DateTime>>();
            }

            internal void AddValue(Guid definitionId, Guid valueId)
            {
                values.Add(new KeyValuePair<Guid, Guid>(definitionId, valueId));
            }

            internal void AddDate(Guid definitionId, DateTime date)
            {
                dates.Add(new KeyValuePair<Guid, DateTime>(definitionId, date));
            }

            internal KeyValuePair<Guid, Guid>[] GetValues()
            {
                return values.ToArray();
            }

            internal KeyValuePair<Guid, DateTime>[] GetDates()
            {
                return dates.ToArray();
            }
        }

        /// <summary>
        /// Same role as TaskCustomFieldMap for proposal resource fields, with the ids exposed as
        /// readonly fields.
        /// </summary>
        private class CustomResourceFieldMap
        {
            internal readonly Guid FlexDefinitionId;
            internal readonly Guid CEDefinitionId;

            /// <summary>
            /// Caches stored value ids keyed by the source value's ToString result.
            /// </summary>
            private Dictionary<string, Guid> values;

            internal CustomResourceFieldMap(Guid ceId, Guid flexId)
            {
                CEDefinitionId = ceId;
                FlexDefinitionId = flexId;
                values = new Dictionary<string, Guid>();
            }

            internal void AddValue(string value, Guid flexId)
            {
                values.Add(value, flexId);
            }

            /// <summary>
            /// Guid.Empty signals a value not stored yet; callers then store it and call AddValue.
            /// </summary>
            internal Guid GetValueId(string value)
            {
                if (!values.ContainsKey(value))
                {
                    return Guid.Empty;
                }

                return values[value];
            }
        }

        /// <summary>
        /// Collects one assignment's resource field results: external fields as name and value id,
        /// proposal fields as stored definition id and value id.
        /// </summary>
        private class ResourceCustomFieldResults
        {
            private List<KeyValuePair<string, Guid>> externalCustomFields;
            private List<KeyValuePair<Guid, Guid>> customFields;

            internal ResourceCustomFieldResults(ImportFullDataStorage storage)
            {
                externalCustomFields = new List<KeyValuePair<string, Guid>>();
                customFields = new List<KeyValuePair<Guid, Guid>>();
            }

            internal void AddLocalFieldValue(Guid definitionId, Guid valueId)
            {
                customFields.Add(new KeyValuePair<Guid, Guid>(definitionId, valueId));
            }

            internal void AddExternalFieldValue(string definitionName, Guid value)
            {
                externalCustomFields.Add(new KeyValuePair<string, Guid>(definitionName, value));
            }

            /// <summary>
            /// Each call returns a new array, so later additions do not show up in arrays already
            /// handed out.
            /// </summary>
            internal KeyValuePair<Guid, Guid>[] GetCustomFieldValues()
            {
                return customFields.ToArray();
            }

            internal KeyValuePair<string, Guid>[] GetExternalCustomFieldValues()
            {
                return externalCustomFields.ToArray();
            }
        }
    }
}
