/*
 * Groups proposal estimate rows into summary elements by task, by PBS, or by a selected task
 * custom field, and can attach rolled-up SOW and BOE text to each element. Callers construct it,
 * call Initialize to read report parameters and proposal settings, call SetData with the full and
 * filtered row sets, and then call PrepareSummary once per row. The first PrepareSummary builds
 * every element from the filtered rows, and later calls only look up CurrentElement. PBS grouping
 * builds a parent/child text tree before elements are made, while task grouping joins text after
 * all elements exist. Caches are filled once and never cleared, so one instance serves one data
 * set.
 */
using VALNOTEC.BELROTIX.Estimator.Reports.Data.Model;
using VALNOTEC.BELROTIX.Estimator.Reports.Parameters;
using System;
using System.Collections.Generic;
using System.Linq;
using VALNOTEC.BELROTIX.Estimator.Reports.Data.Source;
using VALNOTEC.BELROTIX.Reports.Data;
using VALNOTEC.BELROTIX.Reports.Data.Runtime;
using VALNOTEC.BELROTIX.Reports.Parameters.Runtime;

namespace VALNOTEC.BELROTIX.Estimator.Reports.Data.Runtime
{
    public class SummaryElementProcessor
    {
        /// <summary>
        /// When true, HasData reports every row as having data, whatever its SOW/BOE text.
        /// </summary>
        protected bool showEmpty;

        protected bool printSOW;
        protected bool printBOE;

        private TaskCustomFieldDefinition selectedDefinition;
        /// <summary>
        /// Summarization depth from SummarizationLevelParameter; 0 turns truncation off. For PBS
        /// grouping it counts tree levels, for numeric text dot-separated segments, and otherwise
        /// leading characters.
        /// </summary>
        private int reportLevelMask;
        /// <summary>
        /// Keyed by display name ignoring case, so summary keys whose names differ only in case, or
        /// truncate to the same prefix, share one element.
        /// </summary>
        private Dictionary<string, SummaryElementData> elements = new Dictionary<string, SummaryElementData>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Copied from TaskGroupingParameter.IsPBS in Initialize; GetElement reads it only inside
        /// its PBS branch, where it is therefore true.
        /// </summary>
        private bool titleTableMaskRollUp;
        private bool isPBSNumeric;
        private bool isTaskNumeric;
        private bool isTextLevelPBS;
        private bool isNumericText;
        /// <summary>
        /// Effective rollup switch: the constructor flag combined with whether SOW or BOE printing
        /// is on.
        /// </summary>
        private bool canRollUpText;

        private bool IsGroupingPosition(TaskCustomFieldDefinition f) { return f.Position == this.TaskGroupingParameter.Position; }
        private static readonly PBSComparer pbsEqualityComparer = new PBSComparer();
        private static readonly TaskComparer taskEqualityComparer = new TaskComparer();


        /// <summary>
        /// Chosen in Initialize from isNumericText and passed into every name-based
        /// SummaryNameGroupKey.
        /// </summary>
        private IComparer<string> comparer;
        private SummaryElementData emptyElement;
        /// <summary>
        /// Null until the first PrepareSummary; IsSummaryDataProcessed tests whether it has been
        /// assigned.
        /// </summary>
        private Dictionary<SummaryDataKey, SummaryElementData> summaryData;
        /// <summary>
        /// Text tree nodes keyed by PBS Id; filled only when PBS text rollup is on.
        /// </summary>
        private Dictionary<ProposalBreakdownStructure, PBSTextBuilder> pbsRollupTextCache = new Dictionary<ProposalBreakdownStructure, PBSTextBuilder>(pbsEqualityComparer);
        private IEnumerable<ProposalEstimateData> dataCache;
        private IEnumerable<ProposalEstimateData> filteredDataCache;
        /// <summary>
        /// Built lazily from the unfiltered rows, so parent walks and text trees also see PBS nodes
        /// that the filter removed.
        /// </summary>
        private Dictionary<Guid, ProposalBreakdownStructure> pbsList;

