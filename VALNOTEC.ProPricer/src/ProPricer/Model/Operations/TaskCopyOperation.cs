/*
 * Copies a chosen set of tasks from a source proposal into a target proposal, which may be the
 * same proposal, and supplies the conversion helpers that task copying calls back into. Execute
 * wraps ExecuteCore in scopes. ExecuteCore collects and validates the target names, then runs
 * PrepareInfo and EnsureCanProceed to compute the comparison flags and reject incompatible
 * proposals. After that it copies each task inside one workspace transaction. Per-task failures
 * are reported to the controller instead of rethrown. Helpers such as Convert,
 * TrySetInfoProperties, Adjust and Negate read the state fixed before the loop: the proposals,
 * rate tables, flags and the ordered summary-field map.
 */
namespace VALNOTEC.ProPricer.Model.Operations;

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using VALNOTEC.Core;
using VALNOTEC.Core.Collections;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.General;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.General;
using static VALNOTEC.ProPricer.Data.DataExtensions;


/// <summary>
/// Copy driver that a MultiTaskCopyController steers. The controller decides which tasks are
/// included, their target names, overwrites and prompts, and receives progress and errors. The
/// virtual members give derived operations hooks to change how scheduled rates, summary fields and
/// spread elements are carried over.
/// </summary>
class TaskCopyOperation : EditClient, ISuppressPropertySecurity
{
    protected TaskCopyOptions options;
    protected MultiTaskCopyController controller;
    protected Proposal sourceProposal;
    protected Proposal targetProposal;
    /// <summary>
    /// sameAlgorithm, checkBurdenCostActuals and sameFYFactorParams are only meaningful after
    /// PrepareInfo has run inside ExecuteCore.
    /// </summary>
    protected bool sameAlgorithm;
    protected bool checkBurdenCostActuals;
    protected bool sameFYFactorParams;
    /// <summary>
    /// Both rate tables are captured from DirectRateTable in PrepareInfo. Until then they are null.
    /// </summary>
    protected IResourceRateTable sourceRateTable;
    protected IResourceRateTable targetRateTable;
    /// <summary>
    /// Reset at the start of every Execute and closed in its finally block, so whatever ExecuteCore
    /// and OnBeginProcess opened on it is released even when the copy throws.
    /// </summary>
    protected OpenScope openScope;
    /// <summary>
    /// Source/target summary field pairs in dependence order. EnsureCanProceed appends to it only
    /// when options.Content is set, and SetSummaryFields walks it.
    /// </summary>
    DequeBuffer<SummaryFieldDefinitionMapItem> summaryFieldDefinitionMap;

    public TaskCopyOperation(
        MultiTaskCopyController controller, Proposal sourceProposal,
        Proposal targetProposal, TaskCopyOptions options)
    {
        this.controller = controller;
        this.sourceProposal = sourceProposal;
        this.targetProposal = targetProposal;
        this.options = options;
    }

    public Proposal SourceProposal => sourceProposal;
    public Proposal TargetProposal => targetProposal;
    public IResourceRateTable SourceRateTable => sourceRateTable;
    public IResourceRateTable TargetRateTable => targetRateTable;

    public Boolean SameProposal => sourceProposal == targetProposal;
    public Boolean SameAlgorithm => sameAlgorithm;
    public Boolean SameFYFactorParams => sameFYFactorParams;
    public Boolean CheckBurdenCostActuals => checkBurdenCostActuals;

    public void Execute()
    {
        // The scope is reset before anything is opened, so Close in the finally block only acts on
        // this run's openings.
        openScope = default;
        try
        {
            using var _ = DefaultScope.Open(this);
            ExecuteCore();
        }
        finally { openScope.Close(); }
    }

    protected void OnBeginProcess()
    {
        // Called only after validation has passed and the transaction has begun, so the permission
        // scope is opened only for runs that actually copy.
        openScope.Open(sourceProposal.DefaultTaskPermissionInfo);
    }

