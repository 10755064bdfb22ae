/*
 * Maps ProPricer workspace proposals to and from the web API's DTOs. The read side (GetProposals,
 * GetSummaryFieldDefinitions, GetRegularTasks) lazily yields DTOs, opening a proposal only while
 * it is being enumerated and converting stored RTF texts to HTML. The write side, entered through
 * Create, builds a new proposal from a ProposalDTO in a fixed order: properties, rate-table
 * overrides, notes, summary and resource field definitions, summary field texts, and then tasks,
 * resources and travel. Write steps are wrapped in SafeAction calls on the ErrorsManager field,
 * which Create replaces on each call, with EnsureNoErrors checkpoints between stages. Model
 * objects are created with AddNew and finished with EndEdit, or with CancelEdit when an exception
 * escapes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNOTEC.BELROTIX.PP9WebAPI.DTOs;
using DTOResourceAssignment = VALNOTEC.BELROTIX.PP9WebAPI.DTOs.ResourceAssignmentDTO;
using VALNOTEC.ProPricer.General;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.BELROTIX.PP9WebAPI.Services
{
    /// <summary>
    /// Works against the Workspace supplied by WorkspaceBaseService. The read methods need only the
    /// constructor, but writing must start at Create, because Create prepares the shared
    /// ErrorsManager.
    /// </summary>
    public class ProposalService : WorkspaceBaseService
    {
        /// <summary>
        /// Error collector for the current Create call. Create assigns a new instance before
        /// anything else, and every private write method dereferences it, so these methods depend
        /// on Create having set it first.
        /// </summary>
        private PP9WebApiErrorCollectionManager ErrorsManager;
        
        public ProposalService(ProPricer.Model.Workspace workspace) : base(workspace)
        {
        }

        /// <summary>
        /// This is an iterator, so the workspace's proposals are walked only when the caller
        /// enumerates the result. It yields one DTO per proposal and never opens the proposal
        /// itself.
        /// </summary>
        public IEnumerable<ProposalListDTO> GetProposals()
        {
            foreach (ProPricer.Model.Proposal proposal in this.Workspace.Proposals.Items())
            {
                yield return CreateProposalListDTO(proposal);
            }
        }

        /// <summary>
        /// Flattens list-level facts: Creator becomes the creator's name, Location becomes the
        /// parent folder's full path, and the tracking status enum is sent as its text.
        /// </summary>
        private static ProposalListDTO CreateProposalListDTO(ProPricer.Model.Proposal proposal)
        {
            return new ProposalListDTO
            {
                Id = proposal.Id,
                Name = proposal.Name,
                Version = proposal.Version,
                Description = proposal.Description,
                Creator = proposal.Creator.Name,
                Creation = proposal.CreationDate,
                Modification = proposal.ModificationDate,
                Locked = proposal.Locked,
                LockedDate = proposal.LockDate,
                Location = proposal.ParentFolder.GetFullPath(),
                Status = proposal.TrackingStatus.ToString()
            };
        }

        /// <summary>
        /// Because this is an iterator, proposal.Open runs on the first MoveNext rather than at the
        /// call. The finally block that calls Close runs when enumeration finishes or when the
        /// enumerator is disposed. A caller that never enumerates never opens the proposal, and a
        /// caller that stops early closes it only by disposing the enumerator, which foreach and
        /// LINQ do.
        /// </summary>
        public IEnumerable<SummaryFieldDefinitionListDTO> GetSummaryFieldDefinitions(ProPricer.Model.Proposal proposal)
        {
            proposal.Open();
            try
            {
                foreach (ProPricer.Model.SummaryFieldDefinition summaryField in proposal.SummaryFieldDefinitions.Items())
                {
                    yield return CreateSummaryFieldDefinition(summaryField);
                }
            }
            finally
            {
                proposal.Close();
            }
        }

        /// <summary>
        /// Fills only the facets that apply to the data type. SortType is sent for every type
        /// except Date and Number. TitleTable and Validate are sent only for Text fields that have
        /// a title table. Other facets keep their DTO defaults. Example: a List field yields Name,
        /// DataType "List", Required and SortType.
        /// </summary>
        private static SummaryFieldDefinitionListDTO CreateSummaryFieldDefinition(ProPricer.Model.SummaryFieldDefinition field)
        {
            var dto = new SummaryFieldDefinitionListDTO();
            dto.Name = field.Name;
            dto.DataType = field.DataType.ToString();
            dto.Required = field.Required;
            if (field.DataType != ProPricer.Data.SummaryFieldDataType.Date && field.DataType != ProPricer.Data.SummaryFieldDataType.Number)
            {
                dto.SortType = field.SortType.ToString();
            }
            if (field.DataType == ProPricer.Data.SummaryFieldDataType.Text && field.TitleTable != null)
            {
                dto.TitleTable = field.TitleTable.Name;
                dto.Validate = field.Validate;
            }

            return dto;
        }

        /// <summary>
        /// Uses the same lazy Open/Close pattern as GetSummaryFieldDefinitions. Only tasks of
        /// TaskType.Regular are yielded; tasks of any other type are skipped.
        /// </summary>
        public IEnumerable<TaskDTO> GetRegularTasks(ProPricer.Model.Proposal proposal)
        {
            proposal.Open();
            try
            {
                foreach (ProPricer.Model.Task task in proposal.Tasks.Items())
                {
                    if (task.Type == ProPricer.Data.TaskType.Regular)
                    {
                        yield return CreateTaskDTO(task);
                    }
                }
            }
            finally
            {
                proposal.Close();
            }
        }

        /// <summary>
        /// Builds the full task DTO: scalar fields, summary field values keyed by definition name,
        /// resource assignments, and HTML versions of the SOW and BOE texts.
        /// </summary>
        private static TaskDTO CreateTaskDTO(ProPricer.Model.Task task)
        {
            TaskDTO dto = new TaskDTO();
            dto.Name = task.Name;
            dto.Description = task.Description;
            dto.StartDate = task.StartDate.Value;
            dto.EndDate = task.EndDate.Value;
            dto.Quantity = task.Quantity;
            dto.Fee = task.Fee;
            dto.SummaryFields = CreateSummaryFieldValuesDTO(task.SummaryFields);
            // ToArray forces the lazy CreateResourcesDTO sequence now, while GetRegularTasks still
            // holds the proposal open, instead of leaving the enumeration to whoever reads the DTO
            // later.
            dto.Resources = CreateResourcesDTO(task.Resources).ToArray();

            // SOW and BOE are stored as RTF. They are converted to HTML only when the text object
            // exists and its text is non-empty; otherwise the DTO property keeps its default. On
            // the write side, AddSOW and AddBOE convert back with HtmlToRtf.
            if (task.SOW != null && !string.IsNullOrEmpty(task.SOW.Text))
            {
                dto.SOW = RtfHelper.RtfToHtml(task.SOW.Text);
            }
            if (task.BOE != null && !string.IsNullOrEmpty(task.BOE.Text))
            {
                dto.BOE = RtfHelper.RtfToHtml(task.BOE.Text);
            }

            return dto;
        }

        /// <summary>
        /// Lazy projection of a task's assignments, one DTO per assignment; CreateTaskDTO
        /// materializes it immediately.
        /// </summary>
        private static IEnumerable<DTOResourceAssignment> CreateResourcesDTO(ProPricer.Model.ResourceAssignmentCollection resources)
        {
            foreach (ProPricer.Model.ResourceAssignment resource in resources.Items())
            {
                yield return CreateResourceDTO(resource);
            }
        }

        /// <summary>
        /// The resource is identified by name only. UseEquivalentHeads is always false here, so the
        /// exported spread is the plain units spread; on import, AddResource writes into Spread
        /// when the flag is false.
        /// </summary>
        private static DTOResourceAssignment CreateResourceDTO(ProPricer.Model.ResourceAssignment resource)
        {
            return new DTOResourceAssignment()
            {
                ResourceName = resource.Info.Resource.Name,
                Spread = CreateSpreadDTO(resource.UnitsSpread),
                UseEquivalentHeads = false,
                Fee = resource.Info.Fee,
                ResourceFields = CreateResourceFieldsDTO(resource.Info.ResourceFields),
                PrpResourceFields = CreatePrpResourceFieldsDTO(resource.Info.PrpResourceFields)
            };
        }

        /// <summary>
        /// Returns null, not an empty dictionary, when the collection is null. Keys are the field
        /// definition names and values are the standard value texts. Dictionary.Add throws if two
        /// definitions share a name.
        /// </summary>
        private static Dictionary<string, string> CreatePrpResourceFieldsDTO(ProPricer.Model.General.ResourceAssignmentInfo.PrpResourceFieldCollection prpResourceFields)
        {
            if (prpResourceFields == null)
            {
                return null;
            }
            Dictionary<string, string> resourceFields = new Dictionary<string, string>(prpResourceFields.Count);
            foreach (KeyValuePair<ProPricer.Model.General.IResourceFieldDefinition, ProPricer.Model.General.IResourceFieldStandardValue> pair in prpResourceFields)
            {
                resourceFields.Add(pair.Key.Name, pair.Value.GetText());
            }

            return resourceFields;
        }

        /// <summary>
        /// Same mapping as CreatePrpResourceFieldsDTO, applied to the regular resource fields
        /// collection: null stays null, and names map to value text.
        /// </summary>
        private static Dictionary<string, string> CreateResourceFieldsDTO(ProPricer.Model.General.ResourceAssignmentInfo.ResourceFieldCollection resourceFields)
        {
            if (resourceFields == null)
            {
                return null;
            }
            Dictionary<string, string> dtoResourceFields = new Dictionary<string, string>(resourceFields.Count);
            foreach (KeyValuePair<ProPricer.Model.General.IResourceFieldDefinition, ProPricer.Model.General.IResourceFieldStandardValue> pair in resourceFields)
            {
                dtoResourceFields.Add(pair.Key.Name, pair.Value.GetText());
            }

            return dtoResourceFields;
        }

        /// <summary>
        /// Copies the spread. A missing start or end date becomes null through the
        /// null-conditional, and Distribution is filled only for discrete methods.
        /// </summary>
        private static SpreadDTO CreateSpreadDTO(ProPricer.Model.ResourceAssignment.SpreadInfo spread)
        {
            SpreadDTO dto = new SpreadDTO();
            dto.Amount = spread.Amount;
            dto.Curve = CreateCurveNameDTO(spread.Curve);
            dto.StartDate = spread.StartDate?.Value;
            dto.EndDate = spread.EndDate?.Value;
            dto.Method = spread.Method.ToString();
            dto.Distribution = CreateDistributionDTO(spread);

            return dto;
        }

        /// <summary>
        /// Continuous methods return null, so the DTO carries Amount, Curve, Method and dates
        /// instead. For discrete methods each period key is cast to DateTime. On import, AddSpread
        /// picks its branch with HasDiscreteDistribution.
        /// </summary>
        private static Dictionary<DateTime, double> CreateDistributionDTO(ProPricer.Model.ResourceAssignment.SpreadInfo spread)
        {
            if (!spread.Method.IsDiscrete())
            {
                return null;
            }
            var distribution = new Dictionary<DateTime, double>();
            foreach (var pair in spread.Distribution)
            {
                distribution.Add((DateTime)pair.Key, pair.Value);
            }

            return distribution;
        }

        /// <summary>
        /// A null curve maps to null. Otherwise the DTO carries the name and the curve type text,
        /// which is the pair FindCurve needs on import.
        /// </summary>
        private static DTOs.CurveNameDTO CreateCurveNameDTO(ProPricer.Model.Curve curve)
        {
            return curve != null ? new CurveNameDTO(curve.Name, curve.Type.ToString()) : null;
        }

        /// <summary>
        /// Keyed by definition name, and Add throws on duplicate names. Each nullable value goes
        /// through the overload pair below.
        /// </summary>
        private static Dictionary<string, SummaryFieldValueDTO> CreateSummaryFieldValuesDTO(ProPricer.Model.Task.SummaryFieldCollection summaryFields)
        {
            Dictionary<string, SummaryFieldValueDTO> summaryFieldValues = new Dictionary<string, SummaryFieldValueDTO>(summaryFields.Count);
            foreach (KeyValuePair<ProPricer.Model.SummaryFieldDefinition, ProPricer.Model.General.SummaryFieldValue?> pair in summaryFields)
            {
                summaryFieldValues.Add(pair.Key.Name, CreateSummaryFieldValueDTO(pair.Value));
            }

            return summaryFieldValues;
        }

        /// <summary>
        /// A missing value becomes an empty DTO rather than a null entry, so every definition
        /// appears in the output dictionary.
        /// </summary>
        private static SummaryFieldValueDTO CreateSummaryFieldValueDTO(ProPricer.Model.General.SummaryFieldValue? value)
        {
            if (value == null)
            {
                return new SummaryFieldValueDTO();
            }

            return CreateSummaryFieldValueDTO(value.Value);
        }

        /// <summary>
        /// At most one DTO property is set, chosen by value.Type. Date, Number and Title also need
        /// a non-null payload; when the payload is null, or when the type matches no branch, the
        /// DTO is returned empty. Example: Type Number with Number 3.5 gives NumberValue 3.5 and
        /// leaves the other properties unset.
        /// </summary>
        private static SummaryFieldValueDTO CreateSummaryFieldValueDTO(ProPricer.Model.General.SummaryFieldValue value)
        {
            SummaryFieldValueDTO dto = new SummaryFieldValueDTO();
            if (value.Type == ProPricer.Data.SummaryFieldValueType.Date && value.Date != null)
            { dto.DateValue = value.Date.Value; }
            else if (value.Type == ProPricer.Data.SummaryFieldValueType.StandardValue)
            { dto.ListValue = value.StandardValue.Value; }
            else if (value.Type == ProPricer.Data.SummaryFieldValueType.Number && value.Number != null)
            { dto.NumberValue = value.Number.Value; }
            else if (value.Type == ProPricer.Data.SummaryFieldValueType.Text)
            { dto.TextValue = value.Text; }
            else if (value.Type == ProPricer.Data.SummaryFieldValueType.Title && value.Title != null)
            { dto.TitleName = value.Title.Name; }

            return dto;
        }

        /// <summary>
        /// Public write entry point. A fresh ErrorsManager on each call keeps errors from earlier
        /// calls out of this one, and EnsureNoErrors is the final checkpoint after the whole
        /// proposal build.
        /// </summary>
        public void Create(ProposalDTO source)
        {
            this.ErrorsManager = new PP9WebApiErrorCollectionManager();
            this.CreateProposal(source);
            ErrorsManager.EnsureNoErrors();
        }

        /// <summary>
        /// Wraps the whole build in one described SafeAction, which is the outermost layer of the
        /// nested SafeAction calls below.
        /// </summary>
        private void CreateProposal(ProposalDTO source)
        {
            ErrorsManager.SafeAction("Creating Proposal", () => this.CreateProposalCore(source));
        }

        /// <summary>
        /// The build order matters. Properties come first because the overrides read
        /// DirectRateTable and TravelRateTable. Summary and resource field definitions come before
        /// the text settings and the tasks, which look those definitions up by name. Tasks are
        /// added only after the EnsureNoErrors checkpoint returns. Any exception escaping the try
        /// cancels the new proposal's edit and is rethrown; only a run that gets through everything
        /// reaches EndEdit.
        /// </summary>
        private void CreateProposalCore(ProposalDTO source)
        {
            // AddNew returns the new proposal in an edit state that only EndEdit below commits.
            var target = this.Workspace.Proposals.AddNew();
            try
            {
                // Not wrapped as a whole, because SetProposalProperties wraps each assignment
                // separately.
                SetProposalProperties(target, source);
                // Each override array is handled inside one SafeAction, so an exception from one
                // entry ends that loop and later entries of the same array are not added.
                this.ErrorsManager.SafeAction("Creating Direct Rate Table Overrides", () => AddDirectRateTableOverrides(target, source.DirectRateTableOverrides));
                this.ErrorsManager.SafeAction("Creating Rate Band Table Overrides", () => AddRateBandTableOverrides(target, source.RateBandTableOverrides));
                this.ErrorsManager.SafeAction("Creating Indirect Rate Table Overrides", () => AddIndirectRateTableOverrides(target, source.IndirectRateTableOverrides));
                this.ErrorsManager.SafeAction("Creating Travel Rate Table Overrides", () => AddTravelRateTableOverrides(target, source.TravelRateTableOverrides));
                // Notes are skipped when they are null or empty.
                this.ErrorsManager.SafeAction("Creating Proposal Notes", () => AddNotes(target, source.Notes));
                // A null SummaryFieldDefinitions array keeps the proposal's default fields. A
                // non-null array, even an empty one, replaces them (see CreateSummaryFields).
                this.ErrorsManager.SafeAction("Creating Summary Fields", () => CreateSummaryFields(target, source.SummaryFieldDefinitions));
                this.ErrorsManager.SafeAction("Creating Proposal Resource Fields", () => CreateResourceFields(target, source.ResourceFieldDefinitions));
                // The value list for the SOW and BOE text elements is read from the summary field
                // definition in the request that TextLinkField names.
                this.ErrorsManager.SafeAction("Setting Summary Field Text", () => SetSummaryFieldText(target, source.TextLinkField, source.SummaryFieldDefinitions?.FirstOrDefault(d => d != null && d.Name == source.TextLinkField)?.ValueList ?? new Dictionary<string, SummaryFieldInfoDTO>()));
                // Checkpoint before any task is added. It also follows the summary field text step
                // just above.
                this.ErrorsManager.EnsureNoErrors();

                // Not wrapped here, because AddTasks returns early for a null array and otherwise
                // wraps itself in a SafeAction.
                this.AddTasks(target, source.Tasks);
                
                target.EndEdit();
            }
            catch
            {
                // Rolls back the uncommitted proposal before rethrowing, so the exception still
                // reaches the SafeAction in CreateProposal.
                target.CancelEdit();
                throw;
            }
        }

        /// <summary>
        /// Each property is set in its own SafeAction call without a description, so each
        /// assignment reaches the error manager separately. Order matters only for
        /// FiscalYearDefinition, which reads back the FiscalStartMonth set just before it.
        /// </summary>
        private void SetProposalProperties(ProPricer.Model.Proposal target, ProposalDTO source)
        {
            this.ErrorsManager.SafeAction(() => target.Name = source.Name);
            this.ErrorsManager.SafeAction(() => target.Description = source.Description);
            this.ErrorsManager.SafeAction(() => target.Version = source.Version);
            this.ErrorsManager.SafeAction(() => target.Manager = source.Manager);
            this.ErrorsManager.SafeAction(() => target.Number = source.Number);
            this.ErrorsManager.SafeAction(() => target.BusinessUnit = source.BusinessUnit);

            this.ErrorsManager.SafeAction(() => target.RFQ = source.RFQ);
            this.ErrorsManager.SafeAction(() => target.TargetPrice = source.TargetPrice);
            this.ErrorsManager.SafeAction(() => target.GlobalProfitFactor = source.Fee);
            // Enum-valued properties arrive as text and are parsed with ToEnumValue into the model
            // enum types.
            this.ErrorsManager.SafeAction(() => target.ContractType = source.ContractType.ToEnumValue<ProPricer.Data.ContractType>());
            this.ErrorsManager.SafeAction(() => target.ProfitType = source.FeeBaseType.ToEnumValue<ProPricer.Data.ProfitType>());
            this.ErrorsManager.SafeAction(() => target.AccountingHoursPerMonth = source.DefaultAccountingHours);
            // An empty calendar name makes FindAccountingCalendar return null, which clears the
            // calendar; an unknown name throws.
            this.ErrorsManager.SafeAction(() => target.Calendar = this.FindAccountingCalendar(source.Calendar));
            this.ErrorsManager.SafeAction(() => target.StartDate = source.StartDate);
            this.ErrorsManager.SafeAction(() => target.EndDate = source.EndDate);
            this.ErrorsManager.SafeAction(() => target.DueDate = source.DueDate);
            this.ErrorsManager.SafeAction(() => target.ResourceDecimals = source.ResourceDecimals);
            // For an empty name, the direct and travel rate tables are set to null, while the
            // burden and band tables below are left unchanged. A non-empty name that is not found
            // throws from the matching Find helper.
            this.ErrorsManager.SafeAction(() => target.DirectRateTable = string.IsNullOrEmpty(source.DirectRateTableName) ? null : this.FindDirectRateTable(source.DirectRateTableName));
            this.ErrorsManager.SafeAction(() => { if (!string.IsNullOrEmpty(source.IndirectRateTableName)) { target.BurdenRateTable = this.FindBurdenRateTable(source.IndirectRateTableName); } });
            this.ErrorsManager.SafeAction(() => { if (!string.IsNullOrEmpty(source.RateBandTableName)) { target.BandRateTable = this.FindBandRateTable(source.RateBandTableName); } });
            this.ErrorsManager.SafeAction(() => target.TaskIdLabel = source.TaskIdLabel);
            this.ErrorsManager.SafeAction(() => target.TaskIdSortType = source.TaskIdSortType.ToEnumValue<ProPricer.Data.SummaryFieldSortType>());
            this.ErrorsManager.SafeAction(() => target.TravelRateTable = string.IsNullOrEmpty(source.TravelRateTableName) ? null : this.FindTravelRateTable(source.TravelRateTableName));
            // Zero means the value was not given, so the current PeoplePerCar is kept. Example: 0
            // leaves the existing value, and 3 sets 3. The next line treats a null or empty
            // MiscQtyFormula the same way.
            this.ErrorsManager.SafeAction(() => target.PeoplePerCar = source.PeoplePerCar == 0 ? target.PeoplePerCar : source.PeoplePerCar);
            this.ErrorsManager.SafeAction(() => target.MiscQtyFormula = string.IsNullOrEmpty(source.MiscQtyFormula) ? target.MiscQtyFormula : source.MiscQtyFormula.ToEnumValue<ProPricer.Data.TravelMiscQtyFormula>());
            this.ErrorsManager.SafeAction(() => target.PerDiemSingleDay = source.PerDiemSingleDay);
            this.ErrorsManager.SafeAction(() => target.PerDiemFirstDay = source.PerDiemFirstDay);
            this.ErrorsManager.SafeAction(() => target.PerDiemLastDay = source.PerDiemLastDay);
            this.ErrorsManager.SafeAction(() => target.RptFooter = source.ReportSettings.ReportFooter);
            this.ErrorsManager.SafeAction(() => target.RptHeadLines = source.ReportSettings.HeadLines);
            // Timescale and DateType are cast numerically to the model enums, so the DTO numbers
            // must match those enums' underlying values. No parsing by name is done here.
            this.ErrorsManager.SafeAction(() => target.TimescaledPeriodUnit = (ProPricer.Data.PeriodUnit)source.Timescale);
            this.ErrorsManager.SafeAction(() => target.FiscalStartMonth = source.FiscalStartMonth);
            this.ErrorsManager.SafeAction(() => target.PeriodUnit = (ProPricer.Data.TimeUnit)source.DateType);
            // Sets FiscalYearDefinition only when the fiscal year does not start in month 1.
            // Example: FiscalStartMonth 10 applies the requested definition, while 1 leaves the
            // definition unchanged.
            this.ErrorsManager.SafeAction(() =>
            {
                byte monthToStart = 1;

                if (target.FiscalStartMonth != monthToStart)
                {
                    target.FiscalYearDefinition = source.FiscalYearDefinition.ToEnumValue<ProPricer.Data.FiscalYearDefinition>();
                }
            });
            // ResourceIdType is always AutoNumber, whatever the request contains.
            this.ErrorsManager.SafeAction(() => target.ResourceIdType = ProPricer.Data.NameType.AutoNumber);
        }

        /// <summary>
        /// A null fieldName skips both texts. Otherwise the definition is looked up by name among
        /// the proposal's summary fields, which at this point hold whatever CreateSummaryFields
        /// created. It is then bound to the proposal SOW and afterwards to the BOE. An exception
        /// from the SOW step propagates before the BOE step runs.
        /// </summary>
        private void SetSummaryFieldText(ProPricer.Model.Proposal target, string fieldName, Dictionary<string, SummaryFieldInfoDTO> elementsDto)
        {
            if(fieldName == null)
            {
                return ;
            }

            var field = target.SummaryFieldDefinitions.Find(fieldName);
            SetSummaryFieldSOWText(target.SOW, field, elementsDto);
            SetSummaryFieldBOEText(target.BOE, field, elementsDto);
        }

        /// <summary>
        /// Uses one edit session on the proposal SOW. It binds the field, then for each value-list
        /// entry finds the element with the same key and writes that entry's SOW text and
        /// attachments into it. Any exception cancels the session and is rethrown.
        /// </summary>
        private void SetSummaryFieldSOWText(ProPricer.Model.SummaryFieldTextInfo info, ProPricer.Model.SummaryFieldDefinition definition ,Dictionary<string, SummaryFieldInfoDTO> elementsDto)
        { 
            info.BeginEdit();
            try
            {
                info.Field = definition;
                foreach (var pair in elementsDto)
                {
                    var element = info.Elements.Find(pair.Key);
                    this.AddFieldText(element, pair.Value.SOW, pair.Value.SOWAttachments);
                }

                info.EndEdit();
            }
            catch
            {
                info.CancelEdit();
                throw;
            }
        }

        /// <summary>
        /// Mirror of SetSummaryFieldSOWText for the BOE, using each entry's BOE text and
        /// BOEAttachments.
        /// </summary>
        private void SetSummaryFieldBOEText(ProPricer.Model.SummaryFieldTextInfo info, ProPricer.Model.SummaryFieldDefinition definition, Dictionary<string, SummaryFieldInfoDTO> elementsDto)
        {
            info.BeginEdit();
            try
            {
                info.Field = definition; 
                foreach (var pair in elementsDto)
                {
                    var element = info.Elements.Find(pair.Key);
                    this.AddFieldText(element, pair.Value.BOE, pair.Value.BOEAttachments);
                }

                info.EndEdit();
            }
            catch
            {
                info.CancelEdit();
                throw;
            }
        }

        /// <summary>
        /// An element with neither text nor attachments is left untouched and no edit is started on
        /// it. Attachments are added in array order, with position i as the first argument and each
        /// content byte array wrapped in a new MemoryStream. A failure cancels this element's edit
        /// and rethrows into the caller's session.
        /// </summary>
        private void AddFieldText(ProPricer.Model.SummaryFieldTextElement target, string text, PBSAttachmentDTO[] attachments)
        {
            if (string.IsNullOrEmpty(text) && (attachments == null || attachments.Length == 0))
            {
                return;
            }

            target.BeginEdit();
            try
            {
                target.Text = RtfHelper.HtmlToRtf(text);
                for (int i = 0 ; attachments != null && i < attachments.Length ; i++)
                {
                    target.Attachments.Add(i, attachments[i].FileName, true, new System.IO.MemoryStream(attachments[i].Content));
                }

                target.EndEdit();
            }
            catch
            {
                target.CancelEdit();
                throw;
            }
        }

        /// <summary>
        /// Null or empty notes leave the proposal notes unchanged and open no edit session.
        /// </summary>
        private void AddNotes(ProPricer.Model.Proposal target, string notes)
        {
            if (string.IsNullOrEmpty(notes))
            {
                return;
            }

            AddNotesCore(target, notes);
        }

        /// <summary>
        /// Notes are stored as RTF, converted from the HTML the API receives. The edit is cancelled
        /// if the conversion or the assignment throws.
        /// </summary>
        private static void AddNotesCore(ProPricer.Model.Proposal target, string notes)
        {
            target.Notes.BeginEdit();
            try
            {
                target.Notes.Text = RtfHelper.HtmlToRtf(notes);
                target.Notes.EndEdit();
            }
            catch
            {
                target.Notes.CancelEdit();
                throw;
            }
        }

        /// <summary>
        /// A null array adds nothing. Each definition gets its own SafeAction whose description
        /// names the field.
        /// </summary>
        private void CreateResourceFields(ProPricer.Model.Proposal proposal, ResourceFieldDefinitionDTO[] resourceFieldDefinitions)
        {
            if (resourceFieldDefinitions == null)
            {
                return;
            }
            foreach (ResourceFieldDefinitionDTO definition in resourceFieldDefinitions)
            {
                string description = string.Format("Creating Proposal Resource Field '{0}'", definition.Name.ToStringSafe());
                this.ErrorsManager.SafeAction(description, () => CreateResourceField(proposal, definition));
            }
        }

        /// <summary>
        /// Only Text resource fields are accepted. The data type is parsed, Text fields get
        /// MaxLength 255 (byte.MaxValue), and the support check then throws for any other type,
        /// which cancels the half-built definition. Values are added only after the type passes the
        /// check.
        /// </summary>
        private void CreateResourceField(ProPricer.Model.Proposal proposal, ResourceFieldDefinitionDTO source)
        {
            var resourceField = proposal.ResourceFieldDefinitions.AddNew();
            try
            {
                resourceField.Name = source.Name;
                resourceField.DataType = source.DataType.ToEnumValue<ProPricer.Data.ResourceFieldDataType>();
                if (resourceField.DataType == ProPricer.Data.ResourceFieldDataType.Text)
                {
                    resourceField.MaxLength = byte.MaxValue;
                }
                this.EnsureSupportedResourceFieldDataType(resourceField.DataType);
                this.AddValues(resourceField, source.ValueList);

                resourceField.EndEdit();
            }
            catch
            {
                resourceField.CancelEdit();
                throw;
            }
        }

        /// <summary>
        /// Allows Text only; the exception message names the rejected type.
        /// </summary>
        private void EnsureSupportedResourceFieldDataType(ProPricer.Data.ResourceFieldDataType dataType)
        {
            if (dataType != ProPricer.Data.ResourceFieldDataType.Text)
            {
                throw new ArgumentOutOfRangeException("ResourceFieldDataType.DataType", string.Format("Data Type '{0}' is not supported.", dataType.ToString()));
            }
        }

        /// <summary>
        /// A null list adds nothing. Each dictionary entry becomes one standard value of the
        /// resource field.
        /// </summary>
        private void AddValues(ProPricer.Model.PrpResourceFieldDefinition resourceField, Dictionary<string, string> valueList)
        {
            if (valueList == null)
            {
                return;
            }
            foreach (KeyValuePair<string, string> value in valueList)
            {
                this.AddValue(resourceField.ValueList, value);
            }
        }

        /// <summary>
        /// The key is stored as the value and the dictionary value as its description. Example:
        /// {"E1": "Engineer I"} gives value "E1" with description "Engineer I". A failure cancels
        /// the new standard value.
        /// </summary>
        private void AddValue(ProPricer.Model.PrpResourceFieldStandardValueList valueList, KeyValuePair<string, string> value)
        {
            var standardValue = valueList.AddNew();
            try
            {
                standardValue.Value = value.Key;
                standardValue.Description = value.Value;

                standardValue.EndEdit();
            }
            catch
            {
                standardValue.CancelEdit();
                throw;
            }
        }

        /// <summary>
        /// A null array leaves the proposal's existing summary fields in place. Otherwise all
        /// existing definitions are deleted first, even when the array is empty, so an empty array
        /// leaves the proposal with no summary fields. Each entry is attempted in its own
        /// SafeAction; a null entry gets an empty name in its description.
        /// </summary>
        private void CreateSummaryFields(ProPricer.Model.Proposal proposal, SummaryFieldDefinitionDTO[] summaryFieldDefinitions)
        {
            if (summaryFieldDefinitions == null)
            {
                return;
            }
            DeleteDefaultSummaryFields(proposal);
            foreach (SummaryFieldDefinitionDTO definition in summaryFieldDefinitions)
            {
                string description = string.Format("Creating Summary Field '{0}'", definition == null ? string.Empty : definition.Name.ToStringSafe());
                this.ErrorsManager.SafeAction(description, () => CreateSummaryField(proposal, definition));
            }
        }

        /// <summary>
        /// Clears the definitions the new proposal starts with, so only the requested ones remain.
        /// </summary>
        private static void DeleteDefaultSummaryFields(ProPricer.Model.Proposal proposal)
        {
            proposal.SummaryFieldDefinitions.DeleteAll();
        }

        /// <summary>
        /// The type is parsed and checked before any type-specific setup. List fields also get
        /// SortType and their standard values; Date fields get only name, type and Required. A
        /// failure cancels the new definition.
        /// </summary>
        private void CreateSummaryField(ProPricer.Model.Proposal proposal, SummaryFieldDefinitionDTO source)
        {
            var summaryField = proposal.SummaryFieldDefinitions.AddNew();
            try
            {
                summaryField.Name = source.Name;
                summaryField.DataType = source.DataType.ToEnumValue<ProPricer.Data.SummaryFieldDataType>();

                EnsureSupportedSummaryFieldDataType(summaryField.DataType);

                if (summaryField.DataType == ProPricer.Data.SummaryFieldDataType.List)
                {
                    summaryField.SortType = source.SortType.ToEnumValue<ProPricer.Data.SummaryFieldSortType>();
                    this.AddValues(summaryField, source.ValueList);
                }

                summaryField.Required = source.Required;
                summaryField.EndEdit();
            }
            catch
            {
                summaryField.CancelEdit();
                throw;
            }
        }

        /// <summary>
        /// Only List and Date summary fields can be created; any other type throws.
        /// </summary>
        private static void EnsureSupportedSummaryFieldDataType(ProPricer.Data.SummaryFieldDataType dataType)
        {
            if (dataType != ProPricer.Data.SummaryFieldDataType.List &&
                dataType != ProPricer.Data.SummaryFieldDataType.Date)
            {
                throw new ArgumentOutOfRangeException("SummaryFieldDefinition.DataType", string.Format("Data Type '{0}' is not supported.", dataType.ToString()));
            }
        }

        /// <summary>
        /// A null list adds nothing. Entries are added in dictionary enumeration order.
        /// </summary>
        private void AddValues(ProPricer.Model.SummaryFieldDefinition summaryField, Dictionary<string, SummaryFieldInfoDTO> valueList)
        {
            if (valueList == null)
            {
                return;
            }
            foreach (KeyValuePair<string, SummaryFieldInfoDTO> value in valueList)
            {
                AddValue(summaryField.ValueList, value);
            }
        }

        /// <summary>
        /// Only each entry's Description is used here. Its SOW and BOE parts are applied later by
        /// SetSummaryFieldText.
        /// </summary>
        private static void AddValue(ProPricer.Model.SummaryFieldStandardValueList valueList, KeyValuePair<string, SummaryFieldInfoDTO> source)
        {
            var standardValue = valueList.AddNew();
            try
            {
                standardValue.Value = source.Key;
                standardValue.Description = source.Value.Description;

                standardValue.EndEdit();
            }
            catch
            {
                standardValue.CancelEdit();
                throw;
            }
        }

        /// <summary>
        /// A null array adds no tasks. Otherwise a single described SafeAction covers all three
        /// task passes.
        /// </summary>
        private void AddTasks(ProPricer.Model.Proposal proposal, TaskDTO[] tasks)
        {
            if (tasks == null)
            {
                return;
            }
 
            this.ErrorsManager.SafeAction("Creating Tasks", () => this.AddTasksCore(proposal, tasks));
        }

        /// <summary>
        /// Makes three passes over the same array: all tasks first, then resources, then travel,
        /// each pass followed by a checkpoint. Resources and travel find their task by name in the
        /// proposal, so they depend on the first pass. Each pass starts only after the previous
        /// pass's EnsureNoErrors has returned.
        /// </summary>
        private void AddTasksCore(ProPricer.Model.Proposal proposal, TaskDTO[] tasks)
        {
            this.CreateTasks(proposal, tasks);
            this.ErrorsManager.EnsureNoErrors();
            
            this.CreateResources(proposal, tasks);
            this.ErrorsManager.EnsureNoErrors();
            
            this.CreateTravelAssignments(proposal, tasks);
            this.ErrorsManager.EnsureNoErrors();
        }

        private void CreateTasks(ProPricer.Model.Proposal proposal, TaskDTO[] tasks)
        {
            foreach (TaskDTO task in tasks)
            {
                this.AddTask(proposal, task);
            }
        }

        /// <summary>
        /// Null entries are skipped, here and in the later passes alike.
        /// </summary>
        private void AddTask(ProPricer.Model.Proposal proposal, TaskDTO task)
        {
            if (task == null)
            {
                return;
            }

            string description = string.Format("Creating Task '{0}'", task.Name.ToStringSafe());
            this.ErrorsManager.SafeAction(description, () => AddTaskCore(proposal, task));
        }

        /// <summary>
        /// Sets the scalar fields first. Dates are set only when present, so the model's values are
        /// kept otherwise. Then come summary values, SOW and BOE. Any failure cancels the new task.
        /// </summary>
        private void AddTaskCore(ProPricer.Model.Proposal proposal, TaskDTO source)
        {
            var target = proposal.Tasks.AddNew();
            try
            {
                target.Name = source.Name;
                target.Description = source.Description;
                target.Quantity = source.Quantity;
                target.Fee = source.Fee;

                if (source.StartDate.HasValue)
                {
                    target.StartDate = source.StartDate.Value;
                }

                if (source.EndDate.HasValue)
                {
                    target.EndDate = source.EndDate.Value;
                }
                this.AssignSummaryFields(target.SummaryFields, source.SummaryFields);
                this.AddSOW(target, source.SOW, source.SOWAttachments);
                this.AddBOE(target, source.BOE, source.BOEAttachments);

                target.EndEdit();
            }
            catch
            {
                target.CancelEdit();
                throw;
            }
        }

        /// <summary>
        /// Same rules as AddFieldText, applied to the task SOW with TaskAttachmentDTO items:
        /// nothing happens without text or attachments, the text goes through HtmlToRtf, and
        /// attachments are added by position.
        /// </summary>
        private void AddSOW(ProPricer.Model.Task target, string text, TaskAttachmentDTO[] attachments)
        {
            if (string.IsNullOrEmpty(text) && (attachments == null || attachments.Length == 0))
            {
                return;
            }

            target.SOW.BeginEdit();
            try
            {
                target.SOW.Text = RtfHelper.HtmlToRtf(text);
                for (int i = 0 ; attachments != null && i < attachments.Length ; i++)
                {
                    target.SOW.Attachments.Add(i, attachments[i].FileName, true, new System.IO.MemoryStream(attachments[i].Content));
                }

                target.SOW.EndEdit();
            }
            catch
            {
                target.SOW.CancelEdit();
                throw;
            }
        }

        /// <summary>
        /// BOE counterpart of AddSOW.
        /// </summary>
        private void AddBOE(ProPricer.Model.Task target, string text, TaskAttachmentDTO[] attachments)
        {
            if (string.IsNullOrEmpty(text) && (attachments == null || attachments.Length == 0))
            {
                return;
            }

            target.BOE.BeginEdit();
            try
            {
                target.BOE.Text = RtfHelper.HtmlToRtf(text);
                for (int i = 0 ; attachments != null && i < attachments.Length ; i++)
                {
                    target.BOE.Attachments.Add(i, attachments[i].FileName, true, new System.IO.MemoryStream(attachments[i].Content));
                }

                target.BOE.EndEdit();
            }
            catch
            {
                target.BOE.CancelEdit();
                throw;
            }
        }

        /// <summary>
        /// Second pass over the tasks. Each task runs in its own described SafeAction.
        /// </summary>
        private void CreateResources(ProPricer.Model.Proposal proposal, TaskDTO[] tasks)
        {
            foreach (TaskDTO task in tasks)
            {
                this.AddTaskResources(proposal, task);
            }
        }

        private void AddTaskResources(ProPricer.Model.Proposal proposal, TaskDTO task)
        {
            if (task == null)
            {
                return;
            }

            string description = string.Format("Adding Resources to Task '{0}'", task.Name.ToStringSafe());
            this.ErrorsManager.SafeAction(description, () => AddTaskResourcesCore(proposal, task));
        }

        /// <summary>
        /// A task name not found in the proposal is skipped without an error.
        /// </summary>
        private void AddTaskResourcesCore(ProPricer.Model.Proposal proposal, TaskDTO task)
        {
            var target = proposal.Tasks.Find(task.Name);
            if (target == null)
            {
                return;
            }

            // Adding resources still expects the proposal to have a direct rate table. Rate bands
            // are only assigned when that table has a band rate table.
            bool hasBandRateTable = proposal.DirectRateTable != null && proposal.DirectRateTable.GetBandRateTable() != null;
            this.AddResources(target, task.Resources, hasBandRateTable);
        }

        /// <summary>
        /// A null array adds nothing. The description puts the task in {0} and the resource in {1},
        /// for example "Adding Resource 'Engineer' to Task 'T1'".
        /// </summary>
        private void AddResources(ProPricer.Model.Task task, DTOResourceAssignment[] resources, bool hasBandRateTable)
        {
            if (resources == null)
            {
                return;
            }

            foreach (DTOResourceAssignment resource in resources)
            {
                string description = string.Format("Adding Resource '{1}' to Task '{0}'", task.Name.ToStringSafe(), resource.ResourceName.ToStringSafe());
                this.ErrorsManager.SafeAction(description, () => AddResource(task, resource, hasBandRateTable));
            }
        }

        /// <summary>
        /// Null entries are skipped. The resource must exist in the global library and in the
        /// proposal's direct rate table. The rate type of that table element decides the calendar:
        /// only Hours-based resources get one. Burden pool and rate band are optional, since an
        /// empty name gives null, and the rate band is set only when the proposal has a band table.
        /// The spread goes to EquivalentHeadsSpread or Spread, depending on UseEquivalentHeads.
        /// </summary>
        private void AddResource(ProPricer.Model.Task task, DTOResourceAssignment source, bool hasBandRateTable)
        {
            if (source == null)
            {
                return;
            }

            var target = task.Resources.AddNew();
            try
            {
                target.Name = source.ResourceId;

                ProPricer.Model.Resource resource = this.FindResource(source.ResourceName);
                // task.Parent is the proposal. FindResourceRateType throws if the resource has no
                // element in that proposal's direct rate table.
                ProPricer.Data.RateType rateType = this.FindResourceRateType(task.Parent, resource);

                target.Info.Resource = resource;
                target.Info.BurdenPool = this.FindBurdenPool(source.BurdenPoolName);

                if (rateType == ProPricer.Data.RateType.Hours)
                {
                    target.Info.Calendar = this.FindAccountingCalendar(source.AccountingCalendarName);
                }
                target.Info.Fee = source.Fee;

                if (hasBandRateTable)
                {
                    target.Info.RateBand = this.FindRateBand(source.RateBandName);
                }

                AssignResourceFields(target.Info.ResourceFields, source.ResourceFields);
                AssignResourceFields(target.Info.PrpResourceFields, source.PrpResourceFields);
                AddSpread(source.UseEquivalentHeads ? target.EquivalentHeadsSpread : target.Spread, source.Spread);

                target.EndEdit();
            }
            catch
            {
                target.CancelEdit();
                throw;
            }
        }

        /// <summary>
        /// A null dictionary changes nothing. Each key must name a definition in the given
        /// collection, or FindResourceField throws. A null value clears the field; any other value
        /// is resolved, or added, by FindResourceFieldValue.
        /// </summary>
        private void AssignResourceFields(ProPricer.Model.General.IResourceFieldCollection target, Dictionary<string, string> resourceFields)
        {
            if (resourceFields == null)
            {
                return;
            }

            foreach (KeyValuePair<string, string> fieldValue in resourceFields)
            {
                ProPricer.Model.General.IResourceFieldDefinition fieldDefinition = this.FindResourceField(target, fieldValue.Key);
                ProPricer.Model.General.IResourceFieldStandardValue standardValue = fieldValue.Value != null ? this.FindResourceFieldValue(fieldDefinition, fieldValue.Value) : null;

                target[fieldValue.Key] = standardValue;
            }
        }

        /// <summary>
        /// A null spread adds nothing. HasDiscreteDistribution decides between a per-period
        /// distribution and a parametric spread made of amount, curve, method and dates.
        /// </summary>
        private void AddSpread(ProPricer.Model.General.SpreadInfo target, SpreadDTO source)
        {
            if (source == null)
            {
                return;
            }

            if (source.HasDiscreteDistribution())
            {
                AddDiscreteDistribution(target.Distribution, source.Distribution, target.Timescale);
            }
            else
            {
                AddSpreadDistribution(target, source);
            }
        }

        /// <summary>
        /// The curve is looked up only when a curve name is given, with the type text parsed to
        /// CurveType; otherwise the curve is set to null. Dates are written only when present, so
        /// the target keeps its current ones otherwise.
        /// </summary>
        private void AddSpreadDistribution(ProPricer.Model.General.SpreadInfo target, SpreadDTO source)
        {
            if (source == null)
            {
                return;
            }

            target.Amount = source.Amount;
            target.Curve = source.Curve.Name != null ? this.FindCurve(source.Curve.Name, source.Curve.Type.ToEnumValue<ProPricer.Data.CurveType>()) : null;

            target.Method = source.Method.ToEnumValue<ProPricer.Data.SpreadMethod>();

            if (source.StartDate.HasValue)
            {
                target.StartDate = source.StartDate;
            }

            if (source.EndDate.HasValue)
            {
                target.EndDate = source.EndDate;
            }
        }

        /// <summary>
        /// Each date is turned into a TimeFrame at the target's own timescale before its amount is
        /// assigned, so DTO dates are read in that unit.
        /// </summary>
        private void AddDiscreteDistribution(ProPricer.Model.General.IAmountCollection target, Dictionary<DateTime, double> source, ProPricer.Data.TimeUnit timescale)
        {
            if (source == null)
            {
                return;
            }

            foreach (var dateValue in source)
            {
                target[new ProPricer.Data.TimeFrame(dateValue.Key, timescale)] = dateValue.Value;
            }
        }

        /// <summary>
        /// A null value clears the entry. Otherwise the definition is looked up in the proposal,
        /// reached through target.Parent.Parent. List values must match an existing standard value,
        /// and Date values become a TimeFrame built from DateValue. Values for other types are not
        /// assigned. Example: {"Phase": {ListValue: "P1"}} on a List field sets the standard value
        /// "P1".
        /// </summary>
        private void AssignSummaryFields(ProPricer.Model.Task.SummaryFieldCollection target, Dictionary<string, SummaryFieldValueDTO> summaryFields)
        {
            if (summaryFields == null)
            {
                return;
            }

            foreach (KeyValuePair<string, SummaryFieldValueDTO> pair in summaryFields)
            {
                if (pair.Value == null)
                {
                    target[pair.Key] = null;
                    continue;
                }

                ProPricer.Model.SummaryFieldDefinition definition = FindSummaryFieldDefinition(target.Parent.Parent, pair.Key);

                if (definition.DataType == ProPricer.Data.SummaryFieldDataType.List)
                {
                    target[pair.Key] = FindStandardValue(definition.ValueList, pair.Value.ListValue);
                }
                if (definition.DataType == ProPricer.Data.SummaryFieldDataType.Date)
                {
                   target[pair.Key] = new ProPricer.Model.General.SummaryFieldValue(new ProPricer.Data.TimeFrame(pair.Value.DateValue.Value));
                } 
            }
        }

        /// <summary>
        /// Third pass; mirrors CreateResources for travel assignments.
        /// </summary>
        private void CreateTravelAssignments(ProPricer.Model.Proposal proposal, TaskDTO[] tasks)
        {
            foreach (TaskDTO task in tasks)
            {
                this.AddTaskTravelAssignments(proposal, task);
            }
        }

        private void AddTaskTravelAssignments(ProPricer.Model.Proposal proposal, TaskDTO task)
        {
            if (task == null)
            {
                return;
            }

            string description = string.Format("Adding Travel Assignments to Task '{0}'", task.Name.ToStringSafe());
            this.ErrorsManager.SafeAction(description, () => AddTaskTravelAssignmentsCore(proposal, task));
        }

        /// <summary>
        /// Uses the same task lookup and band-table check as AddTaskResourcesCore.
        /// </summary>
        private void AddTaskTravelAssignmentsCore(ProPricer.Model.Proposal proposal, TaskDTO task)
        {
            var target = proposal.Tasks.Find(task.Name);
            if (target == null)
            {
                return;
            }

            bool hasBandRateTable = proposal.DirectRateTable != null && proposal.DirectRateTable.GetBandRateTable() != null;
            this.AddTravelAssignments(target, task.Travels, hasBandRateTable);
        }

        /// <summary>
        /// Null or empty arrays return before anything is opened. Otherwise the global Travels
        /// library is opened for the loop and closed in the finally block, even when an entry
        /// throws.
        /// </summary>
        private void AddTravelAssignments(ProPricer.Model.Task task, TravelAssignmentDTO[] travelAssignments, bool hasBandRateTable)
        {
            if (travelAssignments == null || travelAssignments.Length == 0)
            {
                return;
            }
            this.Workspace.GlobalLibrary.Travels.Open();
            try
            {
                foreach (TravelAssignmentDTO travelAssignment in travelAssignments)
                {
                    string description = string.Format("Adding Travel Assignment '{1}' to Task '{0}'", task.Name.ToStringSafe(), travelAssignment.Name.ToStringSafe());
                    this.ErrorsManager.SafeAction(description, () => AddTravelAssignment(task, travelAssignment, hasBandRateTable));
                }
            }
            finally
            {
                this.Workspace.GlobalLibrary.Travels.Close();
            }
        }

        /// <summary>
        /// Destination and resource are required and must exist. The burden pool is optional, and
        /// the rate band is set only when there is a band table. Spread and expenses are applied
        /// after the resource info. Any failure cancels the new travel assignment.
        /// </summary>
        private void AddTravelAssignment(ProPricer.Model.Task task, TravelAssignmentDTO source, bool hasBandRateTable)
        {
            if (source == null)
            {
                return;
            }

            var target = task.Travels.AddNew();
            try
            {
                target.Name = source.Name;
                target.Description = source.Description;
                target.Destination = this.FindDestination(source.DestinationName);
                target.Comments = source.Comment;
                target.Days = source.Days;
                target.People = source.People;
                target.ResourceAssignmentInfo.Resource = this.FindResource(source.ResourceName);
                target.ResourceAssignmentInfo.BurdenPool = this.FindBurdenPool(source.BurdenPoolName);

                if (hasBandRateTable)
                {
                    target.ResourceAssignmentInfo.RateBand = this.FindRateBand(source.RateBandName);
                }

                target.ResourceAssignmentInfo.Fee = source.Fee;
                AssignResourceFields(target.ResourceAssignmentInfo.ResourceFields, source.ResourceFields);
                AssignResourceFields(target.ResourceAssignmentInfo.PrpResourceFields, source.PrpResourceFields);
                AddSpread(target.Spread, source.Spread);
                AddTravelExpenses(target.Expenses, source.Expenses, hasBandRateTable);

                target.EndEdit();
            }
            catch
            {
                target.CancelEdit();
                throw;
            }
        }

        /// <summary>
        /// Walks the assignment's existing expenses, not the DTO array, and matches DTOs by
        /// definition name ignoring case. DTO entries with no matching expense are ignored, and
        /// when names are duplicated the first DTO wins. Example: a DTO named "airfare" updates the
        /// expense "Airfare".
        /// </summary>
        private void AddTravelExpenses(ProPricer.Model.TravelAssignment.ExpenseCollection target, ExpenseDTO[] source, bool hasBandRateTable)
        {
            if (source == null)
            {
                return;
            }
            foreach (ProPricer.Model.TravelAssignment.Expense expense in target.Items())
            {
                ExpenseDTO expenseDTO = source.FirstOrDefault(e => e.Name.Equals(expense.Definition.Name, StringComparison.InvariantCultureIgnoreCase));
                if (expenseDTO != null)
                {
                    this.AddTravelExpense(expense, expenseDTO, hasBandRateTable);
                }
            }
        }

        /// <summary>
        /// Second and third quantity and rate fields are written only for rental car expenses, and
        /// only when the proposal enables them: Quantity2/Rate2 with weekly rental quantities,
        /// Quantity3/Rate3 with monthly ones. Example: weekly on, monthly off, rental car expense
        /// sets Quantity2 and, if given, Rate2, leaving Quantity3 and Rate3 alone. Quantity,
        /// Protected and Fee are always written. Rate, resource, burden pool and rate band are
        /// written only when supplied, otherwise the expense keeps its existing values.
        /// </summary>
        private void AddTravelExpense(ProPricer.Model.TravelAssignment.Expense target, ExpenseDTO source, bool hasBandRateTable)
        {
            bool asumingTenantWithWeeklyRentalCalc = target.ParentProposal.EnableWeeklyRentalCarQty;
            bool asumingTenantWithMonthlyRentalCalc = target.ParentProposal.EnableMonthlyRentalCarQty && target.Type.IsRentalCar();
            
            if (asumingTenantWithMonthlyRentalCalc)
            {
                target.Quantity3 = source.Quantity3;
            }
            if (asumingTenantWithMonthlyRentalCalc && source.Rate3 != null)
            {
                target.Rate3 = source.Rate3.Value;
            }

            bool asumingTenantWithWeeklyRentalCalcOnly = asumingTenantWithWeeklyRentalCalc && target.Type.IsRentalCar();
            if (asumingTenantWithWeeklyRentalCalcOnly)
            {
                target.Quantity2 = source.Quantity2;
            }
            if (asumingTenantWithWeeklyRentalCalcOnly && source.Rate2 != null)
            {
                target.Rate2 = source.Rate2.Value;
            }
            
            target.Quantity = source.Quantity;
            if (source.Rate.HasValue)
            {
                target.Rate = source.Rate.Value;
            }

            target.Protected = source.Protected;
            target.ResourceAssignmentInfo.Fee = source.Fee;

            if (!string.IsNullOrEmpty(source.ResourceName))
            {
                target.ResourceAssignmentInfo.Resource = this.FindResource(source.ResourceName);
            }
            if (!string.IsNullOrEmpty(source.BurdenPoolName))
            {
                target.ResourceAssignmentInfo.BurdenPool = this.FindBurdenPool(source.BurdenPoolName);
            }
            if (hasBandRateTable && !string.IsNullOrEmpty(source.RateBandName))
            {
                target.ResourceAssignmentInfo.RateBand = this.FindRateBand(source.RateBandName);
            }

            AssignResourceFields(target.ResourceAssignmentInfo.ResourceFields, source.ResourceFields);
            AssignResourceFields(target.ResourceAssignmentInfo.PrpResourceFields, source.PrpResourceFields);
        }

        /// <summary>
        /// Each override finds the proposal's direct rate table element by resource name, taking
        /// the first match, and adds per-period rates to it. This relies on DirectRateTable having
        /// been set by SetProposalProperties.
        /// </summary>
        private void AddDirectRateTableOverrides(ProPricer.Model.Proposal proposal, DirectRateOverrideDTO[] overrides)
        {
            foreach (DirectRateOverrideDTO rateOverride in overrides)
            {
                AddProposalDirectRateOverride(proposal, rateOverride);
            }
        }

        /// <summary>
        /// Each RateOverrideDTO writes one discrete rate at the TimeFrame built from its Period.
        /// The override is committed only after every period has been written.
        /// </summary>
        private void AddProposalDirectRateOverride(ProPricer.Model.Proposal proposal, DirectRateOverrideDTO rateOverride)
        {
            var directRateTableElement = proposal.DirectRateTable.Elements.Items().FirstOrDefault(r => r.Resource.Name == rateOverride.ResourceName);
            var overrideRate = proposal.DirectRateOverrides.AddNew(null, directRateTableElement);
            try
            {
                foreach (RateOverrideDTO x in rateOverride.Overrides)
                {
                    overrideRate.Rates.DiscreteRates[new ProPricer.Data.TimeFrame(x.Period)] = x.Rate;
                }

                overrideRate.EndEdit();
            }
            catch
            {
                overrideRate.CancelEdit();
                throw;
            }
        }

        /// <summary>
        /// The band name is resolved in the proposal library and then to its element in the direct
        /// rate table's band rate table. Either miss throws with the missing name.
        /// </summary>
        private void AddRateBandTableOverrides(ProPricer.Model.Proposal proposal, RateBandOverrideDTO[] overrides)
        {
            foreach (RateBandOverrideDTO rateOverride in overrides)
            {
                var rateBand = proposal.Library.RateBands.Find(rateOverride.RateBandName);
                if (rateBand == null)
                {
                    throw new Exception(string.Format("Rate Band {0} not found", rateOverride.RateBandName));
                }
                var rateBandElement = proposal.DirectRateTable.GetBandRateTable().Elements.Find(rateBand);
                if (rateBandElement == null)
                {
                    throw new Exception(string.Format("Rate Band Table Element {0} not found", rateBand.Name));
                }
                AddProposalRateBandOverride(proposal, rateOverride, rateBandElement);
            }
        }

        /// <summary>
        /// Same per-period writing and commit pattern as AddProposalDirectRateOverride.
        /// </summary>
        private void AddProposalRateBandOverride(ProPricer.Model.Proposal proposal, RateBandOverrideDTO rateOverride, ProPricer.Model.BandRateTableElement rateBandElement)
        {
            var overrideRate = proposal.BandRateOverrides.AddNew(null, rateBandElement);
            try
            {
                foreach (RateOverrideDTO x in rateOverride.Overrides)
                {
                    overrideRate.Rates.DiscreteRates[new ProPricer.Data.TimeFrame(x.Period)] = x.Rate;
                }

                overrideRate.EndEdit();
            }
            catch
            {
                overrideRate.CancelEdit();
                throw;
            }
        }

        /// <summary>
        /// The pool is resolved in the proposal library and then in the direct rate table's burden
        /// rate table. Either miss throws.
        /// </summary>
        private void AddIndirectRateTableOverrides(ProPricer.Model.Proposal proposal, IndirectRateOverrideDTO[] overrides)
        {
            foreach (IndirectRateOverrideDTO rateOverride in overrides)
            {
                var burdenPool = proposal.Library.BurdenPools.Find(rateOverride.IndirectPoolName);
                if (burdenPool == null)
                {
                    throw new Exception(string.Format("Indirect Pool {0} not found", rateOverride.IndirectPoolName));
                }
                var burdenPoolElement = proposal.DirectRateTable.BurdenRateTable.Elements.Find(burdenPool);
                if (burdenPoolElement == null)
                {
                    throw new Exception(string.Format("Indirect Rate Element {0} not found", burdenPool.Name));
                }
                AddProposalIndirectRateOverride(proposal, rateOverride.IndirectElementOverrides, burdenPoolElement);
            }
        }

        /// <summary>
        /// Rates are indexed by both period and indirect cost element. Each element name must exist
        /// among the burden table algorithm's cost elements; an unknown name throws and cancels the
        /// whole override.
        /// </summary>
        private void AddProposalIndirectRateOverride(ProPricer.Model.Proposal proposal, IndirectElementOverrideDTO[] rateOverrides, ProPricer.Model.BurdenRateTableElement burdenPool)
        {
            var burdenOverride = proposal.BurdenRateOverrides.AddNew(burdenPool, null);
            try
            {
                foreach (IndirectElementOverrideDTO indirectElementOverride in rateOverrides)
                {
                    var element = proposal.DirectRateTable.BurdenRateTable.Algorithm.BurdenCostElements.FindName(indirectElementOverride.IndirectElementName);
                    if (element == null)
                    {
                        throw new Exception(string.Format("Indirect Element {0} not found", indirectElementOverride.IndirectElementName));
                    }
                    foreach (RateOverrideDTO ov in indirectElementOverride.Overrides)
                    {
                        burdenOverride.Rates[(ProPricer.Data.TimeFrame)ov.Period, element] = ov.Rate;
                    }
                }
                burdenOverride.EndEdit();
            }
            catch
            {
                burdenOverride.CancelEdit();
                throw;
            }
        }

        /// <summary>
        /// The destination is resolved in the proposal library and then in the proposal's travel
        /// rate table. Either miss throws.
        /// </summary>
        private void AddTravelRateTableOverrides(ProPricer.Model.Proposal proposal, TravelRateOverrideDTO[] overrides)
        {
            foreach (TravelRateOverrideDTO rateOverride in overrides)
            {
                var travel = proposal.Library.Travels.Find(rateOverride.DestinationName);
                if (travel == null)
                {
                    throw new Exception(string.Format("Destination {0} not found", rateOverride.DestinationName));
                }
                var travelRateTableElement = proposal.TravelRateTable.Elements.Find(travel);
                if (travelRateTableElement == null)
                {
                    throw new Exception(string.Format("Travel Rate Element {0} not found", travel.Name));
                }
                AddProposalTravelRateOverride(proposal, rateOverride.ExpenseRateOverrides, travelRateTableElement);
            }
        }

        /// <summary>
        /// Each expense override is located by index through GetExpenseIndex. Rate and Rate2 are
        /// written only when non-null, so a missing one leaves that rate unchanged.
        /// </summary>
        private void AddProposalTravelRateOverride(ProPricer.Model.Proposal proposal, ExpenseRateOverrideDTO[] rateOverrides, ProPricer.Model.TravelRateTableElement element)
        {
            var travelOverride = proposal.TravelRateOverrides.AddNew(null, element);
            try
            {
                foreach (ExpenseRateOverrideDTO overrideRate in rateOverrides)
                {
                    int index = GetExpenseIndex(element, overrideRate);
                    if (overrideRate.Rate != null)
                    {
                        travelOverride.Expenses[index].Rate = overrideRate.Rate;
                    }
                    if (overrideRate.Rate2 != null)
                    {
                        travelOverride.Expenses[index].Rate2 = overrideRate.Rate2;
                    }
                }
                travelOverride.EndEdit();
            }
            catch
            {
                travelOverride.CancelEdit();
                throw;
            }
        }

        /// <summary>
        /// Matches the expense by exact definition name, which is case-sensitive unlike
        /// AddTravelExpenses, and returns its Index, which addresses the override's Expenses.
        /// </summary>
        private int GetExpenseIndex(ProPricer.Model.TravelRateTableElement element, ExpenseRateOverrideDTO rateOverride)
        {
            var expense = element.Expenses.FirstOrDefault(e => e.Definition.Name == rateOverride.ExpenseName);
            if (expense == null)
            {
                throw new Exception(string.Format("Expense {0} not found", rateOverride.ExpenseName));
            }
            return expense.Index;
        }

        /// <summary>
        /// Public lookup by name and version that throws rather than returning null. Example
        /// message: "Proposal 'Alpha, Ver. 2' not found."
        /// </summary>
        public ProPricer.Model.Proposal FindProposal(string proposalName, string proposalVersion)
        {
            var proposal = this.Workspace.Proposals.Find(proposalName, proposalVersion);
            if (proposal == null)
            {
                throw new ProPricerException(string.Format("Proposal '{0}, Ver. {1}' not found.", proposalName, proposalVersion));
            }
            return proposal;
        }

        /// <summary>
        /// Number fields are searched as doubles, so "12.5" is converted before the search; other
        /// types are searched by text. If nothing matches, the value is added when the definition's
        /// AddToList allows it; otherwise this throws.
        /// </summary>
        private ProPricer.Model.General.IResourceFieldStandardValue FindResourceFieldValue(ProPricer.Model.General.IResourceFieldDefinition definition, string value)
        {
            ProPricer.Model.General.IResourceFieldStandardValue standardValue = definition.DataType == ProPricer.Data.ResourceFieldDataType.Number ? 
                definition.ValueList.Find(ConvertToDouble(value, definition.Name)) : definition.ValueList.Find(value);
            if (standardValue != null)
            {
                return standardValue;
            }
            if (definition.AddToList)
            {
                return AddResourceFieldValue(definition, value);
            }
            throw new ArgumentException(string.Format("Resource Field '{0}' Value '{1}' not found.", definition.Name, value));
        }

        private ProPricer.Model.General.IResourceFieldStandardValue AddResourceFieldValue(ProPricer.Model.General.IResourceFieldDefinition definition, string value)
        {
            var standardValue = definition.ValueList.AddNew();
            if (definition.DataType == ProPricer.Data.ResourceFieldDataType.Number)
            {
                standardValue.NumericValue = Convert.ToDouble(value);
            }
            else
            {
                standardValue.TextValue = value;
            }

            standardValue.EndEdit();
            return standardValue;
        }

        private double ConvertToDouble(string value, string paramName)
        {
            try
            {
                return Convert.ToDouble(value);
            }
            catch (Exception exc)
            {
                throw new ArgumentException(string.Format("Cannot convert value '{0}' to number.", value), paramName, exc);
            }
        }

        /// <summary>
        /// Searches target.Definitions, the definition set that belongs to whichever collection is
        /// passed in.
        /// </summary>
        private ProPricer.Model.General.IResourceFieldDefinition FindResourceField(ProPricer.Model.General.IResourceFieldCollection target, string fieldName)
        {
            var definition = target.Definitions.Find(fieldName);
            if (definition == null)
            {
                throw new ArgumentException(string.Format("Resource Field '{0}' not found.", fieldName));
            }

            return definition;
        }

        /// <summary>
        /// Empty text throws, and otherwise the value must exist in the list.
        /// </summary>
        private ProPricer.Model.SummaryFieldStandardValue FindStandardValue(ProPricer.Model.SummaryFieldStandardValueList valueList, string textValue)
        {
            if (string.IsNullOrEmpty(textValue))
            {
                throw new ArgumentNullException("Value cannot be empty.");
            }
            var value = valueList.Find(textValue);
            if (value == null)
            {
                throw new ArgumentException(string.Format("Value '{0}' not found.", textValue));
            }

            return value;
        }

        /// <summary>
        /// Both empty names and unknown names throw.
        /// </summary>
        private ProPricer.Model.SummaryFieldDefinition FindSummaryFieldDefinition(ProPricer.Model.Proposal proposal, string summaryFieldName)
        {

            if (string.IsNullOrEmpty(summaryFieldName))
            {
                throw new ArgumentNullException("Summary Field name cannot be empty.");
            }
            var summaryField = proposal.SummaryFieldDefinitions.Find(summaryFieldName);
            if (summaryField == null)
            {
                throw new ArgumentException(string.Format("Summary Field '{0}' not found.", summaryFieldName));
            }

            return summaryField;
        }

        /// <summary>
        /// This and the other required-name lookups (burden, travel and band tables, curve,
        /// resource, destination) throw for empty names and for names missing from the global
        /// library.
        /// </summary>
        private ProPricer.Model.General.IResourceRateTable FindDirectRateTable(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentNullException("Direct Rate Table name cannot be empty.");
            }
            var burdenRateTable = this.Workspace.GlobalLibrary.ResourceRateTables.Find(name);
            if (burdenRateTable == null)
            {
                throw new ArgumentException(string.Format("Direct Rate Table '{0}' not found.", name.ToStringSafe()));
            }

            return burdenRateTable;
        }

        private ProPricer.Model.BurdenRateTable FindBurdenRateTable(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentNullException("Burden Rate Table name cannot be empty.");
            }
            var burdenRateTable = this.Workspace.GlobalLibrary.BurdenRateTables.Find(name);
            if (burdenRateTable == null)
            {
                throw new ArgumentException(string.Format("Burden Rate Table '{0}' not found.", name.ToStringSafe()));
            }

            return burdenRateTable;
        }

        private ProPricer.Model.TravelRateTable FindTravelRateTable(string name)
        {
            if(string.IsNullOrEmpty(name))
            {
                throw new ArgumentNullException("Travel Rate Table name cannot be empty.");
            }
            var travelRateTable = this.Workspace.GlobalLibrary.TravelRateTables.Find(name);
            if (travelRateTable == null)
            {
                throw new ArgumentException(string.Format("Travel Rate Table '{0}' not found.", name.ToStringSafe()));
            }

            return travelRateTable;
        }

        private ProPricer.Model.BandRateTable FindBandRateTable(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentNullException("Band Rate Table name cannot be empty.");
            }
            var bandRateTable = this.Workspace.GlobalLibrary.BandRateTables.Find(name);
            if (bandRateTable == null)
            {
                throw new ArgumentException(string.Format("Band Rate Table '{0}' not found.", name.ToStringSafe()));
            }

            return bandRateTable;
        }

        /// <summary>
        /// Curves are matched by name and type together, so the same name stored under another type
        /// does not match.
        /// </summary>
        private ProPricer.Model.Curve FindCurve(string name, ProPricer.Data.CurveType type)
        {
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentNullException("Curve name cannot be empty.");
            }
            var curve = this.Workspace.GlobalLibrary.Curves.Find(name, type);
            if (curve == null)
            {
                throw new ArgumentException(string.Format("{1} Curve '{0}' not found.", name.ToStringSafe(), type.ToString()));
            }

            return curve;
        }

        private ProPricer.Model.Resource FindResource(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentNullException("Resource name cannot be empty.");
            }
            var resource = this.Workspace.GlobalLibrary.Resources.Find(name);
            if (resource == null)
            {
                throw new ArgumentException(string.Format("Resource '{0}' not found.", name.ToStringSafe()));
            }

            return resource;
        }

        /// <summary>
        /// The rate type comes from the resource's element in the proposal's direct rate table, so
        /// that table must be set and must contain the resource.
        /// </summary>
        private ProPricer.Data.RateType FindResourceRateType(ProPricer.Model.Proposal proposal, ProPricer.Model.Resource resource)
        {
            if (resource == null)
            {
                throw new ArgumentNullException("Resource cannot be empty.");
            }
            var directRateElement = proposal.DirectRateTable.Elements.Find(resource);
            if (directRateElement == null)
            {
                throw new ArgumentException(string.Format("Direct Rate Element '{0}' not found.", resource.Name.ToStringSafe()));
            }

            return directRateElement.RateType;
        }

        /// <summary>
        /// This and the other optional lookups (accounting calendar, rate band) return null for an
        /// empty name, which clears the target property. A non-empty unknown name still throws.
        /// </summary>
        private ProPricer.Model.BurdenPool FindBurdenPool(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return null;
            }
            var burdenPool = this.Workspace.GlobalLibrary.BurdenPools.Find(name);
            if (burdenPool == null)
            {
                throw new ArgumentException(string.Format("Burden Pool '{0}' not found.", name.ToStringSafe()));
            }

            return burdenPool;
        }

        private ProPricer.Model.AccountingCalendar FindAccountingCalendar(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return null;
            }
            var calendar = this.Workspace.GlobalLibrary.AccountingCalendars.Find(name);
            if (calendar == null)
            {
                throw new ArgumentException(string.Format("Accounting Calendar '{0}' not found.", name.ToStringSafe()));
            }

            return calendar;
        }

        private ProPricer.Model.RateBand FindRateBand(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return null;
            }
            var rateBand = this.Workspace.GlobalLibrary.RateBands.Find(name);
            if (rateBand == null)
            {
                throw new ArgumentException(string.Format("Rate Band '{0}' not found.", name.ToStringSafe()));
            }

            return rateBand;
        }

        /// <summary>
        /// Searches GlobalLibrary.Travels, which AddTravelAssignments keeps open during its loop.
        /// </summary>
        private ProPricer.Model.Travel FindDestination(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentNullException("Destination name cannot be empty.");
            }
            var destination = this.Workspace.GlobalLibrary.Travels.Find(name);
            if (destination == null)
            {
                throw new ArgumentException(string.Format("Destination '{0}' not found.", name.ToStringSafe()));
            }

            return destination;
        }
    }
}