        public SummaryElementProcessor(bool canRollupText)
        {
            CanRollUpText = canRollupText;
        }

        private bool CanRollUpText { get; }

        /// <summary>
        /// Reads the report settings (task grouping, show empty, SOW/BOE printing, summarization
        /// level) and the proposal's text and sort settings of the proposal being read.
        /// </summary>
        public void Initialize(IDataReaderContext dataReaderContext, EstimatorDataRuntimeContext context)
        {
            // TaskGroupingParameter is dereferenced without a null check below, so the context
            // must supply it; the other parameters fall back to false or 0 when absent.
            this.TaskGroupingParameter = context.GetParameter<TaskGroupingParameter>();
            this.showEmpty = context.GetParameter<BoolRuntimeReportParameter>("ShowEmpty")?.Value ?? false;
            this.printSOW = context.GetParameter<BoolRuntimeReportParameter>("PrintSOW")?.Value ?? false;
            this.printBOE = context.GetParameter<BoolRuntimeReportParameter>("PrintBOE")?.Value ?? false;
            this.reportLevelMask = context.GetParameter<SummarizationLevelParameter>()?.Value ?? 0;
            // Text rollup needs both the constructor flag and at least one of the SOW or BOE
            // outputs.
            this.canRollUpText = this.CanRollUpText && (this.printSOW || this.printBOE);
            this.titleTableMaskRollUp = this.TaskGroupingParameter.IsPBS;

            var proposal = dataReaderContext.GetTopGroupCurrentData<Proposal>();
            // A missing proposal leaves all three flags false: text at task level, alphabetic PBS
            // sorting and alphabetic task sorting.
            this.isTextLevelPBS = proposal != null && proposal.TextLink == DataConsts.Proposal.TextLinkPBS;
            this.isPBSNumeric = proposal != null && proposal.PBSSortOrder == DataConsts.Proposal.PBSSortOrderNumeric;
            this.isTaskNumeric = proposal != null && proposal.TaskSortOrder == DataConsts.Proposal.TaskSortOrderNumeric;

            if (this.TaskGroupingParameter.IsCustomField)
            {
                // Takes the first definition whose Position equals the grouping parameter's; if
                // none matches, isNumericText is false.
                this.selectedDefinition = proposal?.TaskCustomFieldDefinitions?.FirstOrDefault(IsGroupingPosition);
                this.isNumericText = this.selectedDefinition != null && !this.selectedDefinition.IsSortOrderAlphabetic();
            }
            else
            {
                // Built-in groupings reuse the proposal's sort order for the grouped entity.
                this.isNumericText = this.TaskGroupingParameter.IsPBS ? this.isPBSNumeric : this.isTaskNumeric;
            }

            this.comparer = this.GetComparer(this.isNumericText);
        }

        public void SetData(IEnumerable<ProposalEstimateData> dataCache, IEnumerable<ProposalEstimateData> filteredDataCache)
        {
            // Must run before the first PrepareSummary; once summaries are built, a later call
            // does not change them.
            this.dataCache = dataCache;
            this.filteredDataCache = filteredDataCache;
        }

        private bool IsSummaryDataProcessed { get { return summaryData != null; } }

        public void PrepareSummary(ProposalEstimateData source, IDataReaderContext dataReaderContext, EstimatorDataRuntimeContext context)
        {
            if (!this.IsSummaryDataProcessed)
            {
                this.PreProcessSummaryData(dataReaderContext, context);
            }

            // The key must equal one built from filteredDataCache during preprocessing; otherwise
            // the indexer throws KeyNotFoundException, for example for a row the filter removed.
            var key = SummaryDataKey.Create(source, this.TaskGroupingParameter);
            CurrentElement = summaryData[key];
        }