    protected virtual void ExecuteCore()
    {
        openScope.Open(sourceProposal);
        openScope.Open(targetProposal);
        DequeBuffer<Task> queue = default;
        DequeBuffer<String> target = default;
        SetBuffer<String> names = new(StringComparer.OrdinalIgnoreCase);

        // Tasks are visited in name order using the source proposal's task-id comparer, which
        // makes the processing order and the error for the first duplicate name deterministic.
        foreach (var task in sourceProposal.Tasks.ItemsToCopy().Where(controller.Include)
            .OrderBy(item => item.Name, sourceProposal.TaskIdSortType.GetSortComparer())) 
        {
            var targetName = controller.GetTargetName(task);
            // Target names are compared case-insensitively. For example, "A1" and "a1" collide and
            // abort before anything is changed. A null target name is allowed and is not recorded.
            if (targetName != null && !names.Put(targetName))
                throw new ProPricerException(string.Format(BOExceptionMessage.CannotCopyTasks_UniquenessViolated, targetName));
            // queue and target are parallel buffers: index i of target holds the destination name
            // for index i of queue.
            queue.Add(task);
            target.Add(targetName);
        }

        if (queue.Count == 0) return;

        // Copying within one proposal must not overwrite a task that is itself being copied. Any
        // selected source whose name is also a target name aborts the whole run.
        if (SameProposal)
        {
            foreach (var task in queue)
            {
                if (names.Contains(task.Name))
                    throw new ProPricerException(
                        string.Format(BOExceptionMessage.CannotCopyTask_UsedAsSource, task.Name));
            }
        }

        // Flags must be computed before the compatibility checks and before any copying, because
        // both read them.
        PrepareInfo();
        EnsureCanProceed();

        // All tasks are written inside one transaction, which is committed only after the loop
        // finishes.
        using var transaction = targetProposal.ParentWorkspace.BeginTransaction();
        var sourceTasks = sourceProposal.Tasks;
        var targetTasks = targetProposal.Tasks;
        OnBeginProcess();
        controller.OnBeginProcess(queue.Count);

        for (var i = 0; i < queue.Count; i++)
        {
            var source = queue[i];
            var name = target[i];
            // A null target name skips the lookup, so a new task is always added for it, provided
            // options.Content allows creation.
            var dest = name != null ? targetTasks.Find(name) : null;
            controller.OnBeginProcess(source);

            try
            {
                if (dest == null)
                {
                    // Without content copying there is nothing to build a new task from, so a
                    // missing destination is an error for this task only. The catch below reports
                    // it and the loop moves on.
                    if (!options.Content)
                        throw new ProPricerException(
                            string.Format(BOExceptionMessage.CannotCopy_NoDestinationTask, name));
                    dest = targetTasks.AddNew(this, new TaskAutoNumbersProvider(Optional.AsOptional(name)));
                    // The name is assigned only if the auto-numbers provider left the new task
                    // unnamed.
                    if (!dest.HasName()) dest.Name = name;
                }
                else
                {
                    // When overwrite is declined the task is skipped, but the finally block still
                    // reports OnEndProcess for it.
                    if (!controller.ShouldOverwrite(dest))
                        continue;
                    dest.BeginEdit(this);
                }

                source.CopyTo(dest, options);
                controller.OnBeforeCommit(dest);
                dest.EndEdit(this);
            }
            catch (Exception ex)
            {
                // A failed task has its pending edit cancelled, so a half-copied destination is
                // not left in edit mode. The exception is then passed to the controller instead of
                // being rethrown here.
                if (dest != null && dest.IsEditing(Client))
                    dest.CancelEdit(this);
                OnException(ex, source);
            }
            finally { controller.OnEndProcess(source); }
        }

        // The controller gets a last hook before the transaction commits everything copied in the
        // loop.
        controller.OnBeforeCommit();
        transaction.Commit();
    }

    protected void PrepareInfo()
    {
        // Same proposal counts as same algorithm even without comparing the values.
        sameAlgorithm = SameProposal || sourceProposal.Algorithm == targetProposal.Algorithm;
        sourceRateTable = sourceProposal.DirectRateTable;
        targetRateTable = targetProposal.DirectRateTable;
        // Burden cost actuals need checking only when copying between proposals with different
        // direct rate tables, and only when the source table exists and is not fully burdened.
        // Every same-proposal copy yields false.
        checkBurdenCostActuals = !SameProposal && targetRateTable != sourceRateTable &&
            sourceRateTable != null && !sourceRateTable.Type.IsFullyBurdened();
        // True when FY factors cannot differ: same proposal, or a source without FY factor
        // support. Otherwise the target must also support them and use the same fiscal year start
        // month offset.
        sameFYFactorParams = SameProposal || !sourceProposal.SupportsFiscalYearFactors() ||
            (targetProposal.SupportsFiscalYearFactors() &&
            sourceProposal.FiscalYearStartMonthOffset == targetProposal.FiscalYearStartMonthOffset);
    }

    protected void EnsureCanProceed()
    {
        // Copying across proposals in different libraries is rejected outright.
        if (!SameProposal && sourceProposal.Library != targetProposal.Library)
        {
            throw new NotSupportedException();
        }

        if (options.Content)
        {
            // Enumerating the map runs GetSummaryFieldDefinitionMap, so missing or incompatible
            // summary fields throw here, before the transaction starts. Entries are keyed by their
            // target definition.
            var map = new KeyedSetBuffer<SummaryFieldDefinition, SummaryFieldDefinitionMapItem>(
                GetSummaryFieldDefinitionMap(), Mappers.Select<SummaryFieldDefinitionMapItem, SummaryFieldDefinition>(x => x.Target));

            // Orders target fields so that a field's BaseField precedes it. Later SetSummaryFields
            // calls then set base fields before the fields that depend on them.
            foreach (var item in Algorithms.DependenceOrder(map.Select(x => x.Target), x => x.BaseField == null ? Iterators.Empty<SummaryFieldDefinition>() : Iterators.Single(x.BaseField)))
            {
                summaryFieldDefinitionMap.Add(map[item]);
            }
        }

        // The remaining checks compare two proposals, so they are skipped when source and target
        // are the same.
        if (SameProposal) return;

        // Rate-dependent options need a target rate table whenever the source has one, the same
        // proposal currency, and every source resource field present by name in the target.
        if (options.AnyRateDependent())
        {
            if (sourceProposal.DirectRateTable != null && targetProposal.DirectRateTable == null)
            {
                throw new BOException(targetProposal,
                    BOExceptionMessage.CannotCopyTasks_TargetNoRateTable);
            }

            if (sourceProposal.Currency != targetProposal.Currency)
            {
                throw new BOException(targetProposal,
                    BOExceptionMessage.CannotCopyTasks_DifferentProposalsCurrency);
            }

            CheckResourceFields();
        }

        // Content or rate-dependent copies carry time-based data. The period unit, timescale unit
        // and fiscal offset must therefore all match exactly.
        if (options.Content || options.AnyRateDependent())
        {
            if (sourceProposal.PeriodUnitInternal != targetProposal.PeriodUnitInternal)
            {
                throw new BOException(targetProposal, BOExceptionMessage.CannotCopyTasks_DifferentProposalsPeriodUnit);
            }

            var sourceTimescale = sourceProposal.TimescaleInfoInternal;
            var targetTimescale = targetProposal.TimescaleInfoInternal;
            if (sourceTimescale.Unit != targetTimescale.Unit)
            {
                throw new BOException(targetProposal, BOExceptionMessage.CannotCopyTasks_DifferentProposalsTimeScale);
            }

            if (sourceTimescale.FiscalOffset != targetTimescale.FiscalOffset)
            {
                throw new BOException(targetProposal, BOExceptionMessage.CannotCopyTasks_DifferentProposalsFiscalOffset);
            }
        }
    }

    public void OnException(Exception e, ICoreObject source)
        => controller.OnException(e, source);