        private void PreProcessSummaryData(IDataReaderContext dataReaderContext, EstimatorDataRuntimeContext context)
        {
            if (this.IsSummaryDataProcessed)
            {
                return;
            }

            // Assigned before filling, so a second call returns early even if this one throws
            // part-way.
            this.summaryData = new Dictionary<SummaryDataKey, SummaryElementData>();
            // The PBS text tree must exist before elements are created, because GetElement copies
            // each PBS element's text from its cached builder.
            if (this.IsPBSTextRollUp)
            {
                this.PBSRollupText(dataReaderContext);
            }

            foreach (var data in this.filteredDataCache)
            {
                var key = SummaryDataKey.Create(data, this.TaskGroupingParameter);
                // Rows sharing a key produce one element; only the first such row decides the name
                // and description.
                if (!summaryData.ContainsKey(key))
                {
                    var summaryElement = GetElement(data, key, dataReaderContext);
                    summaryData.Add(key, summaryElement);
                }
            }

            // Task summary only. Preprocess rollup text
            if (this.IsTaskTextRollUp)
            {
                // Runs after the loop because it needs each element's full item list, which
                // GetElement appends to.
                this.TaskRollupText();
            }
        }

        private bool HasSOWData(ProposalEstimateData source)
        {
            if (!printSOW)
            {
                return false;
            }

            // With text stored per PBS, task grouping still skips rows without a task, while other
            // groupings read the PBS text even for task-less rows.
            if (this.isTextLevelPBS)
            {
                if (this.TaskGroupingParameter.IsTask && source.Task == null)
                {
                    return false;
                }

                return VALNOTEC.BELROTIX.StringUtils.HasValue(source.PBS.SOW);
            }

            // With text stored per task, a task-less row never has SOW.
            return source.Task != null && VALNOTEC.BELROTIX.StringUtils.HasValue(source.Task.SOW);
        }

        private bool HasBOEData(ProposalEstimateData source)
        {
            if (!printBOE)
            {
                return false;
            }

            // Same rule as HasSOWData, applied to the BOE text.
            if (this.isTextLevelPBS)
            {
                if (this.TaskGroupingParameter.IsTask && source.Task == null)
                {
                    return false;
                }

                return VALNOTEC.BELROTIX.StringUtils.HasValue(source.PBS.BOE);
            }

            return source.Task != null && VALNOTEC.BELROTIX.StringUtils.HasValue(source.Task.BOE);
        }

        public bool HasData(ProposalEstimateData source)
        {
            // ShowEmpty short-circuits, so the text checks run only when rows without text are to
            // be hidden.
            return showEmpty || HasSOWData(source) || HasBOEData(source);
        }

        /// <summary>
        /// Set by each PrepareSummary call to the current row's element, which may be the shared
        /// empty element.
        /// </summary>
        public SummaryElementData CurrentElement;
        public TaskGroupingParameter TaskGroupingParameter;

        private IComparer<string> GetComparer(bool isNumeric)
        {
            if (isNumeric)
            {
                // Used when the proposal sorts this entity numerically; otherwise names compare
                // ordinally, ignoring case.
                return NumericTextComparer.Instance;
            }

            return StringComparer.OrdinalIgnoreCase;
        }

        private Dictionary<Guid, ProposalBreakdownStructure> GetPBSList(IDataReaderContext dataReaderContext)
        {
            if (this.pbsList == null)
            {
                // Distinct by Id comes before ToDictionary, so a PBS that appears on many rows
                // yields one entry instead of a duplicate-key exception.
                this.pbsList = this.dataCache.Select(m => m.PBS).Distinct(pbsEqualityComparer).ToDictionary(p => p.Id);
            }

            return this.pbsList;
        }

        private SummaryElementData GetElement(ProposalEstimateData source, SummaryDataKey key, IDataReaderContext dataReaderContext)
        {
            string name;
            if (this.TaskGroupingParameter.IsTask)
            {
                // A row without a task groups under the empty name.
                name = source.Task?.Name ?? string.Empty;
            }
            else if (this.TaskGroupingParameter.IsPBS)
            {
                name = source.PBS.Name;

                if (this.titleTableMaskRollUp)
                {
                    var data = source.PBS;

                    // Every parent id on the walk must exist in the PBS list, or the dictionary
                    // indexer throws.
                    if (this.reportLevelMask != 0)
                    {
                        // Calculate the depth of the PBS and set it to level down     
                        var dict = this.GetPBSList(dataReaderContext);
                        // Depth counts the node itself as level 1, so a root has depth 1.
                        int levelUp = 1;
                        var x = data.ParentId.HasValue ? dict[data.ParentId.Value] : null;
                        while (x != null)
                        {
                            levelUp++;
                            x = x.ParentId.HasValue ? dict[x.ParentId.Value] : null;
                        }

                        // Climbs until depth equals the mask. Example: a node at depth 3 with mask
                        // 1 climbs twice and groups under its root; nodes at or above the mask
                        // depth stay as they are.
                        while (this.reportLevelMask < levelUp)
                        {
                            data = dict[data.ParentId.Value];
                            levelUp--;
                        }
                    }

                    // The builder belongs to the chosen ancestor, so the element gets the text
                    // rolled up from that ancestor's whole subtree.
                    var textProvider = this.IsPBSTextRollUp ? this.pbsRollupTextCache[data] : null;
                    // Elements are keyed by PBS name, so distinct nodes whose names match ignoring
                    // case merge into one element.
                    return GetElement(source, data, x => x.Name, null, dataReaderContext, key, textProvider);
                }
            }
            else
            {
                var field = this.selectedDefinition;
                // Only the selected definition's value counts; a row with no task or no such value
                // goes to the shared empty element.
                var taskField = source.Task?.CustomFieldValues.FirstOrDefault(f => f.DefinitionId == field.Id);
                if (taskField == null)
                {
                    return GetEmptyElement();
                }

                if (DataUtils.IsDataTypeDate(field))
                {
                    // Dates key on the DateTime itself but are named in month/day/year form, so
                    // times on the same day share a name and so one element; dates also skip level
                    // truncation below.
                    return GetElement(source, taskField.DateTimeValue.Value, x => x.ToString("MM/dd/yyyy"), CreateKey, dataReaderContext, key);
                }
                else
                {
                    name = taskField.Value;
                }
            }

            // Reached only by task names and text custom field values; the PBS and date paths have
            // already returned.
            if (this.reportLevelMask != 0)
            {
                if (this.isNumericText)
                {
                    int index = -1;
                    for (int i = 0; i < this.reportLevelMask; i++)
                    {
                        if ((index = name.IndexOf('.', index+1)) < 0)
                        {
                            break;
                        }
                    }

                    if (index >= 0)
                    {
                        name = name.Substring(0, index);
                    }
                }
                else
                {
                    // Keeps the first mask characters: "ABCDE" with mask 3 becomes "ABC"; names no
                    // longer than the mask stay whole.
                    if (this.reportLevelMask < name.Length)
                    {
                        name = name.Substring(0, this.reportLevelMask);
                    }
                }
            }

            return GetElement(source, name, x => x, null, dataReaderContext, key);
        }

        /// <summary>
        /// Returns the element for a name and creates it the first time that name is seen; the key
        /// and description come from the first row that produces the name.
        /// </summary>
        private SummaryElementData GetElement<T>(ProposalEstimateData source, T value, Func<T, string> nameSelector, Func<T, string, SummaryNameGroupKey> keyGenerator, IDataReaderContext dataReaderContext, SummaryDataKey item, PBSTextBuilder textProvider = null)
        {
            var name = nameSelector(value);
            if (!elements.TryGetValue(name, out var result))
            {
                // Without a generator the key is a Normal name key built from the value's
                // ToString().
                var key = keyGenerator != null ? keyGenerator(value, name) : CreateKey(SummaryElementType.Normal, value.ToString());
                result = new SummaryElementData(null, key, name, GetDescription(name, source));
                if (textProvider == null && IsPBSTextRollUp)
                {
                    var _ = this.pbsRollupTextCache[source.PBS];
                }

                // Only PBS grouping passes a builder; its text is copied once, at creation, so
                // later rows with the same name keep the first node's text.
                if (textProvider != null)
                {
                    result.SOW = textProvider.SOW;
                    result.BOE = textProvider.BOE;
                }

                elements.Add(result.Name, result);
            }

            // Items are collected only for task rollup, where TaskRollupText later joins their
            // text.
            if (this.IsTaskTextRollUp) {
                result.Add(item);
            }

            return result;
        }