    /// <summary>
    /// Converts a summary field value for the target field's data type. It throws a property error
    /// on the target task when CanConvert rejects the pairing. Text goes through the title table,
    /// number and date are taken directly, and list values are looked up or created.
    /// </summary>
    public SummaryFieldValue Convert(SummaryFieldValue source, Task targetTask, SummaryFieldDefinition targetField)
    {
        var targetFieldDataType = targetField.DataType;
        if (!CanConvert(source.Type, targetFieldDataType))
            throw new BOPropertyException(targetTask, Task.SummaryFieldProperty.GetDescriptor(targetField.Position),
                AssertionMessage.ValueNotFromTheExpectedType);

        return targetField.DataType switch
        {
            SummaryFieldDataType.Text => ConvertToText(source.ToString(), targetField),
            SummaryFieldDataType.Number => source.Number.Value,
            SummaryFieldDataType.Date => source.Date.Value,
            SummaryFieldDataType.List => Find((SummaryFieldStandardValueList)targetField.ValueList, source.ToString()),
            _ => throw new InvalidOperationException()
        };

        // Returns the list's standard value for the key. If the list has none, it adds a new value
        // with that key and, where the source carries one, the source description. An edit failure
        // cancels the new value before rethrowing.
        SummaryFieldStandardValue Find(SummaryFieldStandardValueList list, string key)
        {
            var value = list.Find(key);
            if (value != null) return value;
            value = list.AddNew(this);

            try
            {
                value.Value = key;

                // if the target field is with description candidates, then use the description from the source
                if (source.Type == SummaryFieldValueType.StandardValue)
                {
                    value.Description = source.StandardValue.Description;
                }
                else if (source.Type == SummaryFieldValueType.Title)
                {
                    value.Description = source.Title.Description;
                }

                value.EndEdit(this);
            }
            catch
            {
                value.CancelEdit(this);
                throw;
            }

            return value;
        }
    }

    /// <summary>
    /// A number converts only to a number and a date only to a date. Every other source value type
    /// converts to any text-valued data type.
    /// </summary>
    static Boolean CanConvert(SummaryFieldValueType from, SummaryFieldDataType to)
    {
        if (from == SummaryFieldValueType.Number) return to == SummaryFieldDataType.Number;
        if (from == SummaryFieldValueType.Date) return to == SummaryFieldDataType.Date;
        return to.IsTextValueType();
    }

    /// <summary>
    /// Nothing is copied when the source proposal has no scheduled rate table or the source
    /// component has no scheduled rate. Otherwise the rate is matched in the target's table, and
    /// the discount is copied only when a rate was resolved.
    /// </summary>
    public void SetScheduledRateProperties<T>(T source, T target) where T : IBOComponent, IScheduledRateTarget
    {
        if (SourceProposal.ScheduledRateTable == null) return;
        var rate = source.ScheduledRate;
        if (rate == null) return;
        if (TargetProposal.ScheduledRateTable == null)
        {
            OnMissingTargetScheduledTable(target);
        }
        else
        {
            var resolved = ResolveScheduledRate(target, rate);
            target.ScheduledRate = resolved;
            if (resolved != null) 
                target.Discount = source.Discount;
        }
    }

    /// <summary>
    /// The base version matches by name in the target's scheduled rate table and throws if absent.
    /// Overrides may return null, which is why the caller guards the discount.
    /// </summary>
    internal virtual ScheduledRateTableElement ResolveScheduledRate<T>(T target, ScheduledRateTableElement sourceRate) where T : IBOComponent, IScheduledRateTarget
    {
        var resolved = TargetProposal.ScheduledRateTable.Elements.Find(sourceRate.Name);
        if (resolved == null)
            throw new BOException(target, string.Format(
                BOExceptionMessage.CannotCopyScheduledAssignment_NotFound, sourceRate.Name));
        return resolved;
    }

    /// <summary>
    /// The base version treats a missing target scheduled table as an error. Overrides can choose
    /// other handling.
    /// </summary>
    internal virtual void OnMissingTargetScheduledTable<T>(T target) where T : IBOComponent, IScheduledRateTarget
    {
        throw new BOException(target, BOExceptionMessage.CannotCopyScheduledAssignment_NoTable);
    }

    internal static void EnsureCompatiblePeriods(TimePeriod targetTaskPeriod,
        TimePeriod sourcePeriod, IBOComponent target)
    {
        // An undefined source period always passes. A defined one must lie wholly inside the
        // target task's period.
        if (sourcePeriod.IsDefined && !targetTaskPeriod.Includes(sourcePeriod))
            throw new BOException(target,
                BOExceptionMessage.CannotCopy_PeriodOutsideTargetTask);
    }

    /// <summary>
    /// Appends an increasing counter starting at 1 until isUnique accepts the result, so the bare
    /// name is never returned. For example, "Task" gives "Task1", or "Task2" if "Task1" is taken.
    /// </summary>
    internal static String GetUniqueName(String name, Func<string, bool> isUnique, int maxLen = 255)
    {
        var counter = 1;
        while (true)
        {
            var suffix = counter.ToString(CultureInfo.InvariantCulture);
            // Keeps the result within maxLen by trimming the base. With maxLen 5, "Tasks" plus "1"
            // becomes "Task1". At counter 10 the base is trimmed again to "Tas" to give "Tas10".
            // The trim persists for later iterations.
            if (name.Length + suffix.Length > maxLen)
                name = name.Substring(0, maxLen - suffix.Length);
            var newName = name + suffix;
            if (isUnique(newName)) return newName;
            ++counter;
        }
    }