        private SummaryElementData GetEmptyElement()
        {
            // Created lazily and reused; it is never stored in elements, so task rollup never
            // fills its text.
            if (emptyElement == null)
            {
                emptyElement = new SummaryElementData(null, new SummaryNameGroupKey(SummaryElementType.Empty, null, comparer), "*** EMPTY", "Unknown Summary Element");
            }

            return emptyElement;
        }

        private SummaryNameGroupKey CreateKey(SummaryElementType type, string name)
        {
            return new SummaryNameGroupKey(type, name, comparer);
        }

        /// <summary>
        /// The name argument is ignored; it is there only so this method fits the date key
        /// generator signature.
        /// </summary>
        private SummaryNameGroupKey CreateKey(DateTime dateTime, string name)
        {
            return new SummaryNameGroupKey(SummaryElementType.Normal, dateTime);
        }

        private string GetDescription(string elementName, ProposalEstimateData source)
        {
            if (this.TaskGroupingParameter.IsTask)
            {
                // Finds the first filtered task with exactly this name; a name shortened by level
                // truncation matches none and gives an empty description.
                var data = filteredDataCache.FirstOrDefault(p => p.Task?.Name == elementName);
                if (data != null && data.Task != null)
                {
                    return data.Task.Description;
                }
            }
            else if (this.TaskGroupingParameter.IsPBS)
            {
                // Under PBS grouping the name may be an ancestor's; if no filtered row carries
                // that ancestor, the description is empty.
                var data = filteredDataCache.FirstOrDefault(p => p.PBS.Name == elementName);
                if (data != null)
                {
                    return data.PBS.Description;
                }
            }
            else if (DataUtils.IsDataTypeText(this.selectedDefinition))
            {
                // Looks only at the current row's field values, matching any value equal to the
                // name, and uses that field's description.
                var taskField = source.Task?.CustomFieldValues.FirstOrDefault(f => f.Value == elementName);
                if (taskField != null)
                {
                    return taskField.Description;
                }
            }

            return string.Empty;
        }


        #region PBS Rollup Text

        /// <summary>
        /// PBS identity is the Id alone; the SummaryDataKey overload compares the keys' PBS, which
        /// lets task rollup keep one key per PBS.
        /// </summary>
        class PBSComparer : IEqualityComparer<ProposalBreakdownStructure>, IEqualityComparer<SummaryDataKey>
        {

            public bool Equals(ProposalBreakdownStructure x, ProposalBreakdownStructure y)
            {
                return x.Id == y.Id;
            }

            public bool Equals(SummaryDataKey x, SummaryDataKey y)
            {
                return this.Equals(x.GetPBS(), y.GetPBS());
            }

            public int GetHashCode(ProposalBreakdownStructure obj)
            {
                return obj.Id.GetHashCode();
            }

            public int GetHashCode(SummaryDataKey obj)
            {
                return GetHashCode(obj.GetPBS());
            }
        }

        /// <summary>
        /// Rows compare by task Id; all task-less rows count as one and hash to 0, so Distinct
        /// keeps a single task-less row across the whole set.
        /// </summary>
        class TaskComparer : IEqualityComparer<ProposalEstimateData>
        {
            public bool Equals(ProposalEstimateData x, ProposalEstimateData y)
            {
                var xId = x.Task?.Id;
                var yId = y.Task?.Id;
                if (xId.HasValue != yId.HasValue)
                {
                    return false;
                }

                if (!xId.HasValue)
                {
                    return true;
                }

                return xId.GetValueOrDefault() == yId.GetValueOrDefault();
            }

            public int GetHashCode(ProposalEstimateData obj)
            {
                return obj.Task?.Id.GetHashCode() ?? 0;
            }
        }

        /// <summary>
        /// One node of the PBS text tree: its own text comes first, then each child's full text in
        /// name order.
        /// </summary>
        public class PBSTextBuilder
        {
            readonly Dictionary<ProposalBreakdownStructure, PBSTextBuilder> children = new Dictionary<ProposalBreakdownStructure, PBSTextBuilder>(SummaryElementProcessor.pbsEqualityComparer);
            IEnumerable<Task> tasks;
            TextInfo textInfo;

            public PBSTextBuilder(ProposalBreakdownStructure pbs)
            {
                this.PBS = pbs;
            }

            public ProposalBreakdownStructure PBS { get; }
            public string SOW { get; set; }
            public string BOE { get; set; }

            public void AddChild(PBSTextBuilder item)
            {
                // Dictionary.Add throws if the same PBS is added twice under one parent.
                this.children.Add(item.PBS, item);
            }

            public void AddTasks(IEnumerable<Task> tasks)
            {
                // Replaces any earlier list; once set, the node's own text comes from these tasks
                // instead of from the PBS.
                this.tasks = tasks;
            }

            public void BuildText(IComparer<string> comparer, IComparer<string> taskComparer)
            {
                var taskText = this.GetTextInfo(taskComparer);
                var sowBuilder = new System.Text.StringBuilder(taskText.SOW);
                var boeBuilder = new System.Text.StringBuilder(taskText.BOE);
                // Children are ordered by PBS name and built recursively, so after the root call
                // every node holds its subtree's text. Example: root text R with children B and A
                // gives R, then A's subtree, then B's subtree.
                foreach (var child in this.children.Values.OrderBy(p => p.PBS.Name, comparer))
                {
                    child.BuildText(comparer, taskComparer);
                    sowBuilder.Append(child.SOW);
                    boeBuilder.Append(child.BOE);
                }

                this.SOW = sowBuilder.ToString();
                this.BOE = boeBuilder.ToString();
            }

            private TextInfo GetTextInfo(IComparer<string> taskComparer)
            {
                // Computed once per node and reused by later BuildText calls.
                if (textInfo == null)
                {
                    this.textInfo = new TextInfo();
                    // No task list means text is stored per PBS. A node given tasks uses only
                    // those, so a PBS with no rows gets an empty sequence from the lookup and
                    // empty own text.
                    if (this.tasks == null)
                    {
                        this.textInfo.SOW = this.PBS.SOW;
                        this.textInfo.BOE = this.PBS.BOE;
                    }
                    else
                    {
                        var taskSOW = new System.Text.StringBuilder();
                        var taskBOE = new System.Text.StringBuilder();

                        // Null entries come from the task-less row kept by Distinct; they sort
                        // under a null name and are skipped.
                        foreach (var task in this.tasks.OrderBy(t => t?.Name, taskComparer))
                        {
                            if (task != null)
                            {
                                taskSOW.Append(task.SOW);
                                taskBOE.Append(task.BOE);
                            }
                        }

                        this.textInfo.SOW = taskSOW.ToString();
                        this.textInfo.BOE = taskBOE.ToString();
                    }
                }

                return this.textInfo;
            }


            class TextInfo
            {
                public string SOW;
                public string BOE;
            }
        }

        private bool IsPBSTextRollUp
        {
            get
            {
                return this.canRollUpText && this.TaskGroupingParameter.IsPBS;
            }
        }