    /// <summary>
    /// Lazy sequence. The same proposal maps every field to itself. Otherwise each source field is
    /// paired with the target field of the same name, and CheckSummaryField runs on each pair while
    /// the sequence is enumerated.
    /// </summary>
    protected virtual IEnumerable<SummaryFieldDefinitionMapItem> GetSummaryFieldDefinitionMap()
    {
        if (SameProposal)
        {
            foreach (var field in sourceProposal.summaryFieldDefinitions.items)
                yield return new SummaryFieldDefinitionMapItem { Source = field, Target = field };
            yield break;
        }

        var targetDefinitions = targetProposal.SummaryFieldDefinitions;
        foreach (var source in sourceProposal.SummaryFieldDefinitions.items)
        {
            var target = targetDefinitions.Find(source.Name);
            CheckSummaryField(target, source);
            yield return new SummaryFieldDefinitionMapItem { Target = target, Source = source };
        }
    }

    internal virtual void CheckSummaryField(SummaryFieldDefinition targetField, SummaryFieldDefinition sourceField)
    {
        if (targetField == null)
        {
            throw new BOException(targetProposal, string.Format(
                BOExceptionMessage.CannotCopyProposal_MissingSummaryField, sourceField.Name));
        }

        if (!IsCompatible(sourceField.DataType, targetField.DataType))
        {
            throw new BOException(targetProposal, string.Format(
                BOExceptionMessage.CannotCopyProposal_SummaryFieldsNotCompatible, sourceField.Name));
        }
    }

    /// <summary>
    /// A non-text source needs exactly the same target type. A text-valued source accepts any
    /// text-valued target. This matches what CanConvert later allows for values.
    /// </summary>
    internal static Boolean IsCompatible(SummaryFieldDataType sourceType, SummaryFieldDataType targetType)
        => !sourceType.IsTextValueType() ? sourceType == targetType : targetType.IsTextValueType();

    /// <summary>
    /// Checks only that each source resource field has a target field with the same name. Data
    /// types are compared later, per value, in the resource-field Convert.
    /// </summary>
    void CheckResourceFields()
    {
        var targetFields = targetProposal.ResourceFieldDefinitions;
        foreach (var sourceField in sourceProposal.ResourceFieldDefinitions.items)
        {
            if (targetFields.Find(sourceField.Name) == null)
            {
                throw new BOException(targetProposal, string.Format(
                    BOExceptionMessage.CannotCopyProposal_MissingResourceField, sourceField.Name));
            }
        }
    }

    /// <summary>
    /// Text prefers a matching title from the target field's title table when one exists. Otherwise
    /// the plain text becomes the value.
    /// </summary>
    static SummaryFieldValue ConvertToText(String sourceValue, SummaryFieldDefinition targetField)
    {
        var table = targetField.TitleTable;
        if (table != null)
        {
            var title = table.Elements.Find(sourceValue);
            if (title != null) return (SummaryFieldValue)title;
        }
        return sourceValue;
    }

    /// <summary>
    /// Each property is assigned only when it differs, which avoids needless setter work on the
    /// target. The rate type is compared after the resource and rate band have been assigned, so it
    /// sees the target as changed by those assignments.
    /// </summary>
    public void TrySetInfoProperties(ResourceAssignmentInfo source, ResourceAssignmentInfo target, Boolean validateCurrency = true)
    {
        TrySetResource(source, target);

        var rb = source.GetRateBandCore();
        if (rb != target.GetRateBandCore())
            target.RateBand = rb;

        if (target.RateType != source.RateType)
            throw new BOException(target, BOExceptionMessage.CannotCopyResourceInfo_IncompatibleRateType);

        var bp = source.GetBurdenPoolCore();
        if (bp != target.GetBurdenPoolCore())
            target.BurdenPool = bp;

        // Work schedule and rate modifier are copied only when the source supports work schedules.
        if (source.IsWorkScheduleSupported())
        {
            var ws = source.GetWorkSchedule();
            if (ws != target.GetWorkSchedule())
                target.WorkSchedule = ws;

            if (source.GetRateModifier() != target.GetRateModifier())
                target.RateModifier = source.RateModifier;
        }

        // The currency check can be turned off by callers that validate currency themselves.
        if (validateCurrency)
            EnsureValidTargetCurrency(target, source.GetActualCurrency());
    }

    /// <summary>
    /// Both TrySetResource and SetResource share ResolveResource and differ only in how the
    /// resolved resource is written: through the Resource property or through SetResourceCore.
    /// </summary>
    void TrySetResource(ResourceAssignmentInfo source, ResourceAssignmentInfo target)
    {
        if (ResolveResource(source, target, out var resource))
            target.Resource = resource;
    }

    public void SetResource(ResourceAssignmentInfo source, ResourceAssignmentInfo target)
    {
        if (ResolveResource(source, target, out var resource))
            target.SetResourceCore(resource);
    }

    /// <summary>
    /// Returns false when nothing needs assigning because the resources are already equal. It
    /// returns true with null when the source has no resource, which clears the target. Within one
    /// proposal the resource is reused. Across proposals a labor category is matched by name and
    /// must exist, while other resource kinds are reused as they are.
    /// </summary>
    bool ResolveResource(ResourceAssignmentInfo source, ResourceAssignmentInfo target, out IBaseResource targetResource)
    {
        var sourceResource = source.GetResourceCore();
        target.GetResourceCore();
        targetResource = null;
        if (sourceResource == target.GetResourceCore())
            return false;
        if (sourceResource == null)
            return true;

        if (SameProposal)
        {
            targetResource = sourceResource;
        }
        else if (sourceResource is LaborCategory sourceCategory)
        {
            targetResource = targetProposal.LaborCategories.Find(sourceCategory.Name);
            if (targetResource == null)
            {
                throw new BOException(target, string.Format(
                    BOExceptionMessage.CannotCopyResourceInfo_NoTargetLaborCategory, sourceCategory.Name));
            }
        }
        else
        {
            targetResource = sourceResource;
        }
        return true;
    }

    /// <summary>
    /// Amounts can be copied only when the rate type and actual currency are identical on both
    /// sides.
    /// </summary>
    public void EnsureCompatibleAmounts(ResourceAssignmentInfo source, ResourceAssignmentInfo target)
    {
        if (target.RateType != source.RateType)
            throw new BOException(target, BOExceptionMessage.CannotCopyResourceInfo_IncompatibleRateType);

        if (target.GetActualCurrency() != source.GetActualCurrency())
            throw new BOException(target, "Source and target resources have different currencies.");
    }

    public void EnsureValidTargetCurrency(IBOComponent target, Currency value)
    {
        // A null currency is accepted. A multi-currency target must support the value. A
        // single-currency target accepts only its own proposal currency.
        if (value == null) return;

        if (targetProposal.UseMultiCurrency)
        {
            if (targetProposal.Supports(value))
                return;

            throw new BOException(target, BOPropertyExceptionMessage.Currency_NotInProposalExchangeRateTable);
        }

        if (value != targetProposal.Currency)
            throw new BOException(target, BOExceptionMessage.Currency_CannotBeSetInSingleCurrencyProposal);
    }

    /// <summary>
    /// Skipped when the source has no resource. Each source resource field is written to the target
    /// field of the same name. This relies on that field existing, which CheckResourceFields
    /// verifies for rate-dependent copies between proposals.
    /// </summary>
    public void SetProposalFields(ResourceAssignmentInfo source, ResourceAssignmentInfo target)
    {
        if (source.Resource == null) return;
        foreach (var sourceField in sourceProposal.ResourceFieldDefinitions.items)
        {
            var targetField = targetProposal.ResourceFieldDefinitions.Find(sourceField.Name).Value();
            var position = targetField.Position;
            target.SetFieldCore(position, Convert(source.GetFieldCore(sourceField.Position),
                target.Owner, targetField, index => ResourceAssignmentInfo.PrpResourceFieldProperty.GetDescriptor(index)));
        }
    }