        private void PBSRollupText(IDataReaderContext dataReaderContext)
        {
            var pbsLookup = this.GetPBSList(dataReaderContext);

            ILookup<ProposalBreakdownStructure, Task> lookup = null;
            if (!this.isTextLevelPBS)
            {
                // With text at task level, each PBS's tasks come from all rows, one row per task.
                lookup = this.dataCache.Distinct(taskEqualityComparer).ToLookup(k => k.PBS, t => t.Task, pbsEqualityComparer);
            }

            // Walks the PBS forest depth-first with a stack of enumerators instead of recursion,
            // making one builder per node and linking it under its parent's builder.
            var processingQueue = new Stack<IEnumerator<ProposalBreakdownStructure>>();
            // Only nodes without a parent start a walk, so a node whose parent is missing from the
            // list is never reached.
            var roots = pbsLookup.Values.Where(m => !m.ParentId.HasValue);
            
            var e = roots.GetEnumerator();
            try
            {
                while (true)
                {
                    if (e.MoveNext())
                    {
                        var item = e.Current;
                        if (!this.pbsRollupTextCache.TryGetValue(item, out var builderItem)) {
                            builderItem = new PBSTextBuilder(item);
                            if (lookup != null)
                            {
                                builderItem.AddTasks(lookup[item]);
                            }

                            this.pbsRollupTextCache.Add(item, builderItem);
                        }

                        // The parent was visited earlier on the same path, so its builder already
                        // exists.
                        if (item.ParentId.HasValue)
                        {
                            var parent = pbsLookup[item.ParentId.Value];
                            if (this.pbsRollupTextCache.TryGetValue(parent, out var parentItem))
                            {
                                parentItem.AddChild(builderItem);
                            }
                        }

                        // Saves the sibling enumerator and descends into this node's children,
                        // found by scanning the whole PBS list.
                        processingQueue.Push(e);
                        var parentId = e.Current.Id;
                        e = pbsLookup.Values.Where(m => m.ParentId == parentId).GetEnumerator();
                    }
                    else
                    {
                        // A finished child list is disposed and the walk resumes with the parent's
                        // remaining siblings; an empty stack means every root is done.
                        e.Dispose();
                        e = null;
                        if (processingQueue.Count == 0)
                        {
                            break;
                        }
                        e = processingQueue.Pop();
                    }
                }
            }
            finally
            {
                // cleanup the unfinished items
                if (e != null)
                {
                    e.Dispose();
                }

                while (processingQueue.Count != 0)
                {
                    (processingQueue.Pop()).Dispose();
                }
            }

            var numeric = this.GetComparer(this.isPBSNumeric);
            // A task ordering is needed only when builders hold tasks.
            var taskNumeric = this.isTextLevelPBS ? null : this.GetComparer(this.isTaskNumeric);
            // roots is a lazy query, so it is enumerated again here.
            foreach (var root in roots)
            {
                this.pbsRollupTextCache[root].BuildText(numeric, taskNumeric);
            }
        }
        #endregion
        #region Task Rollup Text

        private bool IsTaskTextRollUp
        {
            get
            {
                return this.canRollUpText && this.TaskGroupingParameter.IsTask;
            }
        }


        private void TaskRollupText()
        {
            Func<SummaryDataKey, string> sowTextGetter = item => item.GetSOW(this.isTextLevelPBS) ?? string.Empty;
            Func<SummaryDataKey, string> boeTextGetter = item => item.GetBOE(this.isTextLevelPBS) ?? string.Empty;

            // Each element's keys are sorted in place using the task sort order before their text
            // is joined.
            var comparer = new SummaryDataKeyComparer(GetComparer(this.isTaskNumeric));
            var sowBuilder = new System.Text.StringBuilder();
            var boeBuilder = new System.Text.StringBuilder();
            foreach (var element in this.elements.Values)
            {
                var data = element.Items;
                data.Sort(comparer);
                // When it is a PBS distict by PBS
                if (this.isTextLevelPBS && data.Count > 1)
                {
                    // Distinct keeps the first key per PBS in sorted order, so a PBS shared by
                    // several tasks contributes its text once.
                    data = data.Distinct(SummaryElementProcessor.pbsEqualityComparer).ToList();
                }

                foreach (var dataItem in data)
                {
                    var dataSOW = sowTextGetter(dataItem);
                    var dataBOE = boeTextGetter(dataItem);
                    sowBuilder.Append(dataSOW);
                    boeBuilder.Append(dataBOE);
                }

                // The builders are shared across elements and cleared after each assignment.
                element.SOW = sowBuilder.ToString();
                element.BOE = boeBuilder.ToString();
                sowBuilder.Clear();
                boeBuilder.Clear();
            }
        }
        #endregion
    }
}