    /// <summary>
    /// Maps a resource field standard value into the target field's value list. Null maps to null,
    /// and differing data types throw a property error.
    /// </summary>
    public IResourceFieldStandardValue Convert(
        IResourceFieldStandardValue sourceValue, IBOComponent targetComponent,
        IResourceFieldDefinition targetField, Func<int, IBOPropertyDescriptor> targetProperty)
    {
        if (sourceValue == null) return null;

        var sourceType = sourceValue.Parent.DataType;
        var targetType = targetField.DataType;

        if (sourceType != targetType)
            throw new BOPropertyException(targetComponent, targetProperty(targetField.Position));

        // try find an existing value via its text or numeric value
        var match = targetType == ResourceFieldDataType.Text
            ? targetField.ValueList.Find(sourceValue.TextValue)
            : targetField.ValueList.Find(sourceValue.NumericValue);

        // no match = create new value
        if (match == null)
        {
            match = targetField.ValueList.AddNew(this);
            try
            {
                match.Value = sourceValue.Value;

                // valid test for numeric field and value failed to keep it's numeric equivalent
                if (sourceType == ResourceFieldDataType.Number && match.NumericValue != sourceValue.NumericValue)
                {
                    // After assignment the new value's numeric form must still equal the source's.
                    // Otherwise the copy would silently change the number, so it is rejected and
                    // the new value cancelled.
                    throw new BOPropertyException(targetComponent, targetProperty(targetField.Position));
                }

                match.Description = sourceValue.Description;
                match.EndEdit(this);
            }
            catch
            {
                match.CancelEdit(this);
                throw;
            }
        }

        return match;
    }

    /// <summary>
    /// Defaults for the base operation: periods are not combined, elements are not appended,
    /// amounts are spread with factor 1, target element names are used unchanged and actuals are
    /// kept. Derived operations override these.
    /// </summary>
    internal virtual Boolean CombinePeriods => false;
    internal virtual Boolean AppendElements => false;
    internal virtual Double SpreadFactor => 1;

    internal virtual String GetTargetElementNameCore(String targetName, Func<String, Boolean> isUnique) => targetName;

    internal virtual Boolean KeepActuals => true;

    internal void SetSummaryFields(Task source, Task target)
    {
        // The map is empty unless options.Content was set, so in that case no summary fields are
        // written. Otherwise fields are set in dependence order.
        foreach (var d in summaryFieldDefinitionMap)
        {
            SetSummaryFieldValue(target, d.Source, d.Target, source.SummaryFields[d.Source]);
        }
    }

    internal virtual void SetSummaryFieldValue(Task target, SummaryFieldDefinition sourceDefinition,
        SummaryFieldDefinition targetDefinition, SummaryFieldValue? value)
    {
        // A null source value clears the target field. Any other value goes through Convert and
        // can throw on an incompatible type.
        target.SummaryFields[targetDefinition] = value.HasValue
            ? Convert(value.Value, target, targetDefinition)
            : (SummaryFieldValue?)null;
    }

    internal void OnDuplicateAdded(ICoreObject source, ICoreObject target)
    {
        controller.OnDuplicateAdded(source, target);
    }

    internal TaskCopyResourceDuplicateOption ResolveResourceDuplicateOption(ResourceAssignment target)
    {
        // Content copies always overwrite duplicates. Otherwise a configured Prompt is resolved by
        // the controller, and the answer must be a defined option other than Prompt.
        if (options.Content)
            return TaskCopyResourceDuplicateOption.Overwrite;

        if (options.ResourceDuplicateOption == TaskCopyResourceDuplicateOption.Prompt)
        {
            var answer = controller.PromptForResourceDuplicateOption(target);
            if (!Enum.IsDefined(typeof(TaskCopyResourceDuplicateOption), answer))
                throw new InvalidCastException();
            if (answer == TaskCopyResourceDuplicateOption.Prompt)
                throw new InvalidOperationException();
            return answer;
        }

        return options.ResourceDuplicateOption;
    }

    /// <summary>
    /// Non-discrete spreads hold a single amount, which is flipped. Discrete spreads flip each
    /// period amount instead.
    /// </summary>
    internal static void Negate(ref SpreadData target)
    {
        if (!target.Method.IsDiscrete())
        {
            target.Amount = -target.Amount;
            return;
        }

        Negate(ref target.Periods.Items);
    }

    static void Negate(ref DequeBuffer<SpreadData.Period> target)
    {
        for (var i = 0; i < target.Count; i++)
        {
            var value = target[i];
            // Zero amounts are skipped. Changed elements are written back through the indexer,
            // because the loop edits a local copy.
            if (value.Amount == 0) continue;
            value.Amount = -value.Amount;
            target[i] = value;
        }
    }

    internal static void Negate(ref DequeBuffer<CostActual> target)
    {
        for (var i = 0; i < target.Count; i++)
        {
            var value = target[i];
            if (value.Amount == 0) continue;
            value.Amount = -value.Amount;
            target[i] = value;
        }
    }

    /// <summary>
    /// Clears the actual flag on every period, writing back only the entries that were marked.
    /// </summary>
    internal static void ClearActuals(ref DequeBuffer<SpreadData.Period> target)
    {
        for (var i = 0; i < target.Count; i++)
        {
            var value = target[i];
            if (!value.IsActual) continue;
            value.IsActual = false;
            target[i] = value;
        }
    }

    internal static void Adjust(ref SpreadData target, TimePeriod constrainingPeriod,
        TimescaleInfo timescale)
    {
        // The spread period is expressed in the constraining period's unit before intersecting.
        var spreadPeriod = target.SpreadPeriod.GetContent(constrainingPeriod.Unit);
        var resolved = spreadPeriod.Intersect(constrainingPeriod);
        if (target.Method.IsDiscrete())
        {
            // For discrete spreads, an open start or end stays open even if the intersection gave
            // it a value. The individual periods are then trimmed.
            if (!spreadPeriod.HasStart)
                resolved.Start = null;
            if (!spreadPeriod.HasEnd)
                resolved.End = null;
            target.SpreadPeriod.SetContent(resolved);
            Adjust(ref target.Periods.Items, constrainingPeriod, timescale);
        }
        else
        {
            // A non-discrete spread that already fits is left alone. If it does not overlap the
            // constraint at all, the whole spread is reset to no method with no curve, period,
            // amount or precision.
            if (spreadPeriod == resolved) return;
            if (resolved.IsDefined)
            {
                target.SpreadPeriod.SetContent(resolved);
            }
            else
            {
                target.Method = SpreadMethod.None;
                target.CurveId = null;
                target.SpreadPeriod.End = target.SpreadPeriod.Start = null;
                target.Amount = null;
                target.Precision = null;
            }
        }
    }

    internal static Boolean Adjust(ref DequeBuffer<SpreadData.Period> target, TimePeriod constrainingPeriod,
        TimescaleInfo timescale)
    {
        // The constraint and each entry are converted through the timescale, so inclusion is
        // tested in the same units.
        constrainingPeriod = timescale.Convert(constrainingPeriod);

        var initialCount = target.Count;
        // Entries are removed while walking backwards so that a removal does not shift indices
        // still to be visited. The result is true when anything was removed.
        for (var i = initialCount - 1; i >= 0; i--)
        {
            var date = timescale.Convert(target[i].Date);
            if (!constrainingPeriod.Includes(date))
                target.RemoveAt(i);
        }
        return initialCount != target.Count;
    }

    internal static Boolean Adjust(ref DequeBuffer<CostActual> target, TimePeriod constrainingPeriod,
        TimescaleInfo timescale)
    {
        constrainingPeriod = timescale.Convert(constrainingPeriod);

        var initialCount = target.Count;
        for (var i = initialCount - 1; i >= 0; i--)
        {
            var date = timescale.Convert(target[i].Period);
            if (!constrainingPeriod.Includes(date))
                target.RemoveAt(i);
        }
        return initialCount != target.Count;
    }

    /// <summary>
    /// Hands the requested name to AddNew when a destination task is created.
    /// </summary>
    protected sealed class TaskAutoNumbersProvider(Optional<String> name) : ITaskAutoNumbersProvider
    {
        readonly Optional<String> Name = name;

        public Optional<String> GetName() => Name;
    }

    /// <summary>
    /// One source/target summary field definition pair. In a same-proposal copy both members hold
    /// the same definition.
    /// </summary>
    protected struct SummaryFieldDefinitionMapItem
    {
        public SummaryFieldDefinition Target;
        public SummaryFieldDefinition Source;
    }
}
