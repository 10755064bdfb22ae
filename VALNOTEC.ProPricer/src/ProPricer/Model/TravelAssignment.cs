/*
 * Models one travel entry of a task in a pricing proposal: a destination, a number of people and
 * days, a trip spread over time, and one expense per travel expense definition. Each expense
 * derives its quantity, rate and cost from those inputs, from manager settings and from the
 * proposal's travel rate table. TravelAssignment keeps its working values in a data buffer edited
 * through an edit context, and property descriptors route most public reads and writes through
 * that buffer, adding side effects such as quantity resets, currency conversion or destination
 * relinking. Expenses store their persistent values in per-definition entries of the parent buffer
 * and inherit resource info from the parent. Each expense builds its units spread by multiplying
 * the assignment's trip spread with cost factors from a lazily built CalcState. Validation rules
 * check the assignment and every expense, and copy, currency change, reference resolution and flex
 * shift are exposed through interfaces.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using VALNOTEC.Core;
using VALNOTEC.Core.Collections;
using VALNOTEC.ProPricer.General;

namespace VALNOTEC.ProPricer.Model
{
    using Core;
    using Core.DataBuffers;
    using Core.EditContexts;
    using Core.EntityModels;
    using Core.Managers;
    using Data;
    using Data.Core;
    using Data.Core.DTO;
    using General;
    using General.Rules;
    using Handlers;
    using Operations;
    using Replication;

    /// <summary>
    /// Business object for one travel entry under a Task. dataBuffer holds the working values, and
    /// editContext.OriginalDataBuffer holds the values the edit started from, which
    /// UpdateModificationFlags compares against. Trips, TripCost and TotalCost are not stored:
    /// their descriptors compute them on every read from the spread and the expenses.
    /// </summary>
    [BODescriptorType(typeof(TravelAssignment.Descriptor))]
    public sealed class TravelAssignment : UniqueNamedEntity<Task, TravelAssignmentCollection, TravelAssignment, TravelAssignmentData, TravelAssignmentDataBuffer, BOSpreadEditContext<TravelAssignmentDataBuffer>>.BMObject, ITaskInfoProvider, INameProvider, ISpreadContainer, IResourceAssignmentInfoContainer, IResourceAssignmentSource, ICurrencyProvider, IFlexShiftTarget, ICopyProcessor<TravelAssignment, CopyOptions>, ICopyable<TravelAssignment>, IProposalCurrencyChangeTarget, ILibraryReferenceContainer
    {
        #region Children

        /// <summary>
        /// One Expense per travel expense definition of the manager. The collection is created in
        /// OnPreInitialize and kept in step with user-defined definitions by the
        /// OnUserDefinedExpense methods, which add or remove single entries.
        /// </summary>
        internal ExpenseCollection expenses;

        #endregion  // Children

        #region Construction

        private TravelAssignment()
        {
        }

        #endregion // Construction

        #region Properties

        /// <summary>
        /// The parent collection's manager, cast to the travel manager type, supplies the
        /// days-per-week and days-per-month values, the rate and quantity tier switches, the
        /// people-per-car count, the per-diem factors and the quantity formulas used by the
        /// calculations below.
        /// </summary>
        internal TravelAssignmentManager Manager => (TravelAssignmentManager)parentCollection.Manager;

        #endregion // Properties

        #region Model Operations

        protected override void OnInitializeNew()
        {
            base.OnInitializeNew();
            // A new assignment starts with one person for one day, so formulas based on people or
            // days give non-zero quantities before the user enters anything.
            dataBuffer.Days = 1d;
            dataBuffer.People = 1;
            Spread.InitializeNew();
        }

        internal override void OnAttached()
        {
            // Expenses are registered with the owning task's resource assignment list before the
            // base attach runs. OnDetached mirrors this by removing them before the base detach.
            expenses.OnParentAttached();
            base.OnAttached();
        }

        internal override void OnDetached()
        {
            expenses.OnParentDetached();
            base.OnDetached();
        }

        #endregion //  Model Operations

        #region Behavior

        protected override void OnChanged()
        {
            // Spread periods are invalidated unless an edit is in progress that owns a spread edit
            // context. In that case the pending spread edit is left untouched until
            // OnEditCommiting applies it.
            if (!IsEditing() || editContext.SpreadEditContext == null)
                Spread.InvalidatePeriods();

            // Each expense is notified because its quantities and costs depend on People, Days and
            // the trip spread held by this assignment.
            foreach (Expense expense in expenses.items)
                expense.OnParentChanged();

            base.OnChanged();
        }

        /// <summary>
        /// Opens a bulk expense update by bumping contentVersion and raising ContentChanging. It
        /// must be paired with EndUpdateExpenses, which clears the flag again.
        /// </summary>
        private void BeginUpdateExpenses()
        {
            ++contentVersion;
            SetStateFlags(StateFlags.ContentChanging, true);
        }

        private void EndUpdateExpenses()
        {
            // Calls the base OnChanged directly and skips this class's override, so spread periods
            // are not invalidated and the full expense list is not re-notified. Only the work done
            // between Begin and End reaches the expenses.
            base.OnChanged();
            SetStateFlags(StateFlags.ContentChanging, false);
        }

        /// <summary>
        /// Runs when manager-level travel settings change. Every expense is refreshed because
        /// rental car tiers, per-diem factors and quantity formulas all come from the manager.
        /// </summary>
        internal void OnSettingsChanged()
        {
            BeginUpdateExpenses();
            foreach (Expense expense in expenses.items)
                expense.OnSettingsChanged();

            EndUpdateExpenses();
        }

        /// <summary>
        /// A new user-defined definition gets its own Expense, which is also attached to the task's
        /// resource assignments, all inside one Begin/End bracket.
        /// </summary>
        internal void OnUserDefinedExpenseAttached(TravelExpenseDefinition source)
        {
            BeginUpdateExpenses();
            expenses.OnUserDefinedExpenseAttached(source);
            EndUpdateExpenses();
        }

        /// <summary>
        /// The matching Expense is detached from the task and disposed. A definition with no
        /// expense here is ignored by the collection.
        /// </summary>
        internal void OnUserDefinedExpenseDetached(TravelExpenseDefinition source)
        {
            BeginUpdateExpenses();
            expenses.OnUserDefinedExpenseDetached(source);
            EndUpdateExpenses();
        }

        /// <summary>
        /// Only the expense for this definition is refreshed, because a changed formula affects
        /// CalcQuantity for that definition alone.
        /// </summary>
        internal void OnUserDefinedExpenseQtyFormulaChanged(TravelExpenseDefinition source)
        {
            BeginUpdateExpenses();
            expenses.OnUserDefinedExpenseQtyFormulaChanged(source);
            EndUpdateExpenses();
        }

        protected override void OnEditCommiting()
        {
            // Pending spread edits are applied before the base commit, so the committed buffer
            // carries the final trip distribution.
            Spread.ApplySpreadCore(false);
            base.OnEditCommiting();
        }

        #endregion // Behavior

        #region Datafields

        protected override void OnPreInitialize()
        {
            base.OnPreInitialize();
            // The collection is built after the base pre-initialization, and its constructor
            // creates one Expense for each current definition.
            expenses = new ExpenseCollection(this);
        }

        #region DataFlags

        /// <summary>
        /// Maps the assignment's data groups to core flags. Expense data travels under Detail, and
        /// All combines every group, including Master.
        /// </summary>
        internal sealed class DataFlags : BusinessEntity.DataFlags
        {
            public const CoreDataFlags ResourceFields = CoreDataFlags.ResourceFields;
            public const CoreDataFlags ResourceAssignmentFields = CoreDataFlags.PrpResourceFields;
            public const CoreDataFlags SpreadInfo = CoreDataFlags.SpreadInfo;
            public const CoreDataFlags Distribution = CoreDataFlags.Distribution;
            public const CoreDataFlags Expenses = CoreDataFlags.Detail;

            internal const CoreDataFlags All =
                Master |
                ResourceFields |
                ResourceAssignmentFields |
                SpreadInfo |
                Expenses |
                Distribution;
        }

        #endregion // DataFlags

        #region Content

        /// <summary>
        /// Loads from a DTO, reading each group only when its flag is set in the source. Resource
        /// info and the spread receive the flags themselves and pick their own parts.
        /// </summary>
        protected override void UpdateContent(TravelAssignmentData source)
        {
            TravelAssignmentDataBuffer dataBuffer = this.dataBuffer;
            BOStandardDataBuffer.UpdateContent(dataBuffer, source);
            dataBuffer.ResourceAssignmentInfo.UpdateContent(source.ResourceAssignmentInfo, source.DataFlags);

            if (source.GetDataFlags(CoreDataFlags.Master))
            {
                // A travel id is resolved against the library's Travels collection. A null id
                // clears the link, which leaves the assignment with a free-text destination.
                dataBuffer.Travel = source.TravelId != null ? this.GetLibrary().Travels.Resolve((EntityId)source.TravelId) : null;
                dataBuffer.DestName = source.DestName;
                dataBuffer.DestDescr = source.DestDescr;
                dataBuffer.Comments = source.Comments;
                dataBuffer.People = source.People;
                dataBuffer.Days = source.Days;
            }

            Spread.UpdateContent(source.Spread, source.DataFlags);

            // Expense values are only read when the Detail flag is set. Otherwise the existing
            // expense entries stay as they are.
            if (source.GetDataFlags(CoreDataFlags.Detail))
                this.dataBuffer.UpdateExpenseContent(source);
        }

        /// <summary>
        /// Mirror of UpdateContent that writes into the DTO, with each group gated by the target's
        /// flags.
        /// </summary>
        protected override void PushContent(TravelAssignmentData target)
        {
            BOStandardDataBuffer.PushContent(this.dataBuffer, target);

            if (target.dataFlags[CoreDataFlags.Master])
            {
                // TravelId is only written when a destination is linked. An unlinked assignment
                // leaves the target's TravelId as it was.
                if (dataBuffer.Travel != null)
                    target.TravelId = dataBuffer.Travel.Id;

                target.DestName = dataBuffer.DestName;
                target.DestDescr = dataBuffer.DestDescr;
                target.Comments = dataBuffer.Comments;
                target.People = dataBuffer.People;
                target.Days = dataBuffer.Days;
            }

            dataBuffer.ResourceAssignmentInfo.PushContent(
                ref target.ResourceAssignmentInfo, target.DataFlags);

            Spread.PushContent(ref target.Spread, target.DataFlags);

            if (target.dataFlags[CoreDataFlags.Detail])
                dataBuffer.PushExpenseContent(target);
        }

        #endregion // Content

        #region ModificationFlags

        /// <summary>
        /// Equality for the Master group, which feeds the Master modification flag. Travel is
        /// compared by identity and the text and number fields by value. Resource assignment info
        /// is included here as well as in its own flag groups.
        /// </summary>
        private static bool MasterDataEquals(TravelAssignmentDataBuffer x, TravelAssignmentDataBuffer y)
        {
            return BOStandardDataBuffer.Equals(x, y) &&
                ReferenceEquals(x.Travel, y.Travel) &&
                x.DestName == y.DestName &&
                x.DestDescr == y.DestDescr &&
                x.Comments == y.Comments &&
                x.Days == y.Days &&
                x.People == y.People &&
                x.ResourceAssignmentInfo.DataEquals(y.ResourceAssignmentInfo);
        }

        private static bool ExpenseDataEquals(TravelAssignmentDataBuffer x, TravelAssignmentDataBuffer y)
        {
            return x.ExpenseDataEquals(y);
        }

        /// <summary>
        /// Sets one modification flag per data group by comparing the working buffer with the edit
        /// context's original buffer. Any group that differs from its original is marked modified,
        /// and a group that was changed and then changed back is cleared again.
        /// </summary>
        protected override void UpdateModificationFlags()
        {
            var editContext = this.editContext;
            editContext.SetModificationFlags(
                CoreDataFlags.Master, !MasterDataEquals(dataBuffer, editContext.OriginalDataBuffer));
            editContext.SetModificationFlags(
                CoreDataFlags.ResourceFields, !dataBuffer.ResourceAssignmentInfo.ResourceFields.Equals(editContext.OriginalDataBuffer.ResourceAssignmentInfo.ResourceFields));
            editContext.SetModificationFlags(
                CoreDataFlags.PrpResourceFields, !dataBuffer.ResourceAssignmentInfo.Fields.Equals(editContext.OriginalDataBuffer.ResourceAssignmentInfo.Fields));
            editContext.SetModificationFlags(
                CoreDataFlags.SpreadInfo, !dataBuffer.Spread.MasterDataEquals(editContext.OriginalDataBuffer.Spread));
            editContext.SetModificationFlags(
                CoreDataFlags.Distribution, !dataBuffer.Spread.DistributionDataEquals(editContext.OriginalDataBuffer.Spread));
            editContext.SetModificationFlags(
                CoreDataFlags.Detail, !ExpenseDataEquals(dataBuffer, editContext.OriginalDataBuffer));
        }

        #endregion // ModificationFlags

        #endregion // Datafields

        #region Rules

        protected override BOValidationRule[] GetValidationRules()
        {
            // All instances share the static rules array.
            return rules;
        }

        #region Nested Types

        /// <summary>
        /// Requires a destination of either kind. The rule passes when a free-text name or a linked
        /// library travel exists. Otherwise both properties are reported, so the error shows on
        /// whichever field the user looks at.
        /// </summary>
        public sealed class RequiredDestinationRule : BOValidationRule
        {
            internal RequiredDestinationRule()
            {
            }

            #region Dependencies

            protected override bool CoreIsDependentOf(BOPropertyId propertyId)
            {
                return propertyId.IsAnyOf(PropertyIds.Destination, PropertyIds.DestinationName);
        }

            #endregion // Dependencies

            #region Validation

            internal override bool Validate(BusinessObject component, ref BOValidationRuleError errorInfo)
            {
                var source = (TravelAssignment)component;
                // DestinationName returns the linked travel's name when one is set, so a linked
                // destination usually passes through the first test as well.
                if (source.DestinationName != string.Empty || source.Destination != null)
                    return true;

                errorInfo.InvalidProperties.Add(PropertyIds.Destination, BOPropertyDescription.Destination);
                errorInfo.InvalidProperties.Add(PropertyIds.DestinationName, BOPropertyDescription.DestinationName);
                errorInfo.Message = ExceptionMessage.Format(Core.BOPropertyExceptionMessage.ValueRequired);
                return false;
            }

            #endregion // Validation
        }

        /// <summary>
        /// Requires a resource somewhere. A resource on the assignment satisfies every expense at
        /// once. Without one, each expense whose own info has no resource is reported against that
        /// expense, and the rule fails only if at least one report was added.
        /// </summary>
        public sealed class RequiredResourceRule : BOValidationRule
        {
            internal RequiredResourceRule()
            {
            }

            #region Dependencies

            protected override bool CoreIsDependentOf(BOPropertyId propertyId)
            {
                return propertyId.IsAnyOf(PropertyIds.Resource);
            }

            #endregion // Dependencies

            #region Validation

            internal override bool Validate(BusinessObject component, ref BOValidationRuleError errorInfo)
            {
                var source = (TravelAssignment)component;
                if (source.ResourceAssignmentInfo.Resource != null)
                    return true;

                foreach (var expense in source.Expenses.items)
                {
                    if (expense.ResourceAssignmentInfo.Resource == null)
                        errorInfo.InvalidProperties.Add(PropertyIds.Resource, BOPropertyDescription.Resource, null, expense);
                }

                if (errorInfo.InvalidProperties.Count == 0)
                    return true;

                errorInfo.Message = ExceptionMessage.Format(Core.BOExceptionMessage.ResourceRequired);
                return false;
            }

            #endregion // Validation
        }

        /// <summary>
        /// Checks the assignment's resource and each expense's resource against the proposal's
        /// resource rules. The loop does not stop at the first failure, so every failing item is
        /// added to errorInfo.
        /// </summary>
        public sealed class ResourceRule : BOValidationRule
        {
            internal ResourceRule()
            {
            }

            #region Dependencies

            protected override bool CoreIsDependentOf(BOPropertyId propertyId)
            {
                return propertyId.IsAnyOf(PropertyIds.Resource, PropertyIds.RateBand);
            }

            #endregion // Dependencies

            #region Validation

            internal override bool Validate(BusinessObject component, ref BOValidationRuleError errorInfo)
            {
                var source = (TravelAssignment)component;
                // Rate bands only matter when the proposal has an actual band rate table. This
                // flag is computed once and applied to the assignment and to all expenses.
                bool supportsRateBand = source.ParentProposal.ActualBandRateTable != null;
                bool result = Validate(source, supportsRateBand, ref errorInfo);
                foreach (var expense in source.Expenses.items)
                {
                    if (!Validate(expense, supportsRateBand, ref errorInfo))
                        result = false;
                }

                return result;
            }

            private static bool Validate<TSource>(
                TSource source, bool supportsRateBand, ref BOValidationRuleError errorInfo)
                where TSource : CoreObject, IResourceAssignmentInfoContainer
            {
                var resourceInfo = source.ResourceAssignmentInfo;
                var resource = resourceInfo.GetResource() as Resource;
                // Items whose resource is missing, or is not a Resource, pass here.
                // RequiredResourceRule is the rule that deals with missing resources.
                if (resource == null)
                    return true;

                // The band is flagged for reset when the proposal has no band rate table or no
                // band is chosen, and BOProposalResourceRule receives that flag.
                bool resetBand = !supportsRateBand || resourceInfo.GetRateBand() == null;
                string errorMessage;
                if (BOProposalResourceRule.Validate(resourceInfo, resource, resetBand, out errorMessage))
                    return true;

                errorInfo.InvalidProperties.Add(
                    PropertyIds.Resource, BOPropertyDescription.Resource, resource, source, errorMessage);

                return false;
            }

            #endregion // Validation
        }

        /// <summary>
        /// Runs the resource info map check on the assignment's own resource info only. Expenses
        /// are checked by ExpenseResourceInfoMapRule.
        /// </summary>
        public sealed class DefaultResourceInfoMapRule : BOResourceInfoMapRule
        {
            internal DefaultResourceInfoMapRule()
            {
            }

            private protected override bool Validate(BusinessObject component, ResourceInfoMap info, ref BOValidationRuleError errorInfo)
            {
                var source = (TravelAssignment)component;
                return Validate(source.ResourceAssignmentInfo, info, ref errorInfo, source);
            }
        }

        public sealed class ExpenseResourceInfoMapRule : BOResourceInfoMapRule
        {
            internal ExpenseResourceInfoMapRule()
            {
            }

            #region Dependencies

            protected override bool CoreIsIndependentOf(BOValidationRule other)
            {
                // Reports no dependency on DefaultResourceInfoMapRule, even though both rules read
                // the same resource info map.
                return other is DefaultResourceInfoMapRule;
            }

            #endregion // Dependencies

            #region Validation

            /// <summary>
            /// Checks each expense's resource info against the map, reporting against the expense.
            /// Every expense is visited so that all failures are collected.
            /// </summary>
            private protected override bool Validate(BusinessObject component, ResourceInfoMap info, ref BOValidationRuleError errorInfo)
            {
                var source = (TravelAssignment)component;
                var result = true;
                foreach (var expense in source.Expenses.items)
                {
                    if (!Validate(expense.ResourceAssignmentInfo, info, ref errorInfo, expense))
                        result = false;
                }

                return result;
            }

            #endregion // Validation
        }

        /// <summary>
        /// Checks rate bands only when the proposal has an actual band rate table. The assignment
        /// is checked first and then each expense. An expense's GetRateBand falls back to the
        /// assignment's band when the expense has none of its own.
        /// </summary>
        public sealed class RateBandRule : BOValidationRule
        {
            internal RateBandRule()
            {
            }

            #region Dependencies

            protected override bool CoreIsDependentOf(BOPropertyId propertyId)
            {
                return propertyId.IsAnyOf(PropertyIds.RateBand);
            }

            #endregion // Dependencies

            #region Validation

            internal override bool Validate(BusinessObject component, ref BOValidationRuleError errorInfo)
            {
                var source = (TravelAssignment)component;
                if (source.ParentProposal.ActualBandRateTable == null)
                    return true;

                bool result = Validate(source, ref errorInfo);
                foreach (var expense in source.Expenses.items)
                {
                    if (!Validate(expense, ref errorInfo))
                        result = false;
                }

                return result;
            }

            private static bool Validate<TSource>(
                TSource source, ref BOValidationRuleError errorInfo)
                where TSource : CoreObject, IResourceAssignmentInfoContainer
            {
                var resourceInfo = source.ResourceAssignmentInfo;
                var rateBand = resourceInfo.GetRateBand();
                if (BOProposalRateBandRule.Validate(resourceInfo, rateBand, out string errorMessage))
                    return true;

                errorInfo.InvalidProperties.Add(
                    PropertyIds.RateBand, BOPropertyDescription.RateBand, rateBand, source, errorMessage);
                return false;
            }

            #endregion // Validation
        }

        /// <summary>
        /// Checks burden pools only when the proposal has an actual burden rate table. An expense's
        /// GetBurdenPool falls back to the assignment's pool when the expense has none of its own.
        /// </summary>
        public sealed class BurdenPoolRule : BOValidationRule
        {
            internal BurdenPoolRule()
            {
            }

            #region Dependencies

            protected override bool CoreIsDependentOf(BOPropertyId propertyId)
            {
                return propertyId.IsAnyOf(PropertyIds.BurdenPool);
            }

            #endregion // Dependencies

            #region Validation

            internal override bool Validate(BusinessObject component, ref BOValidationRuleError errorInfo)
            {
                var source = (TravelAssignment)component;
                if (source.ParentProposal.ActualBurdenRateTable == null)
                    return true;

                bool result = Validate(source, ref errorInfo);
                foreach (var expense in source.Expenses.items)
                {
                    if (!Validate(expense, ref errorInfo))
                        result = false;
                }

                return result;
            }

            private static bool Validate<TSource>(
                TSource source, ref BOValidationRuleError errorInfo)
                where TSource : CoreObject, IResourceAssignmentInfoContainer
            {
                var resourceInfo = source.ResourceAssignmentInfo;
                var burdenPool = resourceInfo.GetBurdenPool();
                if (BOProposalBurdenPoolRule.Validate(
                    resourceInfo, burdenPool, out string errorMessage))
                {
                    return true;
                }

                errorInfo.InvalidProperties.Add(
                    PropertyIds.BurdenPool, BOPropertyDescription.BurdenPool, burdenPool, source, errorMessage);
                return false;
            }

            #endregion // Validation
        }

        #endregion // Nested Types

        /// <summary>
        /// Rules registered for every assignment: the name must be present and unique, a
        /// destination and a resource must exist, resource, band and burden values must be valid,
        /// and the spread's start date must fit its end date.
        /// </summary>
        private static readonly BOValidationRule[] rules =
        {
            new BORequiredPropertyRule(NameProperty.GetDescriptor()),
            new BOUniqueNameRule(NameProperty.GetDescriptor()),
            new RequiredDestinationRule(),
            new RequiredResourceRule(),
            new ResourceRule(),
            new DefaultResourceInfoMapRule(),
            new ExpenseResourceInfoMapRule(),
            new RateBandRule(),
            new BurdenPoolRule(),
            new BOPeriodRule(General.SpreadInfo.StartDateProperty.GetDescriptor(), General.SpreadInfo.EndDateProperty.GetDescriptor())
        };

        #endregion // Rules

        #region General

        /// <summary>
        /// The trip spread is constrained to the owning task's period, both raw and timescaled.
        /// </summary>
        public IPeriodProvider ConstrainingPeriodSource => Parent;

        public TimePeriod ConstrainingPeriod => Parent.Period;

        public TimePeriod TimescaledConstrainingPeriod => Parent.TimescaledPeriod;

        #endregion // General

        #region ITaskInfoProvider

        public Task ParentTask => Parent;

        #endregion // ITaskInfoProvider

        #region Properties

        public string Name
        {
            get => NameProperty.GetDescriptor().GetValue(this);
            set => NameProperty.GetDescriptor().SetValue(this, value);
        }

        public string Description
        {
            get => DescriptionProperty.GetDescriptor().GetValue(this);
            set => DescriptionProperty.GetDescriptor().SetPropertyValue(this, value);
        }

        public Travel Destination
        {
            get => DestinationProperty.GetDescriptor().GetValue(this);
            set => DestinationProperty.GetDescriptor().SetValue(this, value);
        }

        /// <summary>
        /// A fresh wrapper is returned on every read. Its overrides read and write
        /// dataBuffer.ResourceAssignmentInfo directly, so the values are current at each call.
        /// </summary>
        public ResourceAssignmentInfo ResourceAssignmentInfo => new DefaultResourceAssignmentInfo(this);

        public string DestinationName
        {
            get => DestinationNameProperty.GetDescriptor().GetValue(this);
            set => DestinationNameProperty.GetDescriptor().SetPropertyValue(this, value);
        }

        public string DestinationDescription
        {
            get => DestinationDescriptionProperty.GetDescriptor().GetValue(this);
            set => DestinationDescriptionProperty.GetDescriptor().SetPropertyValue(this, value);
        }

        public string Comments
        {
            get => CommentsProperty.GetDescriptor().GetValue(this);
            set => CommentsProperty.GetDescriptor().SetValue(this, value);
        }

        public Currency Currency
        {
            get => CurrencyProperty.GetDescriptor().GetActualValue(this);
            // Writes go through CurrencyProperty.CoreSetValue, which converts the default rates of
            // each expense whose effective currency changes.
            set => CurrencyProperty.GetDescriptor().SetValue(this, value);
        }

        public short People
        {
            get => PeopleProperty.GetDescriptor().GetValue(this);
            // Through PeopleProperty, setting this resets every expense quantity override, so
            // formula quantities apply again.
            set => PeopleProperty.GetDescriptor().SetValue(this, value);
        }

        public double Days
        {
            get => DaysProperty.GetDescriptor().GetValue(this);
            // Through DaysProperty, setting this resets every expense quantity override.
            set => DaysProperty.GetDescriptor().SetValue(this, value);
        }

        /// <summary>
        /// Calculated on every read from the trip spread total.
        /// </summary>
        public int Trips => TripsProperty.GetDescriptor().GetValue(this);

        public double TripCost => TripCostProperty.GetDescriptor().GetValue(this);

        public double? TotalCost => TotalCostProperty.GetDescriptor().GetValue(this);

        public ExpenseCollection Expenses
        {
            get
            {
                // Accessibility is checked before the collection is handed out. Internal code uses
                // the expenses field directly and skips this check.
                EnsureIsAccessible();
                return expenses;
            }
        }

        #region BO Copy

        public void CopyTo(TravelAssignment target)
        {
            this.DoCopyTo(target, CopyOptions.Default);
        }

        public void CopyTo(TravelAssignment target, CopyOptions options)
        {
            this.DoCopyTo(target, options);
        }

        /// <summary>
        /// Copies this assignment into target through a snapshot: ExportContent, adjust the
        /// snapshot, then target.ImportContent. Nothing happens when options.Content is false. The
        /// result of EnsureCorrectContext selects the path. On false, resource info, currencies and
        /// the destination's presence in the target rate table are checked, and proposal fields are
        /// stripped from the snapshot and set afterwards. On true with a different parent task, the
        /// spread is fitted to the target task's period. A subtractive merge negates the spread
        /// before the import.
        /// </summary>
        void ICopyProcessor<TravelAssignment, CopyOptions>.CopyTo(
            TravelAssignment target, CopyOptions options)
        {
            if (!options.Content)
                return;

            var copyOperation = target.editContext.GetService<TaskCopyOperation>();
            bool adjustDates = CopyUtils.EnsureCorrectContext(
                copyOperation, this, target);

            var exportResult = ExportContent();
            if (!adjustDates)
            {
                bool adjustRates = false;
                TravelRateTableElement targetRateElement = null;
                // The assignment happens inside the condition, so adjustRates is true exactly when
                // a destination is linked. In that case the target proposal must carry the
                // destination in its travel rate table, or the copy fails before anything is
                // imported.
                if (adjustRates = Destination != null)
                {
                    if ((targetRateElement = target.GetRateTableElement(Destination)) == null)
                        throw new BOPropertyException(target, DestinationProperty.GetDescriptor(), Core.BOPropertyExceptionMessage.Travel_NotInProposalRateTable);
                }

                // Per-expense rate table currencies are checked only when the target proposal uses
                // timephased travel rates.
                adjustRates = adjustRates && copyOperation.TargetProposal.TravelRateTimescale != TimeUnit.Undefined;

                // Resource info properties are tried on the target assignment before the expenses,
                // and the source's currency must be valid in the target.
                copyOperation.TrySetInfoProperties(ResourceAssignmentInfo, target.ResourceAssignmentInfo, false);
                copyOperation.EnsureValidTargetCurrency(target, this.Currency);

                // Each copied expense is matched to the target expense with the same definition
                // index. On failure the copy operation records the exception against that expense
                // before it is rethrown.
                foreach (var expense in Expenses.ItemsToCopy())
                {
                    try
                    {
                        copyOperation.TrySetInfoProperties(
                            expense.ResourceAssignmentInfo, target.Expenses[expense.Index].ResourceAssignmentInfo, false);
                        copyOperation.EnsureValidTargetCurrency(target, expense.DataBuffer.Currency);
                        if (adjustRates)
                            copyOperation.EnsureValidTargetCurrency(target, targetRateElement.Expenses[expense.Definition.index].Currency);

                    }
                    catch (Exception exception)
                    {
                        copyOperation.OnException(exception, expense);
                        throw;
                    }
                }

                // Proposal-specific field values are cleared from the snapshot for the assignment
                // and every expense, so the import does not bring over the source proposal's
                // fields. SetProposalFields fills them in after the import.
                exportResult.ResourceAssignmentInfo.Identity.Fields.Data.Items.Clear();
                for (int i = 0; i < exportResult.Expenses.Count; ++i)
                {
                    var expenseContent = exportResult.Expenses[i];
                    expenseContent.ResourceAssignmentInfo.Identity.Fields.Data.Items.Clear();
                    exportResult.Expenses[i] = expenseContent;
                }
            }
            else if (ParentTask != target.ParentTask)
            {
                var newConstrainingPeriod = target.ConstrainingPeriod;
                // The spread is reshaped only when the target task's period does not already
                // contain the source period. Adjust uses the target proposal's timescale.
                if (!newConstrainingPeriod.Includes(ConstrainingPeriod))
                {
                    var newScale = target.ParentProposal.TimescaleInfoInternal;
                    TaskCopyOperation.Adjust(ref exportResult.Spread, newConstrainingPeriod, newScale);
                }
            }

            if (CopyUtils.SubtractiveMerge(copyOperation))
                TaskCopyOperation.Negate(ref exportResult.Spread);

            target.ImportContent(exportResult, CoreDataFlags.None);

            // Runs after the import so that SetProposalFields writes onto the target's final
            // resource info. Expenses are again matched by definition index.
            if (!adjustDates)
            {
                copyOperation.SetProposalFields(ResourceAssignmentInfo, target.ResourceAssignmentInfo);

                var targetExpenses = target.Expenses;
                foreach (var expense in Expenses.ItemsToCopy())
                    copyOperation.SetProposalFields(expense.ResourceAssignmentInfo, targetExpenses[expense.Index].ResourceAssignmentInfo);
            }
        }

        #endregion // BO Copy

        #region Spread Info

        /// <summary>
        /// A fresh wrapper over dataBuffer.Spread on every read. Edits go through the edit
        /// context's SpreadEditContext.
        /// </summary>
        public General.SpreadInfo Spread => new SpreadInfo(this);

        #endregion // Spread Info

        #endregion // Properties

        #region #region Internals

        #region ITaskInfoProvider

        Task ITaskInfoProvider.Task => Parent;

        #endregion // ITaskInfoProvider

        #region IResourceAssignmentSource

        ResourceAssignmentSourceType IResourceAssignmentSource.Type => ResourceAssignmentSourceType.Travel;

        string IResourceAssignmentSource.Title => Name;

        #endregion // IResourceAssignmentSource

        #region Properties

        /// <summary>
        /// The linked library travel, or null for a free-text destination. Rate lookups, read-only
        /// flags and timephased pricing all depend on whether it is set.
        /// </summary>
        internal Travel Source => dataBuffer.Travel;

        internal bool HasSource => Source != null;

        internal short PeopleCore => dataBuffer.People;

        internal double DaysCore => dataBuffer.Days;

        internal double DaysPerWeek => Manager.DaysPerWeek;

        internal bool EnableWeeklyRate => Manager.EnableWeeklyRate;

        internal bool EnableWeeklyQty => Manager.EnableWeeklyQty;

        internal double DaysPerMonth => Manager.DaysPerMonth;

        internal bool EnableMonthlyRate => Manager.EnableMonthlyRate;

        internal bool EnableMonthlyQty => Manager.EnableMonthlyQty;

        internal byte PeoplePerCar => Manager.PeoplePerCar;

        /// <summary>
        /// The number of cars needed for PeopleCore people, rounded up through integer division.
        /// For example, 5 people at 2 per car give (5 - 1) / 2 + 1 = 3 cars, and 4 people give 2.
        /// </summary>
        private int CarsPerDay => (PeopleCore - 1) / PeoplePerCar + 1;

        /// <summary>
        /// The test uses the full DaysCore, not the days left after whole months are removed.
        /// </summary>
        private bool HasWeeklyDays => EnableWeeklyRate && DaysCore > DaysPerWeek;

        /// <summary>
        /// Whole weeks remaining after monthly days, in days. With 45 days, DaysPerMonth 30,
        /// DaysPerWeek 7 and both tiers on, MonthlyDays is 30 and floor((45 - 30) / 7) * 7 = 14.
        /// With 32 days the remainder of 2 floors to 0, so no weekly days are billed even though
        /// HasWeeklyDays is true.
        /// </summary>
        private double WeeklyDays => HasWeeklyDays ? Math.Floor((DaysCore - MonthlyDays) / DaysPerWeek) * DaysPerWeek : 0d;

        public bool UseWeeklyRate => WeeklyDays != 0;

        private bool HasMonthlyDays => EnableMonthlyRate && DaysCore > DaysPerMonth;

        /// <summary>
        /// Whole months, in days, when monthly rates are on and DaysCore exceeds one month. For
        /// example, 65 days with DaysPerMonth 30 give 60. Exactly 30 days give 0, because the test
        /// is strictly greater.
        /// </summary>
        private double MonthlyDays => HasMonthlyDays ? Math.Floor(DaysCore / DaysPerMonth) * DaysPerMonth : 0d;

        public bool UseMonthlyRate => MonthlyDays != 0;

        /// <summary>
        /// In single-quantity mode a rental car has one quantity, priced at the tier that fits the
        /// duration. Otherwise daily, weekly and monthly quantities are kept and priced separately.
        /// </summary>
        private bool SingleQtyMode => !Manager.EnableMultiQty;

        /// <summary>
        /// Rates come from the travel rate table's timescale only for linked destinations in
        /// proposals that define a travel rate timescale.
        /// </summary>
        internal bool UseTimephasedRates => HasSource && ParentProposal.TravelRateTimescale != TimeUnit.Undefined;

        #endregion

        #region Calculations

        private int CalcTrips()
        {
            // The cast truncates the spread total, so 2.7 trips count as 2.
            return (int)dataBuffer.Spread.GetTotalAmount();
        }

        /// <summary>
        /// Sums each expense's units spread at the MostLikely estimate. Those spreads are trip
        /// amounts times CalcState factors, which are already converted to proposal currency, so
        /// the total is in proposal currency.
        /// </summary>
        private double CalcTotalCost()
        {
            double result = 0d;
            foreach (var expense in expenses.items)
                result += expense.UnitsSpread.GetTotalAmount(EstimateType.MostLikely, false);

            return result;
        }

        /// <summary>
        /// With trips, this is the average cost per trip: a total of 1200 over 4 trips gives 300.
        /// With zero trips the spread-based total is zero too, so the cost of a single trip is
        /// built from each expense's GetCost, converted by the proposal's exchange rate for that
        /// expense's currency.
        /// </summary>
        private double CalcTripCost()
        {
            double result = 0d;
            int trips = CalcTrips();
            if (trips != 0)
            {
                result = CalcTotalCost() / trips;
            }
            else
            {
                foreach (var expense in expenses.items)
                    result += expense.GetCost() * ParentProposal.GetExchangeRate(expense.Currency);
            }

            return result;
        }

        private void ResetQuantities()
        {
            // Clears the stored quantity overrides in the buffer, so GetQuantity falls back to
            // calculated values on the next read.
            dataBuffer.ResetExpenseQuantities();
        }

        /// <summary>
        /// Rental cars report the first slot of their quantity split. Mileage has no formula, so an
        /// unset quantity reads as 0. Other types use the stored quantity, or CalcQuantity when
        /// none is stored.
        /// </summary>
        private double GetQuantity(TravelAssignmentDataBuffer.Expense expense)
        {
            if (expense.Type.IsRentalCar())
                return GetRentalCarQuantities(expense).Item1;

            return expense.Type.IsMileage() ? expense.Quantity.GetValueOrDefault() : expense.Quantity ?? CalcQuantity(expense);
        }

        /// <summary>
        /// Must agree with GetQuantity: a quantity is calculable exactly when GetQuantity would use
        /// a formula or a calculated split rather than a stored value.
        /// </summary>
        private bool IsQuantityCalculable(TravelAssignmentDataBuffer.Expense expense)
        {
            if (expense.Type.IsRentalCar())
                return IsRentalCarQtyCalculable(expense);

            return !expense.Type.IsMileage() && expense.Quantity == null;
        }

        /// <summary>
        /// A null value removes the override. Rental cars spread the value across their three
        /// quantity slots through SetRentalCarQty.
        /// </summary>
        private void SetQuantity(TravelAssignmentDataBuffer.Expense expense, double? value)
        {
            if (expense.Type.IsRentalCar())
                SetRentalCarQty(expense, value);
            else
                expense.Quantity = value;
        }

        /// <summary>
        /// Turns the definition's formula into a quantity from PeopleCore and DaysCore. With 2
        /// people and 5 days: PeopleDays gives 10, PeopleDaysExceptLast gives 4 * 2 = 8,
        /// FirstAndLastDays gives 2, DaysExceptFirstAndLast gives 3, and PeopleFirstAndLastDays
        /// gives 4. Subtractions clamp at 0, and 0.5 days give 0.5 for FirstAndLastDays. A formula
        /// value not listed throws.
        /// </summary>
        private double CalcQuantity(TravelAssignmentDataBuffer.Expense expense)
        {
            double people = PeopleCore;
            double days = DaysCore;
            switch (Manager.GetExpenseQtyFormula(expense.Definition))
            {
                case TravelExpenseQtyFormula.Zero:
                    return 0d;
                case TravelExpenseQtyFormula.One:
                    return 1d;
                case TravelExpenseQtyFormula.People:
                    return people;
                case TravelExpenseQtyFormula.Days:
                    return days;
                case TravelExpenseQtyFormula.PeopleDays:
                    return people * days;
                case TravelExpenseQtyFormula.PeopleDaysExceptLast:
                    return Math.Max(days - 1, 0) * people;
                case TravelExpenseQtyFormula.FirstAndLastDays:
                    return Math.Min(days, 2);
                case TravelExpenseQtyFormula.DaysExceptFirstAndLast:
                    return Math.Max(days - 2, 0);
                case TravelExpenseQtyFormula.PeopleFirstAndLastDays:
                    return people * Math.Min(days, 2);
                case TravelExpenseQtyFormula.PeopleDaysExceptFirstAndLast:
                    return people * Math.Max(days - 2, 0);
                default:
                    throw new InvalidOperationException();
            }
        }

        private double CalcCost(TravelAssignmentDataBuffer.Expense expense)
        {
            // Rental cars add up three tiers of quantity times rate. Every other type is one base
            // quantity times one rate.
            if (expense.Type.IsRentalCar())
                return CalcRentalCarCost(expense);

            return GetCostBaseQuantity(expense) * GetRate(expense);
        }

        /// <summary>
        /// Per-diem quantities are person-days turned into billable day units. With 2 people and 6
        /// person-days, dayCount is 3 and the units are PerDiemFirstDay + 1 * PerDiemLastDay + 1
        /// full middle day, times 2 people. With factors of 0.75 this gives 2 * 2.5 = 5. A dayCount
        /// of at most 1 scales the single-day factor, and negative quantities keep their sign.
        /// </summary>
        private double GetCostBaseQuantity(TravelAssignmentDataBuffer.Expense expense)
        {
            double result = GetQuantity(expense);
            if (result == 0d)
                return 0d;

            if (expense.Type.IsPerDiem())
            {
                double people = PeopleCore;
                // With zero people there are no days per person, so the cost quantity is 0 and the
                // division below is skipped.
                if (people == 0)
                    return 0d;

                double dayCount = Math.Abs(result / people);
                var manager = Manager;
                double dayUnitCount = dayCount <= 1 ? dayCount * manager.PerDiemSingleDay :
                    manager.PerDiemFirstDay + Math.Min(dayCount - 1, 1) * manager.PerDiemLastDay + Math.Max(dayCount - 2, 0);

                if (result < 0)
                    dayUnitCount = -dayUnitCount;

                result = people * dayUnitCount;
            }

            return result;
        }

        /// <summary>
        /// With timephased rates an explicit Rate wins. Otherwise the rate is the average of the
        /// table's timephased rates over the trip spread, taken from this expense's CalcState.
        /// Without timephased rates, ActualRate from the buffer is used.
        /// </summary>
        private double GetRate(TravelAssignmentDataBuffer.Expense expense)
        {
            bool timephased = UseTimephasedRates;
            if (expense.Type.IsRentalCar())
                return GetRentalCarRate(expense, timephased);

            return timephased ? expense.Rate ?? expenses.items[expense.Definition].GetCalcStateRate(TravelRateType.Rate) : expense.ActualRate;
        }

        private void SetRate(TravelAssignmentDataBuffer.Expense expense, double? value)
        {
            if (expense.Type.IsRentalCar())
                SetRentalCarRate(expense, value);
            else
                expense.Rate = value;
        }

        /// <summary>
        /// False when a daily quantity is stored. When neither weekly nor monthly quantities are
        /// editable, it is also false if both Quantity2 and Quantity3 are stored.
        /// </summary>
        private bool IsRentalCarQtyCalculable(TravelAssignmentDataBuffer.Expense expense)
        {
            return expense.Quantity == null &&
                (EnableWeeklyQty || expense.Quantity2 == null || EnableMonthlyQty || expense.Quantity3 == null);
        }

        /// <summary>
        /// When weekly or monthly quantities are editable, the value is the daily quantity only.
        /// Otherwise it goes into the slot of the tier being billed, and the other slots are set to
        /// 0. For example, 6 with UseMonthlyRate is stored as (0, 0, 6), and in single-quantity
        /// mode it reads back as 0 + 0 + 6 = 6. A null value resets all three slots.
        /// </summary>
        private void SetRentalCarQty(TravelAssignmentDataBuffer.Expense expense, double? value)
        {
            if (EnableWeeklyQty || EnableMonthlyQty)
                expense.Quantity = value;
            else if (value == null)
                expense.ResetQuantities();
            else if (UseMonthlyRate)
                expense.SetQuantities(0, 0, value);
            else if (UseWeeklyRate)
                expense.SetQuantities(0, value, 0);
            else
                expense.SetQuantities(value, 0, 0);
        }

        private double CalcRentalCarQty(double days)
        {
            // Car-days: 3 cars for 14 days give 42.
            return CarsPerDay * days;
        }

        private double CalcRentalCarDailyQty()
        {
            // Days not taken by an editable weekly or monthly tier are billed daily. With 45 days,
            // 14 weekly and 30 monthly days and both tiers editable, 1 day remains, which gives 3
            // car-days for 3 cars.
            return CalcRentalCarQty(DaysCore - (EnableWeeklyQty ? WeeklyDays : 0d) - (EnableMonthlyQty ? MonthlyDays : 0d));
        }

        private double CalcRentalCarWeeklyQty()
        {
            return EnableWeeklyQty ? CalcRentalCarQty(WeeklyDays) : 0d;
        }

        private double CalcRentalCarMonthlyQty()
        {
            return EnableMonthlyQty ? CalcRentalCarQty(MonthlyDays) : 0d;
        }

        /// <summary>
        /// Returns the (daily, weekly, monthly) rental car quantities. The calculated split is the
        /// starting point. Stored values replace their slots, and in most branches the difference
        /// between a stored value and its calculated counterpart moves into the unset slots, so the
        /// total stays at the calculated total. The examples below use 45 days, 3 cars, DaysPerWeek
        /// 7 and DaysPerMonth 30, where the calculated split is (3, 42, 90) with a total of 135.
        /// </summary>
        private (double, double, double) GetRentalCarQuantities(TravelAssignmentDataBuffer.Expense dataBuffer)
        {
            (double Daily, double Weekly, double Monthly) calcQuantities =
                (CalcRentalCarDailyQty(), CalcRentalCarWeeklyQty(), CalcRentalCarMonthlyQty());

            // No slot is stored, so the calculated split is used as it is.
            if (dataBuffer.Quantity == null && dataBuffer.Quantity2 == null && dataBuffer.Quantity3 == null)
                return calcQuantities;

            // Single-quantity mode folds a stored daily quantity and any stored weekly and monthly
            // values into one first slot. For example, 5, unset and 2 give (7, 0, 0). Without a
            // stored daily quantity the calculated split is used.
            if (SingleQtyMode)
            {
                return dataBuffer.Quantity != null ?
                    (dataBuffer.Quantity.Value + dataBuffer.Quantity2.GetValueOrDefault() +
                    dataBuffer.Quantity3.GetValueOrDefault(), 0, 0) : calcQuantities;
            }

            // All three tiers are editable. The branches below handle each combination of stored
            // slots. The all-null case returned above, so at least one slot is set.
            if (EnableWeeklyQty && EnableMonthlyQty)
            {
                if ((dataBuffer.Quantity != null) && (dataBuffer.Quantity2 != null) && (dataBuffer.Quantity3 != null))
                    return (dataBuffer.Quantity.Value, dataBuffer.Quantity2.Value, dataBuffer.Quantity3.Value);

                // Only the monthly slot is stored. Example: Quantity3 = 60 leaves 90 - 60 = 30.
                // Whole multiples of DaysPerWeek (28) move to weekly and the rest to daily, which
                // gives (3 + 30 - 28, 42 + 28, 60) = (5, 70, 60), a total of 135.
                if (dataBuffer.Quantity == null && dataBuffer.Quantity2 == null)
                {
                    if (dataBuffer.Quantity3.Value == calcQuantities.Monthly)
                        return calcQuantities;

                    double newMonthlyQty = calcQuantities.Monthly - dataBuffer.Quantity3.Value;
                    double weeklyDays = newMonthlyQty >= DaysPerWeek ? Math.Floor(newMonthlyQty / DaysPerWeek) * DaysPerWeek : 0;
                    return (calcQuantities.Daily + newMonthlyQty - weeklyDays, calcQuantities.Weekly + weeklyDays,
                        dataBuffer.Quantity3.Value);
                }

                if (dataBuffer.Quantity == null)
                {
                    // Only the weekly slot is stored. Example: Quantity2 = 21 leaves 42 - 21 = 21,
                    // which is below DaysPerMonth, so nothing moves to monthly and the result is
                    // (3 + 21, 21, 90) = (24, 21, 90).
                    if (dataBuffer.Quantity2 != null && dataBuffer.Quantity3 == null)
                    {
                        if (dataBuffer.Quantity2.Value == calcQuantities.Weekly)
                        {
                            return calcQuantities;
                        }

                        double newWeeklyQty = calcQuantities.Weekly - dataBuffer.Quantity2.Value;
                        double monthlyDays = newWeeklyQty >= DaysPerMonth ? Math.Floor(newWeeklyQty / DaysPerMonth) * DaysPerMonth : 0;
                        return (calcQuantities.Daily + newWeeklyQty - monthlyDays, dataBuffer.Quantity2.Value,
                            calcQuantities.Monthly + monthlyDays);
                    }
                    else
                    {
                        // Weekly and monthly are both stored, so the daily slot absorbs both
                        // differences. Example: 21 and 60 give 3 + (42 - 21) + (90 - 60) = 54,
                        // which is (54, 21, 60).
                        return (calcQuantities.Daily + calcQuantities.Weekly - dataBuffer.Quantity2.Value +
                            calcQuantities.Monthly - dataBuffer.Quantity3.Value, dataBuffer.Quantity2.Value, dataBuffer.Quantity3.Value);
                    }
                }

                // From here on a daily quantity is stored.
                if (dataBuffer.Quantity2 == null && dataBuffer.Quantity3 == null)
                {
                    if (dataBuffer.Quantity.Value == calcQuantities.Daily)
                    {
                        return calcQuantities;
                    }
                    // Only the daily slot is stored. Example: Quantity = 10 gives 3 - 10 = -7,
                    // which is below DaysPerMonth, so weekly absorbs it: (10, 42 - 7, 90) = (10,
                    // 35, 90), a total of 135.
                    double newDailyQty = calcQuantities.Daily - dataBuffer.Quantity.Value;
                    double monthlyDays = newDailyQty >= DaysPerMonth ? 
                            Math.Floor(newDailyQty / DaysPerMonth) * DaysPerMonth : 0;
                    return (dataBuffer.Quantity.Value, calcQuantities.Weekly + newDailyQty - monthlyDays, 
                        calcQuantities.Monthly + monthlyDays);
                }
                else if (dataBuffer.Quantity2 == null)
                {
                    // Daily and monthly are stored, so the weekly slot absorbs both differences.
                    return (dataBuffer.Quantity.Value, calcQuantities.Weekly + calcQuantities.Daily - dataBuffer.Quantity.Value +
                        calcQuantities.Monthly - dataBuffer.Quantity3.Value, dataBuffer.Quantity3.Value);
                }
                else
                {
                    // Daily and weekly are stored, so the monthly slot absorbs both differences.
                    return (dataBuffer.Quantity.Value, dataBuffer.Quantity2.Value, calcQuantities.Monthly + 
                        calcQuantities.Daily - dataBuffer.Quantity.Value + calcQuantities.Weekly - dataBuffer.Quantity2.Value);
                }
            }
            else if (EnableWeeklyQty)
            {
                if (dataBuffer.Quantity == null)
                {
                    if (dataBuffer.Quantity2 != null)
                        return (calcQuantities.Daily + calcQuantities.Weekly - dataBuffer.Quantity2.Value, dataBuffer.Quantity2.Value, 0);

                    return calcQuantities;
                }
                
                if (dataBuffer.Quantity2 == null)
                    return (dataBuffer.Quantity.Value, calcQuantities.Daily + calcQuantities.Weekly - dataBuffer.Quantity.Value, 0);

                return (dataBuffer.Quantity.Value, dataBuffer.Quantity2.Value, 0);
            }
            else
            {
                // Only the monthly tier is editable, or none is. The weekly slot is 0, and
                // whichever of daily or monthly is unset takes the rest of their combined
                // calculated amount.
                if (dataBuffer.Quantity == null)
                {
                    if (dataBuffer.Quantity3 != null)
                        return (calcQuantities.Daily + calcQuantities.Monthly - dataBuffer.Quantity3.Value, 0, dataBuffer.Quantity3.Value);

                    return calcQuantities;
                }

                if (dataBuffer.Quantity3 == null)
                    return (dataBuffer.Quantity.Value, 0, calcQuantities.Monthly + calcQuantities.Daily - dataBuffer.Quantity.Value);

                return (dataBuffer.Quantity.Value, 0, dataBuffer.Quantity3.Value);
            }
        }

        /// <summary>
        /// In single-quantity mode the one quantity is priced at the longest tier that applies:
        /// Rate3 when whole months are billed, else Rate2 when whole weeks are billed, else Rate.
        /// In multi-quantity mode the first slot is the daily quantity and uses Rate.
        /// </summary>
        private double GetRentalCarRate(TravelAssignmentDataBuffer.Expense expense, bool timephased)
        {
            var rateType = (SingleQtyMode) ? 
                (UseMonthlyRate ? TravelRateType.Rate3 : (UseWeeklyRate ? TravelRateType.Rate2 : TravelRateType.Rate))
                : TravelRateType.Rate;

            return GetActualRentalCarRate(rateType, expense, timephased);
        }

        /// <summary>
        /// Without timephased rates the stored actual rate of the tier is used. With them, an
        /// explicit tier rate wins, else the CalcState average for that tier. Any rate type other
        /// than Rate2 or Rate3 falls through to the daily rate.
        /// </summary>
        private double GetActualRentalCarRate(TravelRateType rateType, TravelAssignmentDataBuffer.Expense expense, bool timephased)
        {
            var rateElement = timephased ? expenses.items[expense.Definition] : null;
            switch (rateType)
            {
                case TravelRateType.Rate2:
                    if (!timephased)
                        return expense.ActualRate2;

                    return expense.Rate2 ?? rateElement.GetCalcStateRate(TravelRateType.Rate2);
                case TravelRateType.Rate3:
                    if (!timephased)
                        return expense.ActualRate3;

                    return expense.Rate3 ?? rateElement.GetCalcStateRate(TravelRateType.Rate3);
            }

            if (!timephased)
                return expense.ActualRate;

            return expense.Rate ?? rateElement.GetCalcStateRate(TravelRateType.Rate);
        }

        /// <summary>
        /// In single-quantity mode one entered rate applies to whichever tier is billed, so it is
        /// mirrored into all three rates.
        /// </summary>
        private void SetRentalCarRate(TravelAssignmentDataBuffer.Expense expense, double? value)
        {
            expense.Rate = value;
            if (SingleQtyMode)
            {
                expense.Rate2 = value;
                expense.Rate3 = value;
            }
        }

        /// <summary>
        /// Sums each slot times its tier rate. With quantities (3, 42, 90) and rates 50, 40 and 30,
        /// the cost is 150 + 1680 + 2700 = 4530. The weekly and monthly terms are added only when
        /// those tiers are editable. The first term uses GetRentalCarRate, so in single-quantity
        /// mode it carries the tier rate.
        /// </summary>
        private double CalcRentalCarCost(TravelAssignmentDataBuffer.Expense expense)
        {
            bool timephased = UseTimephasedRates;
            var qtyTuple = GetRentalCarQuantities(expense);
            double result = qtyTuple.Item1 * GetRentalCarRate(expense, timephased);

            if (EnableWeeklyQty)
                result += qtyTuple.Item2 * GetActualRentalCarRate(TravelRateType.Rate2, expense, timephased);

            if (EnableMonthlyQty)
                result += qtyTuple.Item3 * GetActualRentalCarRate(TravelRateType.Rate3, expense, timephased);

            return result;
        }

        #endregion // Calculations

        /// <summary>
        /// A rate table element can be applied only if its currencies are valid in the proposal. A
        /// single-currency table checks the table's currency once. A multi-currency table checks
        /// the element's currency and each expense's currency.
        /// </summary>
        private void EnsureCanApplyRates(TravelRateTableElement source)
        {
            if (!source.Parent.MultiCurrency)
            {
                EnsureValidCurrency(source.Parent.Currency);
                return;
            }

            EnsureValidCurrency(source.Currency);
            foreach (var rateElement in source.Expenses)
            {
                EnsureValidCurrency(rateElement.Currency);
            }
        }

        /// <summary>
        /// Throws when the proposal does not support the currency, which stops the destination
        /// change before any buffer is modified.
        /// </summary>
        private void EnsureValidCurrency(Currency value)
        {
            if (!ParentProposal.Supports(value))
                throw new BOException(this, Core.BOPropertyExceptionMessage.Destination_RateCurrencyNotValidForProposal);
        }

        /// <summary>
        /// Copies a resource identity from the rate table into target. A null source clears the
        /// resource and its fields. The calendar is kept only when the rate type still resolves to
        /// Hours, where a null resource or band falls back to defaultInfo (the assignment's info
        /// for expenses). One resource field is copied for each field defined in the library.
        /// </summary>
        private void UpdateResourceInfo(
            ref ResourceAssignmentInfoBuffer target,
            ResourceIdentityBuffer? source,
            ResourceAssignmentInfoBuffer? defaultInfo = null)
        {
            target.Resource = source?.Source;
            if (target.Calendar != null)
            {
                var rateType = ParentProposal.GetRateType(
                    target.Resource ?? defaultInfo?.Resource, target.RateBand ?? defaultInfo?.RateBand);

                if (rateType != RateType.Hours)
                    target.Calendar = null;
            }

            int resourceFieldCount = this.GetLibrary().resourceFieldDefinitions.Count;
            for (int i = 0; i < resourceFieldCount; i++)
            {
                target.ResourceFields.SetValue(i, source?.Fields.GetValue(i));
            }
        }

        private void SetDestination(Travel source)
        {
            // Looks up the rate table element for the travel. The property's EnsureValidValue has
            // already made sure the element exists.
            SetDestination(GetRateTableElement(source));
        }

        private void SetDestination(TravelRateTableElement source)
        {
            // Linking a library travel clears the free-text name and description, because
            // DestinationName and DestinationDescription now read from the travel.
            dataBuffer.Travel = source.Travel;
            dataBuffer.DestName =
            dataBuffer.DestDescr = string.Empty;

            UpdateTravelInfo(source, TravelUpdateOptions.All);
        }

        /// <summary>
        /// Loads data from a rate table element into the buffer, limited by options. Two arrays
        /// indexed by definition.Index pair every target expense buffer, created on demand, with
        /// the source's buffer for the same definition, which is null when the source has none.
        /// Comments, resource info and rates are then applied, and every expense buffer is purged.
        /// </summary>
        private void UpdateTravelInfo(TravelRateTableElement source, TravelUpdateOptions options)
        {
            var target = dataBuffer;
            var sourceBuffer = source.DataBuffer;

            var allExpenses = target.ExpenseDefinitions.items;
            var targetExpenses = new TravelAssignmentDataBuffer.ExpenseBuffer[allExpenses.Count];
            var sourceExpenses = new TravelRateTableElementDataBuffer.ExpenseBuffer[allExpenses.Count];
            foreach (var definition in allExpenses)
            {
                targetExpenses[definition.Index] = target.GetExpenseBuffer(definition, true);
                sourceExpenses[definition.Index] = sourceBuffer.GetExpenseBuffer(definition, false);
            }

            if (options.Comment)
                target.Comments = sourceBuffer.Comments;

            // The assignment's resource info is updated first, so expenses can fall back to it
            // when the calendar rule is checked for each of them.
            if (options.ResourceInfo)
            {
                UpdateResourceInfo(ref target.ResourceAssignmentInfo, sourceBuffer.Resource);
                for (int i = 0; i < targetExpenses.Length; i++)
                    UpdateResourceInfo(ref targetExpenses[i].ResourceAssignmentInfo, sourceExpenses[i]?.Resource, target.ResourceAssignmentInfo);
            }

            var proposal = ParentProposal;
            if (options.AnyRate(proposal))
            {
                bool multiCurrency = proposal.UseMultiCurrency;
                var proposalLibCurrency = proposal.Library.Currency;
                var proposalCurrency = proposal.Currency;
                if (multiCurrency)
                {
                    // The assignment takes the element's currency. When the element has none and
                    // the library currency differs from the proposal currency, the library
                    // currency is pinned so the rates stay in the unit they were defined in.
                    var newCurrency = sourceBuffer.Currency;
                    if (newCurrency == null && !ReferenceEquals(proposalLibCurrency, proposalCurrency))
                        newCurrency = proposalLibCurrency;

                    if (!ReferenceEquals(target.Currency, newCurrency))
                    {
                        // Expenses with protected rates and no currency of their own are pinned to
                        // the old assignment currency before it changes, so their protected values
                        // keep their meaning.
                        foreach (var expense in targetExpenses)
                        {
                            if (expense.HasProtectedRates() && expense.Currency == null)
                                expense.Currency = target.Currency;
                        }

                        target.Currency = newCurrency;
                    }
                }

                // A proposal-specific override for the travel, when present, supplies default
                // rates ahead of the rate table.
                var rateOverride = sourceBuffer.Travel.GetOverride(proposal)?.DataBuffer;
                foreach (var expense in targetExpenses)
                {
                    if (options.ExpenseRate[expense.Definition])
                    {
                        var sourceExpense = sourceExpenses[expense.Definition.Index];
                        // Unprotected expenses lose their explicit rates and take the source
                        // expense's currency, so the new defaults apply. Protected expenses keep
                        // their rates and currency.
                        if (!expense.HasProtectedRates())
                        {
                            expense.Rate =
                            expense.Rate2 =
                            expense.Rate3 = null;
                            if (multiCurrency)
                                expense.Currency = sourceExpense?.Currency;
                        }
                        
                        var rateOverrideExpense = rateOverride?.GetExpenseBuffer(expense.Definition, false);
                        // An override rate wins over the source rate. A source daily rate of
                        // exactly 0 counts as no default, while 0 is kept for Rate2 and Rate3.
                        var defaultRate1 = rateOverrideExpense?.Rate ?? (sourceExpense == null || sourceExpense.Rate == 0d ? (double?)null : sourceExpense.Rate);
                        var defaultRate2 = rateOverrideExpense?.Rate2 ?? sourceExpense?.Rate2;
                        var defaultRate3 = rateOverrideExpense?.Rate3 ?? sourceExpense?.Rate3;

                        if (defaultRate1.HasValue || defaultRate2.HasValue || defaultRate3.HasValue)
                        {
                            // Defaults are stated in the source currency (the element expense's
                            // currency, then the element's, then the library currency) and
                            // converted into the currency the expense is priced in (its own, then
                            // the assignment's, then the proposal's). For example, 100 at an
                            // exchange rate of 0.9 becomes 90.
                            var expenseCurrency = sourceExpense?.Currency ?? sourceBuffer.Currency ?? proposalLibCurrency;
                            var currency = expense.Currency ?? target.Currency ?? proposalCurrency;
                            if (!ReferenceEquals(expenseCurrency, currency))
                            {
                                double exchangeRate = proposal.GetExchangeRate(expenseCurrency, currency);
                                if (defaultRate1.HasValue)
                                    defaultRate1 *= exchangeRate;
                                if (defaultRate2.HasValue)
                                    defaultRate2 *= exchangeRate;
                                if (defaultRate3.HasValue)
                                    defaultRate3 *= exchangeRate;

                            }
                        }

                        expense.DefaultRate = defaultRate1;
                        expense.DefaultRate2 = defaultRate2;
                        expense.DefaultRate3 = defaultRate3;
                    }
                }
            }

            // Every expense buffer built or touched above is purged after the updates.
            foreach (var expense in targetExpenses)
                expense.Purge();

            // Rules are revalidated because destination, resource and currency may all have
            // changed, and each expense is refreshed so its cached spreads are rebuilt.
            this.InvalidateRules();
            foreach (Expense expense in expenses.items)
                expense.ContentChanged();
        }

        /// <summary>
        /// Applies a destination typed as text. A name that matches a library travel in the rate
        /// table relinks through SetTravel. Any other name becomes a task-specific destination, and
        /// the previously linked travel's default rates are frozen into explicit rates, so the
        /// costs do not change at the moment of unlinking.
        /// </summary>
        private void SetDestination(string name)
        {
            if (SetTravel(name))
                return;

            if (!string.IsNullOrEmpty(name))
            {
                // The handler is notified only when a name leaves a linked travel or replaces an
                // empty free-text name. Renaming one free-text destination to another does not
                // notify it.
                if (dataBuffer.Travel != null || string.IsNullOrEmpty(dataBuffer.DestName))
                    editContext.GetService<ITravelAssignmentHandler>()?.OnCreateTaskSpecificDestination(name);
            }


            dataBuffer.DestName = name;
            if (dataBuffer.Travel == null)
                return;

            // The description is taken from the outgoing travel so the free-text destination keeps
            // it.
            dataBuffer.DestDescr = dataBuffer.Travel.GetDescription(ParentProposal);

            // An expense is counted as rate dependent when a default rate filled at least one
            // unset explicit rate. Those expenses are refreshed afterwards, and the others are
            // purged after their defaults are cleared.
            var rateDependentRules = new DequeBuffer<Expense>(0);
            for (int i = dataBuffer.Expenses.Count - 1; i >= 0; --i)
            {
                var targetExpense = dataBuffer.Expenses.GetAt(i);
                bool rateDependent = false;
                if (targetExpense.Rate == null)
                    rateDependent = (targetExpense.Rate = targetExpense.DefaultRate) != null;

                if (targetExpense.Rate2 == null)
                    rateDependent |= (targetExpense.Rate2 = targetExpense.DefaultRate2) != null;

                if (targetExpense.Rate3 == null)
                    rateDependent |= (targetExpense.Rate3 = targetExpense.DefaultRate3) != null;

                targetExpense.DefaultRate =
                targetExpense.DefaultRate2 =
                targetExpense.DefaultRate3 = null;

                if (rateDependent)
                    rateDependentRules.Add(expenses[targetExpense.Definition.Index]);
                else
                    targetExpense.Purge();
            }

            // The link is cleared only after the defaults have been copied, because the default
            // rates were derived from that travel.
            dataBuffer.Travel = null;
            this.InvalidateRules();
            foreach (var expense in rateDependentRules)
                expense.ContentChanged();
        }

        /// <summary>
        /// Returns true when the name resolves to a library travel that is listed in the proposal's
        /// rate table, or is already linked, in which case nothing changes. Returns false for empty
        /// names, when there is no rate table, or when the name is unknown or not in the table, and
        /// the caller then treats the name as free text.
        /// </summary>
        private bool SetTravel(string name)
        {
            if (string.IsNullOrEmpty(name))
                return false;

            var rateTable = ParentProposal.TravelRateTable;
            if (rateTable == null)
                return false;

            var travel = this.GetLibrary().Travels.Find(name);
            if (travel == null)
                return false;

            if (ReferenceEquals(dataBuffer.Travel, travel))
                return true;

            var rateElement = rateTable.Elements.Find(travel);
            if (rateElement == null)
                return false;

            // Currencies are validated before SetDestination, so a failure leaves the current link
            // untouched.
            EnsureCanApplyRates(rateElement);
            SetDestination(rateElement);
            return true;
        }

        private TravelRateTableElement GetRateTableElement(Travel destination)
        {
            // Returns null when the travel is not in the proposal's rate table. This method
            // requires a travel rate table.
            return ParentProposal.TravelRateTable.Elements.Find(destination);
        }

        /// <summary>
        /// Reapplies the linked travel's rate table data as selected by options, with Default
        /// options when null. It returns without doing anything when no option applies to this
        /// proposal. The assignment must be in edit mode and linked to a travel, otherwise it
        /// throws.
        /// </summary>
        public void Update(TravelUpdateOptions options = null)
        {
            options ??= TravelUpdateOptions.Default;
            if (!options.Any(ParentProposal))
                return;

            using (this.OpenSynchronizationScope())
            {
                EnsureIsEditing();
                if (dataBuffer.Travel == null)
                    throw new InvalidOperationException();

                var rateElement = GetRateTableElement(dataBuffer.Travel);
                // Currencies are only checked when rates are part of the update, since comments
                // and resource info do not depend on them.
                if (options.AnyRate(ParentProposal))
                    EnsureCanApplyRates(rateElement);

                UpdateTravelInfo(rateElement, options);
                ContentChanged();
            }
        }

        /// <summary>
        /// A change is needed only when the assignment has no currency of its own, so its values
        /// are in proposal currency, and at least one expense holds a non-zero rate in that
        /// currency.
        /// </summary>
        bool IProposalCurrencyChangeTarget.NeedsChange()
        {
            return dataBuffer.Currency == null && Expenses.items.Any(expense => expense.NeedsProposalCurrencyChange());
        }

        /// <summary>
        /// Each expense checks NeedsProposalCurrencyChange again and skips the conversion when it
        /// does not need one.
        /// </summary>
        void IProposalCurrencyChangeTarget.Change(ProposalCurrencyChangeOperation operation)
        {
            foreach (var expense in Expenses.items)
                expense.ProposalCurrencyChange(operation.GetExchangeRate());
        }

        /// <summary>
        /// Passes every library object this assignment points to through the resolver: the travel,
        /// resource info and spread references, each expense's resource info, and each expense
        /// buffer's definition.
        /// </summary>
        void ILibraryReferenceContainer.ResolveReferences(ProposalLibraryReferenceResolver resolver)
        {
            var dataBuffer = this.dataBuffer;
            resolver.Resolve(dataBuffer.Travel);
            ResourceAssignmentInfo.ResolveReferences(resolver);
            Spread.ResolveReferences(resolver);
            foreach (var expense in Expenses.items)
                expense.ResourceAssignmentInfo.ResolveReferences(resolver);
            foreach (var expense in dataBuffer.Expenses)
                resolver.Resolve(expense.Definition);
        }

        void IFlexShiftTarget.FlexShift(FlexShiftOperation operation)
        {
            Spread.FlexShift(operation);
        }

        #endregion // Internals

        #region Nested Types

        #region ResourceAssignmentInfo

        /// <summary>
        /// Resource assignment info of the assignment itself, backed directly by
        /// dataBuffer.ResourceAssignmentInfo. The currency is read-only and a resource is optional.
        /// </summary>
        private sealed class DefaultResourceAssignmentInfo : ResourceAssignmentInfo
        {
            public DefaultResourceAssignmentInfo(TravelAssignment owner)
                : base(owner)
            {
            }

            public new TravelAssignment Owner => (TravelAssignment)base.owner;

            internal override IBaseResource GetResourceCore()
            {
                return Owner.dataBuffer.ResourceAssignmentInfo.Resource;
            }

            internal override BurdenPool GetBurdenPoolCore()
            {
                return Owner.dataBuffer.ResourceAssignmentInfo.BurdenPool;
            }

            internal override double? GetFeeCore()
            {
                return Owner.dataBuffer.ResourceAssignmentInfo.Fee;
            }

            internal override RateBand GetRateBandCore()
            {
                return Owner.dataBuffer.ResourceAssignmentInfo.RateBand;
            }

            internal override IResourceFieldStandardValue GetResourceFieldCore(int fieldIndex)
            {
                return Owner.dataBuffer.ResourceAssignmentInfo.ResourceFields.GetValue(fieldIndex);
            }

            internal override IResourceFieldStandardValue GetFieldCore(int fieldIndex)
            {
                return Owner.dataBuffer.ResourceAssignmentInfo.Fields.GetValue(fieldIndex);
            }

            internal override AccountingCalendar GetCalendarCore()
            {
                return Owner.dataBuffer.ResourceAssignmentInfo.Calendar;
            }

            internal override Currency GetCurrencyCore()
            {
                return Owner.dataBuffer.ResourceAssignmentInfo.Currency;
            }

            /// <summary>
            /// No currency is reported through this info. The assignment's currency is handled by
            /// CurrencyProperty.
            /// </summary>
            internal override Currency GetCurrency() => null;

            internal override void SetResourceCore(IBaseResource value)
            {
                Owner.dataBuffer.ResourceAssignmentInfo.Resource = value;
            }

            internal override void SetBurdenPoolCore(BurdenPool value)
            {
                Owner.dataBuffer.ResourceAssignmentInfo.BurdenPool = value;
            }

            internal override void SetFeeCore(double? value)
            {
                Owner.dataBuffer.ResourceAssignmentInfo.Fee = value;
            }

            internal override void SetRateBandCore(RateBand value)
            {
                Owner.dataBuffer.ResourceAssignmentInfo.RateBand = value;
            }

            internal override void SetCalendarCore(AccountingCalendar value)
            {
                Owner.dataBuffer.ResourceAssignmentInfo.Calendar = value;
            }

            internal override void SetResourceFieldCore(int fieldIndex, IResourceFieldStandardValue value)
            {
                Owner.dataBuffer.ResourceAssignmentInfo.ResourceFields.SetValue(fieldIndex, value);
            }

            internal override void SetFieldCore(int fieldIndex, IResourceFieldStandardValue value)
            {
                Owner.dataBuffer.ResourceAssignmentInfo.Fields.SetValue(fieldIndex, value);
            }

            protected override void ApplyResourceFieldDefaults(
                IResourceFieldDefaultValueProvider provider, Func<IResourceFieldDefinition, bool> filter)
            {
                Owner.dataBuffer.ResourceAssignmentInfo.ResourceFields.InitializeDefaults(provider, filter);
            }

            protected override bool IsCurrencyReadOnly()
            {
                return true;
            }

            protected override bool IsResourceRequired()
            {
                return false;
            }

            /// <summary>
            /// After the base applies a new rate type, every expense whose own rate type is no
            /// longer Hours loses its own calendar.
            /// </summary>
            protected override void ApplyRateType(RateType oldValue)
            {
                base.ApplyRateType(oldValue);
                foreach (var expense in Owner.Expenses.items)
                {
                    if (expense.RateType != RateType.Hours)
                        expense.ResourceAssignmentInfo.SetCalendarCore(null);
                }
            }
        }

        #endregion // ResourceAssignmentInfo

        #region SpreadInfo

        /// <summary>
        /// Trip spread of the assignment. Edits run through the assignment's edit context, and
        /// Original is the working buffer.
        /// </summary>
        public sealed class SpreadInfo : General.SpreadInfo
        {
            public SpreadInfo(TravelAssignment owner)
                : base(owner)
            {
            }

            public new TravelAssignment Owner => (TravelAssignment)base.owner;

            internal override SpreadEditContext EditContext
            {
                get => Owner.EditContext.SpreadEditContext;
                set => Owner.EditContext.SpreadEditContext = value;
            }

            internal override SpreadBuffer Original => Owner.dataBuffer.Spread;

            protected override int GetDefaultPrecision()
            {
                // Trip counts default to zero decimal places.
                return 0;
            }

            protected override bool IsReadOnlyCore(BOPropertyDescriptor<General.SpreadInfo> descriptor)
            {
                // The Decimals property is read-only for travel spreads.
                return descriptor.Id == General.PropertyIds.Decimals;
            }

            protected override void UndoCore()
            {
                // Undo copies the edit context's original spread over the working spread.
                var assignment = (TravelAssignment)Owner;
                Copy(assignment.editContext.OriginalDataBuffer.Spread, assignment.dataBuffer.Spread);
            }
        }

        #endregion // SpreadInfo

        #region Descriptor

        /// <summary>
        /// Maps property ids to descriptors. Assignment-level properties are checked first, then
        /// resource assignment, spread and expense descriptors. An id claimed by an earlier group,
        /// such as Currency, is never looked up in a later one.
        /// </summary>
        private sealed class Descriptor : BODescriptor
        {
            #region Overrides

            public override IBOPropertyDescriptor GetPropertyDescriptor(BOPropertyId propertyId)
            {
                if (propertyId == PropertyIds.Name)
                    return NameProperty.GetDescriptor();
                if (propertyId == PropertyIds.Description)
                    return DescriptionProperty.GetDescriptor();
                if (propertyId == PropertyIds.Destination)
                    return DestinationProperty.GetDescriptor();
                if (propertyId == PropertyIds.DestinationName)
                    return DestinationNameProperty.GetDescriptor();
                if (propertyId == PropertyIds.DestinationDescription)
                    return DestinationDescriptionProperty.GetDescriptor();
                if (propertyId == PropertyIds.Currency)
                    return CurrencyProperty.GetDescriptor();

                IBOPropertyDescriptor descriptor;
                if ((descriptor = ResourceAssignmentInfo.TryGetDescriptor(propertyId)) != null)
                    return descriptor;

                if (propertyId == PropertyIds.Comments)
                    return CommentsProperty.GetDescriptor();
                if (propertyId == PropertyIds.People)
                    return PeopleProperty.GetDescriptor();
                if (propertyId == PropertyIds.Days)
                    return DaysProperty.GetDescriptor();
                if (propertyId == PropertyIds.Trips)
                    return TripsProperty.GetDescriptor();
                if (propertyId == PropertyIds.TripCost)
                    return TripCostProperty.GetDescriptor();
                if (propertyId == PropertyIds.TotalCost)
                    return TotalCostProperty.GetDescriptor();
                if ((descriptor = General.SpreadInfo.TryGetDescriptor(propertyId)) != null)
                    return descriptor;

                if ((descriptor = Expense.TryGetPropertyDescriptor(propertyId)) != null)
                    return descriptor;

                return base.GetPropertyDescriptor(propertyId);
            }

            #endregion // Overrides
        }

        #endregion // Descriptor

        #region Properties

        public sealed class NameProperty : BONamePropertyDescriptor<TravelAssignment>
        {
            public static NameProperty GetDescriptor() => sharedDescriptor;

            private NameProperty() { }

            #region BONamePropertyDescriptor<TravelAssignment> Overrides

            protected override BOPropertyValue<string> CoreGetValue(TravelAssignment component)
            {
                return component.dataBuffer.Name;
            }

            protected override void CoreSetValue(TravelAssignment component, BOPropertyValue<string> value)
            {
                component.dataBuffer.Name = value.Value;
            }

            #endregion // BONamePropertyDescriptor<TravelAssignment> Overrides

            private static readonly NameProperty sharedDescriptor = new NameProperty();
        }

        public sealed class DescriptionProperty : BODescriptionPropertyDescriptor<TravelAssignment>
        {
            public static DescriptionProperty GetDescriptor() => sharedDescriptor;

            private DescriptionProperty() { }

            #region BODescriptionPropertyDescriptor<TravelAssignment> Overrides

            protected override BOPropertyValue<string> CoreGetValue(TravelAssignment component)
            {
                return component.dataBuffer.Description;
            }

            protected override void CoreSetValue(TravelAssignment component, BOPropertyValue<string> value)
            {
                component.dataBuffer.Description = value.Value;
            }

            #endregion // BODescriptionPropertyDescriptor<TravelAssignment> Overrides

            private static readonly DescriptionProperty sharedDescriptor = new DescriptionProperty();
        }

        /// <summary>
        /// The linked library travel. Setting it requires an element in the proposal's rate table
        /// with usable currencies, and then loads that element's data.
        /// </summary>
        public sealed class DestinationProperty : BOReferencePropertyDescriptor<TravelAssignment, Travel>
        {
            public static DestinationProperty GetDescriptor() => sharedDescriptor;

            private DestinationProperty() : base(PropertyIds.Destination) { }

            #region BOReferencePropertyDescriptor<TravelAssignment, Travel> Overrides

            protected override BOPropertyAttribute<bool> CoreIsRequired(IComponentContext context)
            {
                return true;
            }

            protected override BOPropertyValue<Travel> CoreGetValue(TravelAssignment component)
            {
                return component.Source;
            }

            protected override BOPropertyAttribute<bool> CoreIsReadOnly(IComponentContext context)
            {
                return BOPropertyAttribute.Dynamic(true);
            }

            protected override bool CoreIsReadOnly(TravelAssignment component)
            {
                // The destination cannot be picked while the proposal has no travel rate table.
                return component.ParentProposal.TravelRateTable == null;
            }

            /// <summary>
            /// The checks run before CoreSetValue, so an invalid travel throws without touching the
            /// buffer.
            /// </summary>
            protected override void EnsureValidValue(TravelAssignment component, BOPropertyValue<Travel> value)
            {
                base.EnsureValidValue(component, value);

                var rateTableElement = component.GetRateTableElement(value.Value);
                if (rateTableElement == null)
                    throw new BOPropertyException(component, this, Core.BOPropertyExceptionMessage.Travel_NotInProposalRateTable);

                component.EnsureCanApplyRates(rateTableElement);
            }

            protected override void CoreSetValue(TravelAssignment component, BOPropertyValue<Travel> value)
            {
                component.SetDestination(value.Value);
            }

            #endregion // BOReferencePropertyDescriptor<TravelAssignment, Travel> Overrides

            private static readonly DestinationProperty sharedDescriptor = new DestinationProperty();
        }

        /// <summary>
        /// The destination as text. Reading returns the linked travel's name when there is one,
        /// otherwise the free-text name. Writing goes through SetDestination(string), which may
        /// link, relink or unlink.
        /// </summary>
        public sealed class DestinationNameProperty : BONamePropertyDescriptor<TravelAssignment>
        {
            public static DestinationNameProperty GetDescriptor() => sharedDescriptor;

            private DestinationNameProperty() : base(PropertyIds.DestinationName) { }

            #region BONamePropertyDescriptor<TravelAssignment> Overrides

            protected override BOPropertyAttribute<string> CoreGetDescription(IComponentContext context)
            {
                return BOPropertyDescription.Destination.Value;
            }

            protected override BOPropertyValue<string> CoreGetValue(TravelAssignment component)
            {
                return component.HasSource ? component.Source.Name : component.dataBuffer.DestName;
            }

            protected override void CoreSetValue(TravelAssignment component, BOPropertyValue<string> value)
            {
                component.SetDestination(value.Value);
            }

            #endregion // BONamePropertyDescriptor<TravelAssignment> Overrides

            private static readonly DestinationNameProperty sharedDescriptor = new DestinationNameProperty();
        }

        /// <summary>
        /// The destination description. It is read from the linked travel for the proposal and is
        /// read-only while linked. Otherwise it is free text.
        /// </summary>
        public sealed class DestinationDescriptionProperty : BODescriptionPropertyDescriptor<TravelAssignment>
        {
            public static DestinationDescriptionProperty GetDescriptor() => sharedDescriptor;

            private DestinationDescriptionProperty() : base(PropertyIds.DestinationDescription) { }

            #region BODescriptionPropertyDescriptor<TravelAssignment> Overrides

            protected override BOPropertyAttribute<string> CoreGetDescription(IComponentContext context)
            {
                return BOPropertyDescription.DestinationDescription.Value;
            }

            protected override BOPropertyAttribute<bool> CoreIsUndefined(IComponentContext context)
            {
                return BOPropertyAttribute.Dynamic(false);
            }

            protected override bool CoreIsUndefined(TravelAssignment component)
            {
                // The description counts as undefined only when there is neither a linked travel
                // nor a free-text name.
                return !component.HasSource && component.dataBuffer.DestName.IsNullOrEmpty();
            }

            protected override BOPropertyAttribute<bool> CoreIsReadOnly(IComponentContext context)
            {
                return BOPropertyAttribute.Dynamic(true);
            }

            protected override bool CoreIsReadOnly(TravelAssignment component)
            {
                return component.HasSource;
            }

            protected override BOPropertyValue<string> CoreGetValue(TravelAssignment component)
            {
                return component.HasSource ? component.Source.GetDescription(component.ParentProposal) : component.dataBuffer.DestDescr;
            }

            protected override void CoreSetValue(TravelAssignment component, BOPropertyValue<string> value)
            {
                component.dataBuffer.DestDescr = value.Value;
            }

            #endregion // BODescriptionPropertyDescriptor<TravelAssignment> Overrides

            private static readonly DestinationDescriptionProperty sharedDescriptor = new DestinationDescriptionProperty();
        }

        public sealed class CommentsProperty : BOCommentsPropertyDescriptor<TravelAssignment>
        {
            public static CommentsProperty GetDescriptor() => sharedDescriptor;

            private CommentsProperty() { }

            #region BOCommentsPropertyDescriptor<TravelAssignment> Overrides

            protected override BOPropertyValue<string> CoreGetValue(TravelAssignment component)
            {
                return component.dataBuffer.Comments;
            }

            protected override void CoreSetValue(TravelAssignment component, BOPropertyValue<string> value)
            {
                component.dataBuffer.Comments = value.Value;
            }

            #endregion // BOCommentsPropertyDescriptor<TravelAssignment> Overrides

            private static readonly CommentsProperty sharedDescriptor = new CommentsProperty();
        }

        public sealed class CurrencyProperty : BOProposalCurrencyPropertyDescriptor<TravelAssignment>
        {
            public static CurrencyProperty GetDescriptor() => sharedDescriptor;

            private CurrencyProperty()
                : base(null)
            {
            }

            protected override Currency GetValueCore(TravelAssignment component)
            {
                return component.dataBuffer.Currency;
            }

            /// <summary>
            /// Each expense's effective currency is captured before the assignment currency
            /// changes. Expenses without their own currency inherit the new value, and
            /// UpdateCurrency converts their default rates from the captured currency.
            /// </summary>
            protected override void CoreSetValue(TravelAssignment component, BOPropertyValue<Currency> value)
            {
                var oldExpenseActualValues = new Currency[component.expenses.Count];
                for (int i = 0; i < oldExpenseActualValues.Length; i++)
                    oldExpenseActualValues[i] = component.expenses[i].Currency;

                component.dataBuffer.Currency = value.Value;

                for (int i = 0; i < oldExpenseActualValues.Length; i++)
                    component.expenses[i].UpdateCurrency(oldExpenseActualValues[i]);
            }

            private static readonly CurrencyProperty sharedDescriptor = new CurrencyProperty();
        }

        public sealed class PeopleProperty : BOIntegerPropertyDescriptor<TravelAssignment, short>
        {
            public static PeopleProperty GetDescriptor() => sharedDescriptor;

            private PeopleProperty(BOPropertyId id) : base(id) { }

            #region BOIntegerPropertyDescriptor<TravelAssignment, short> Overrides

            protected override BOPropertyAttribute<bool> CoreIsRequired(IComponentContext context)
            {
                return true;
            }

            protected override ValueRange<short> CoreGetRange(IComponentContext context)
            {
                // At least one person is required.
                return Range(1, short.MaxValue, RangeBounds.Inclusive);
            }

            protected override BOPropertyValue<short> CoreGetValue(TravelAssignment component)
            {
                return component.PeopleCore;
            }

            /// <summary>
            /// Any change in people invalidates the stored quantities, so formulas and rental car
            /// splits are recalculated.
            /// </summary>
            protected override void CoreSetValue(TravelAssignment component, BOPropertyValue<short> value)
            {
                component.dataBuffer.People = value.Value;
                component.ResetQuantities();
            }

            #endregion // BOIntegerPropertyDescriptor<TravelAssignment, short> Overrides

            private static readonly PeopleProperty sharedDescriptor = new PeopleProperty(PropertyIds.People);
        }

        public sealed class DaysProperty : BODecimalPropertyDescriptor<TravelAssignment>
        {
            public static DaysProperty GetDescriptor() => sharedDescriptor;

            private DaysProperty(BOPropertyId id) : base(id) { }

            #region BODecimalPropertyDescriptor<TravelAssignment> Overrides

            protected override BOPropertyAttribute<bool> CoreIsRequired(IComponentContext context)
            {
                return true;
            }

            protected override int? CoreGetPrecision(IComponentContext context)
            {
                return 2;
            }

            protected override ValueRange<double> CoreGetRange(IComponentContext context)
            {
                // Days must be strictly positive. Fractions are allowed, to two decimal places.
                return Range(0d, null, RangeBounds.Exclusive);
            }

            protected override BOPropertyValue<double> CoreGetValue(TravelAssignment component)
            {
                return component.DaysCore;
            }

            protected override void CoreSetValue(TravelAssignment component, BOPropertyValue<double> value)
            {
                component.dataBuffer.Days = value.Value;
                component.ResetQuantities();
            }

            #endregion // BODecimalPropertyDescriptor<TravelAssignment> Overrides

            private static readonly DaysProperty sharedDescriptor = new DaysProperty(PropertyIds.Days);
        }

        public sealed class TripsProperty : BOIntegerPropertyDescriptor<TravelAssignment, int>
        {
            public static TripsProperty GetDescriptor() => sharedDescriptor;

            private TripsProperty(BOPropertyId id) : base(id) { }

            #region BOIntegerPropertyDescriptor<TravelAssignment, int> Overrides

            protected override BOPropertyAttribute<bool> CoreIsCalculable(IComponentContext context)
            {
                return true;
            }

            protected override BOPropertyValue<int> CoreGetValue(TravelAssignment component)
            {
                return component.CalcTrips();
            }

            #endregion // BOIntegerPropertyDescriptor<TravelAssignment, int> Overrides

            private static readonly TripsProperty sharedDescriptor = new TripsProperty(PropertyIds.Trips);
        }

        public sealed class TripCostProperty : BODecimalPropertyDescriptor<TravelAssignment>
        {
            public static TripCostProperty GetDescriptor() => sharedDescriptor;

            private TripCostProperty(BOPropertyId id) : base(id) { }

            #region BODecimalPropertyDescriptor<TravelAssignment> Overrides

            protected override BOPropertyAttribute<bool> CoreIsCalculable(IComponentContext context)
            {
                return true;
            }

            /// <summary>
            /// Trip cost is reported in proposal currency, consistent with CalcTripCost's
            /// conversions.
            /// </summary>
            protected override Optional<Currency> CoreGetCurrency(TravelAssignment component)
            {
                return component.ParentProposal.Currency;
            }

            protected override BOPropertyValue<double> CoreGetValue(TravelAssignment component)
            {
                return component.CalcTripCost();
            }

            #endregion // BODecimalPropertyDescriptor<TravelAssignment> Overrides

            private static readonly TripCostProperty sharedDescriptor = new TripCostProperty(PropertyIds.TripCost);
        }

        public sealed class TotalCostProperty : BODecimalPropertyDescriptor<TravelAssignment>
        {
            public static TotalCostProperty GetDescriptor() => sharedDescriptor;

            private TotalCostProperty(BOPropertyId id) : base(id) { }

            #region BODecimalPropertyDescriptor<TravelAssignment> Overrides

            protected override BOPropertyAttribute<bool> CoreIsCalculable(IComponentContext context)
            {
                return true;
            }

            /// <summary>
            /// Total cost is reported in proposal currency, since the units spreads are built from
            /// factors converted to it.
            /// </summary>
            protected override Optional<Currency> CoreGetCurrency(TravelAssignment component)
            {
                return component.ParentProposal.Currency;
            }

            protected override BOPropertyValue<double> CoreGetValue(TravelAssignment component)
            {
                return component.CalcTotalCost();
            }

            #endregion // BODecimalPropertyDescriptor<TravelAssignment> Overrides

            private static readonly TotalCostProperty sharedDescriptor = new TotalCostProperty(PropertyIds.TotalCost);
        }

        #endregion // Properties

        #region ExpenseCollection

        /// <summary>
        /// Expenses of one assignment, keyed by definition. Enumeration, counting and positional
        /// access follow the manager's definition collection, so the order and visibility of
        /// definitions decide what callers see.
        /// </summary>
        [DebuggerDisplay("Count = {Count}")]
        public sealed class ExpenseCollection : CoreCollection<Expense>
        {
            /// <summary>
            /// Lookup by definition, using Expense.DefinitionMapper as the key selector.
            /// </summary>
            internal KeyedSetBuffer<TravelExpenseDefinition, Expense> items;

            #region Construction

            internal ExpenseCollection(TravelAssignment parent)
            {
                Parent = parent;
                // One Expense is created for each definition present at construction. The
                // collection is then marked initialized and loaded.
                items = new KeyedSetBuffer<TravelExpenseDefinition, Expense>(Definitions.CoreCount, Expense.DefinitionMapper);
                foreach (TravelExpenseDefinition definition in Definitions.items)
                    items.Add(new Expense(this, definition));

                SetStateFlags(StateFlags.Initialized | StateFlags.Loaded, true);
            }

            #endregion // Construction

            #region Properties

            public TravelAssignment Parent { get; }

            public TravelExpenseDefinitionCollection Definitions => Parent.Manager.ExpenseDefinitions;

            #endregion // Properties

            #region Indexers

            /// <summary>
            /// A position maps to the definition at that position in Definitions, not to an
            /// insertion order in items.
            /// </summary>
            public Expense this[int index]
            {
                get
                {
                    using (OpenAccessibleScope())
                        return GetAt(index);
                }
            }

            #endregion // Indexers

            #region Behavior

            /// <summary>
            /// Filtering by unrestricted or hidden status is delegated to the definitions. Each
            /// definition returned must have an entry in items.
            /// </summary>
            public override IEnumerable<Expense> Items(bool unrestricted = false, bool includeHidden = false)
            {
                return Definitions.Items(unrestricted, includeHidden).Select(e => items[e]);
            }

            #endregion // Behavior

            #region Overrides

            /// <summary>
            /// The count comes from the definitions, not from items.
            /// </summary>
            internal override int CoreCount => Definitions.CoreCount;

            protected override CoreObject GetParentObject()
            {
                return Parent;
            }

            #endregion // Overrides

            #region Helpers

            private Expense GetAt(int index)
            {
                return items[Definitions[index]];
            }

            /// <summary>
            /// Attaches every expense to the owning task's resource assignment list.
            /// OnParentDetached below removes them again.
            /// </summary>
            internal void OnParentAttached()
            {
                foreach (var expense in items)
                    Parent.ParentTask.resourceAssignments.Attach(expense);
            }

            internal void OnParentDetached()
            {
                foreach (var expense in items)
                    Parent.ParentTask.resourceAssignments.Detach(expense);
            }

            internal void OnUserDefinedExpenseAttached(TravelExpenseDefinition source)
            {
                var travelExpense = new Expense(this, source);
                items.Add(travelExpense);
                Parent.ParentTask.resourceAssignments.Attach(travelExpense);
            }

            internal void OnUserDefinedExpenseDetached(TravelExpenseDefinition source)
            {
                // A definition without an expense is ignored. Otherwise the expense is detached
                // from the task before being disposed.
                if (!items.Remove(source, out var travelExpense))
                    return;

                Parent.ParentTask.resourceAssignments.Detach(travelExpense);
                travelExpense.Dispose();
            }

            internal void OnUserDefinedExpenseQtyFormulaChanged(TravelExpenseDefinition source)
            {
                if (!items.TryGetItem(source, out var travelExpense))
                    return;

                travelExpense.OnDefaultQtyFormulaChanged();
            }

            #endregion // Helpers
        }

        #endregion // ExpenseCollection

        #region Expense

        /// <summary>
        /// One expense line of an assignment. Its persistent values live in the parent buffer under
        /// its definition. It caches a CalcState and its units and heads spreads, and
        /// InvalidateSpreads drops all three. State flags such as Editing and Disposed are read
        /// from the parent.
        /// </summary>
        public sealed class Expense : CoreObject, IBOComponent, ICurrencyProvider, IResourceAssignmentInfoContainer, IResourceSpreadContainer,
            ISpreadContainer, IResourceAssignmentProvider, ICoreResourceAssignment, IResourceAssignment, ITaskInfoProvider, INameProvider
        {
            /// <summary>
            /// Key selector for KeyedSetBuffer, keyed by definition.
            /// </summary>
            public static readonly IMapper<Expense, TravelExpenseDefinition> DefinitionMapper = Mappers.Select<Expense, TravelExpenseDefinition>(e => e.definition);

            #region ResourceAssignmentInfo

            /// <summary>
            /// Resource assignment info of an expense. Its own values come from the expense buffer,
            /// and unset values fall back to the assignment's info, so expenses inherit the
            /// assignment's settings.
            /// </summary>
            private sealed class ExpenseResourceAssignmentInfo : ResourceAssignmentInfo
            {
                public ExpenseResourceAssignmentInfo(Expense owner)
                    : base(owner)
                {
                }

                public new Expense Owner => (Expense)base.owner;

                protected override bool IsResourceRequired()
                {
                    return false;
                }

                protected override BOBrokenRuleType GetResourceInfoMapBrokenRuleType()
                {
                    return BOBrokenRuleType.Error;
                }

                /// <summary>
                /// Resolution order: the expense's own resource, then the assignment's resource,
                /// and for user-defined expenses finally the resource of the Miscellaneous expense.
                /// Otherwise null.
                /// </summary>
                internal override IBaseResource GetResource() =>
                    GetResourceCore() ?? (Owner.ParentDataBuffer.ResourceAssignmentInfo.Resource ??
                    (Owner.Type.IsUserDefined() ? Owner.ParentDataBuffer.GetExpense(Owner.Definition.ParentCollection.Miscellaneous).Resource : null));

                internal override IBaseResource GetResourceCore()
                {
                    return Owner.DataBuffer.Resource;
                }

                internal override void SetResourceCore(IBaseResource value)
                {
                    Owner.DataBuffer.Resource = value;
                }

                internal override BurdenPool GetBurdenPool()
                {
                    return GetBurdenPoolCore() ?? Owner.ParentDataBuffer.ResourceAssignmentInfo.BurdenPool;
                }

                internal override BurdenPool GetBurdenPoolCore()
                {
                    return Owner.DataBuffer.BurdenPool;
                }

                internal override void SetBurdenPoolCore(BurdenPool value)
                {
                    Owner.DataBuffer.BurdenPool = value;
                }

                /// <summary>
                /// An expense's own calendar wins. The assignment's calendar is inherited only when
                /// the expense's rate type is Hours.
                /// </summary>
                internal override AccountingCalendar GetCalendar()
                {
                    var calendar = GetCalendarCore();
                    if (calendar == null)
                    {
                        if (Owner.RateType != RateType.Hours)
                            return null;

                        calendar = Owner.ParentDataBuffer.ResourceAssignmentInfo.Calendar;
                    }

                    return calendar;
                }

                internal override AccountingCalendar GetCalendarCore()
                {
                    return Owner.DataBuffer.Calendar;
                }

                internal override void SetCalendarCore(AccountingCalendar value)
                {
                    Owner.DataBuffer.Calendar = value;
                }

                internal override double? GetFee()
                {
                    return GetFeeCore() ?? Owner.ParentDataBuffer.ResourceAssignmentInfo.Fee;
                }

                internal override double? GetFeeCore()
                {
                    return Owner.DataBuffer.Fee;
                }

                internal override void SetFeeCore(double? value)
                {
                    Owner.DataBuffer.Fee = value;
                }

                internal override RateBand GetRateBand()
                {
                    return GetRateBandCore() ?? Owner.ParentDataBuffer.ResourceAssignmentInfo.RateBand;
                }

                internal override RateBand GetRateBandCore()
                {
                    return Owner.DataBuffer.RateBand;
                }

                internal override void SetRateBandCore(RateBand value)
                {
                    Owner.DataBuffer.RateBand = value;
                }

                /// <summary>
                /// Resource field values fall back one field at a time, so an expense can override
                /// some fields and inherit the rest.
                /// </summary>
                internal override IResourceFieldStandardValue GetResourceField(int fieldIndex)
                {
                    var result = GetResourceFieldCore(fieldIndex);
                    if (result == null)
                        result = Owner.ParentDataBuffer.ResourceAssignmentInfo.ResourceFields.GetValue(fieldIndex);

                    return result;
                }

                internal override IResourceFieldStandardValue GetResourceFieldCore(int fieldIndex)
                {
                    return Owner.DataBuffer.GetResourceField(fieldIndex);
                }

                internal override void SetResourceFieldCore(int fieldIndex, IResourceFieldStandardValue value)
                {
                    Owner.DataBuffer.SetResourceField(fieldIndex, value);
                }

                protected override void ApplyResourceFieldDefaults(
                    IResourceFieldDefaultValueProvider provider, Func<IResourceFieldDefinition, bool> filter)
                {
                    Owner.DataBuffer.ApplyResourceFieldDefaults(provider, filter);
                }

                internal override IResourceFieldStandardValue GetField(int fieldIndex)
                {
                    var result = GetFieldCore(fieldIndex);
                    if (result == null)
                        result = Owner.ParentDataBuffer.ResourceAssignmentInfo.Fields.GetValue(fieldIndex);

                    return result;
                }

                internal override IResourceFieldStandardValue GetFieldCore(int fieldIndex)
                {
                    return Owner.DataBuffer.GetField(fieldIndex);
                }

                internal override void SetFieldCore(int fieldIndex, IResourceFieldStandardValue value)
                {
                    Owner.DataBuffer.SetField(fieldIndex, value);
                }

                protected override bool IsCurrencyReadOnly()
                {
                    return true;
                }

                internal override Currency GetCurrency() => null;

                internal override Currency GetCurrencyCore()
                {
                    return Owner.DataBuffer.Currency;
                }
            }

            #endregion // ResourceAssignmentInfo

            #region SpreadInfo

            /// <summary>
            /// Calculated units or equivalent-heads spread of an expense. It cannot be edited: the
            /// edit context throws, and the values are rebuilt from the assignment's trip spread.
            /// </summary>
            public sealed class SpreadInfo : ResourceSpreadInfo
            {
                public SpreadInfo(Expense owner, ResourceAmountType type)
                    : base(owner, type)
                {
                }

                public new Expense Owner => (Expense)base.owner;

                internal override SpreadEditContext EditContext
                {
                    get => throw new InvalidOperationException();
                    set => throw new InvalidOperationException();
                }

                /// <summary>
                /// Returns the cached buffer for the amount type. These caches are null after
                /// InvalidateSpreads until CalculateCore fills them.
                /// </summary>
                internal override SpreadBuffer Original
                {
                    get
                    {
                        if (amountType == ResourceAmountType.Units)
                            return Owner.unitSpreadBuffer;

                        return Owner.headSpreadBuffer;
                    }
                }

                protected override bool IsCalculable()
                {
                    return true;
                }

                protected override RateType GetRateType()
                {
                    return Owner.InternalRateType;
                }

                /// <summary>
                /// Units are the assignment's trip spread times per-trip cost factors from
                /// CalcState. Heads are derived from the units spread and the resource assignment
                /// info.
                /// </summary>
                protected override void CalculateCore()
                {
                    var owner = Owner;

                    if (amountType == ResourceAmountType.Units)
                    {
                        owner.unitSpreadBuffer = CreateUnitsBuffer(
                            owner.parentCollection.Parent.Spread, owner.EnsureCalcState().GetFactors());
                    }
                    else
                    {
                        owner.headSpreadBuffer = CreateHeadsBuffer(
                            Owner.UnitsSpread, Owner.ResourceAssignmentInfo, true);
                    }
                }

                protected override void InvalidateCalculation()
                {
                    // Clearing one spread clears both buffers and the calc state, because heads
                    // depend on units and units depend on the state.
                    Owner.InvalidateSpreads();
                }

                protected override int GetDefaultPrecision()
                {
                    // No default precision is set for expense spreads.
                    return -1;
                }
            }

            #endregion // SpreadInfo

            #region CalcState

            /// <summary>
            /// Cost model for one expense, built on first use and dropped by InvalidateSpreads. It
            /// splits the cost into a static part (quantities times fixed rates, in the expense's
            /// currency) and up to three timephased slots (0 daily, 1 weekly, 2 monthly). Each slot
            /// has a quantity and a bitmask selecting which entries of rateProviders to try, in
            /// order. GetFactors turns this into a constant factor or a cost per period.
            /// </summary>
            internal class CalcState
            {
                private TravelAssignment.Expense source;
                private Proposal proposal;
                private Currency sourceCurrency;
                private Currency proposalCurrency;
                private Currency rateElementExpenseCurrency;
                /// <summary>
                /// True when the expense currency differs from the proposal currency, so costs must
                /// be converted.
                /// </summary>
                private bool conversionToProposal;
                /// <summary>
                /// True when the rate table expense's currency differs from the expense currency,
                /// so timephased rates must be converted.
                /// </summary>
                private bool conversionFromElement;
                /// <summary>
                /// The part of the cost that does not vary with time, in the expense currency.
                /// </summary>
                private double staticCost;
                /// <summary>
                /// A fixed conversion rate to proposal currency. A value of 0 means it is looked up
                /// per period.
                /// </summary>
                private double staticExchangeRateToProposal;
                private double staticExchangeRateFromElementExpenseCurrency;
                /// <summary>
                /// Rate providers in the order they are tried. Override providers are placed before
                /// the rate table providers of the same tier.
                /// </summary>
                private IRateProvider[] rateProviders;
                private CostInfo[] costInfo;
                /// <summary>
                /// Bit i is set when costInfo[i] holds a timephased slot.
                /// </summary>
                private int activeRatesMask;
                /// <summary>
                /// Per rate type cache of GetAverageRate results, valid for the lifetime of this
                /// state.
                /// </summary>
                private double?[] averageRates;

                #region ### ctor(s)

                public CalcState(Expense source)
                {
                    Initialize(source);
                }
                #endregion // ### ctor(s)


                #region CalcState initialization

                private void Initialize(Expense source)
                {
                    this.source = source;
                    costInfo = new CostInfo[3];
                    proposal = source.ParentProposal;
                    var assignment = source.Parent;
                    var sourceCurrency = source.Currency;
                    var proposalCurrency = proposal.Currency;
                    // Both lookups yield null for unlinked assignments or when no table or
                    // override exists, and the expense then prices only from its buffer.
                    var rateTableElement = proposal.TravelRateTable?.Elements.Find(assignment.Source);
                    var rateOverrideExpense = proposal.TravelRateOverrides?.FindInternal(assignment.Source)?.Expenses[source.definition.index];
                    bool timephased = proposal.TravelRateTimescale != TimeUnit.Undefined;
                    var rateElementExpense = rateTableElement?.Expenses[source.definition.index];
                    var dataBuffer = source.DataBuffer;
                    rateProviders = null;
                    // The daily rate is static when rates are not timephased, when there is no
                    // table expense, or when an explicit Rate is stored.
                    bool addRate = !timephased || rateElementExpense == null || dataBuffer.Rate != null;
                    // One slot is reserved for the table's daily rate provider. The rental car
                    // branch adds slots for monthly and weekly providers and doubles the count
                    // when an override exists.
                    int providersCount = rateElementExpense != null ? 1 : 0;
                    int activeRates = 0;
                    int loadDataExchangeMask = 0;
                    int freeCostRateMask = 0;
                    int rateProvidersMask = 0;
                    // rateMask is the bit of the next provider added. Each provider added shifts
                    // it left by one, so bit k of any mask refers to rateProviders[k].
                    int rateMask = 1;
                    double quantity = 0d;
                    double quantity2 = 0d;
                    double defaultQty = 0d;
                    if (source.Type.IsRentalCar())
                    {
                        bool firstValid = false;
                        // In single-quantity mode only the tier actually billed is used. Otherwise
                        // every enabled tier is priced.
                        bool quantityCalculable = source.Parent.SingleQtyMode;
                        bool enableWeekyRate = source.Parent.EnableWeeklyRate;
                        // timephasedRate3 and timephasedRate2 are true when that tier is priced
                        // statically: no timescale, no table expense, or an explicit rate is
                        // stored.
                        bool timephasedRate3 = !timephased || rateElementExpense == null || dataBuffer.Rate3 != null;
                        bool timephasedRate2 = !timephased || rateElementExpense == null || dataBuffer.Rate2 != null;
                        bool enableMonthlyRate = quantityCalculable ? source.Parent.UseMonthlyRate : source.Parent.EnableMonthlyRate;
                        // Monthly and weekly tiers use timephased providers only when they are
                        // enabled and not priced statically.
                        bool useRate3 = enableMonthlyRate && !timephasedRate3;
                        bool enableWeeklyRate = quantityCalculable ? source.Parent.UseWeeklyRate : source.Parent.EnableWeeklyRate;
                        bool useRate2 = enableWeeklyRate && !timephasedRate2;
                        if (useRate3)
                            ++providersCount;

                        // Rate2 providers are also needed when only the monthly tier is
                        // timephased, because a monthly slot falls back to Rate2 and then to Rate.
                        if (enableWeekyRate && (useRate3 || useRate2))
                            ++providersCount;

                        if (rateOverrideExpense != null)
                            providersCount *= 2;

                        if (providersCount != 0)
                            rateProviders = new IRateProvider[providersCount];

                        var quantities = source.Parent.GetRentalCarQuantities(dataBuffer);
                        // Monthly quantity. In single-quantity mode the whole quantity sits in the
                        // first slot and goes here when whole months are billed.
                        if (enableMonthlyRate)
                        {
                            quantity2 = quantityCalculable ? quantities.Item1 : quantities.Item3;
                            if (quantity2 != 0d)
                            {
                                if (useRate3)
                                {
                                    if (rateOverrideExpense != null)
                                    {
                                        // Monthly slot providers: the override's Rate3 first, then
                                        // the table's. Both bits join loadDataExchangeMask, which
                                        // becomes the monthly slot's mask.
                                        rateProviders[activeRates++] = rateOverrideExpense.GetRateDefinition(TravelRateType.Rate3);
                                        loadDataExchangeMask += rateMask;
                                        rateMask <<= 1;
                                    }

                                    rateProviders[activeRates++] = rateElementExpense.GetRateDefinition(TravelRateType.Rate3);
                                    loadDataExchangeMask += rateMask;
                                    rateMask <<= 1;
                                }
                                else
                                {
                                    staticCost += quantity2 * dataBuffer.ActualRate3;
                                }

                                // In single-quantity mode, marking firstValid keeps the quantity
                                // from being priced again by the weekly and daily stages.
                                firstValid = quantityCalculable;
                            }
                            else
                                useRate3 = false;
                        }

                        if (enableWeekyRate)
                        {
                            // Weekly quantity. In single-quantity mode it takes the whole quantity
                            // only when no monthly tier took it and weekly rates are billed.
                            // Otherwise the weekly slot of the split is used.
                            defaultQty = quantityCalculable ? firstValid || !enableWeeklyRate ? 0 : quantities.Item1 : quantities.Item2;
                            if (defaultQty != 0d || quantity2 != 0d)
                            {
                                if (useRate2 || useRate3)
                                {
                                    if (rateOverrideExpense != null)
                                    {
                                        // Rate2 providers serve the monthly slot as a fallback
                                        // when useRate3 is true, and the weekly slot when useRate2
                                        // is true and the quantity was not already taken.
                                        rateProviders[activeRates++] = rateOverrideExpense.GetRateDefinition(TravelRateType.Rate2);
                                        if (useRate3)
                                            loadDataExchangeMask += rateMask;

                                        if (useRate2 && !firstValid)
                                            freeCostRateMask += rateMask;

                                        rateMask <<= 1;
                                    }

                                    rateProviders[activeRates++] = rateElementExpense.GetRateDefinition(TravelRateType.Rate2);
                                    if (useRate3)
                                        loadDataExchangeMask += rateMask;

                                    if (useRate2 && !firstValid)
                                        freeCostRateMask += rateMask;

                                    rateMask <<= 1;
                                }

                                // A weekly tier priced statically adds its cost here instead of
                                // using a slot.
                                if (!firstValid && timephasedRate2)
                                    staticCost += defaultQty * dataBuffer.ActualRate2;

                                firstValid = quantityCalculable;
                            }
                        }

                        // Whatever was not taken by a higher tier is priced at the daily rate.
                        if (!firstValid)
                            quantity = quantities.Item1;
                    }
                    else
                    {
                        // Other types have a single base quantity (per-diem units, for example),
                        // with one or two daily rate providers when timephased.
                        quantity = source.Parent.GetCostBaseQuantity(dataBuffer);
                        if (rateElementExpense != null && timephased)
                            rateProviders = new IRateProvider[rateOverrideExpense != null ? 2 : 1];
                    }

                    // The daily Rate providers come last, override first. They are also appended
                    // to a non-empty monthly or weekly mask as the final fallback. With an
                    // override and both timephased tiers the order is override Rate3, table Rate3,
                    // override Rate2, table Rate2, override Rate, table Rate, and the monthly mask
                    // is 63, the weekly mask 60 and the daily mask 48.
                    if (rateOverrideExpense != null && timephased)
                    {
                        rateProviders[activeRates++] = rateOverrideExpense.GetRateDefinition(TravelRateType.Rate);
                        if (loadDataExchangeMask != 0)
                            loadDataExchangeMask += rateMask;
                        if (freeCostRateMask != 0)
                            freeCostRateMask += rateMask;

                        rateProvidersMask += rateMask;
                        rateMask <<= 1;
                    }

                    if (rateElementExpense != null && timephased)
                    {
                        rateProviders[activeRates++] = rateElementExpense.GetRateDefinition(TravelRateType.Rate);
                        if (loadDataExchangeMask != 0)
                            loadDataExchangeMask += rateMask;
                        if (freeCostRateMask != 0)
                            freeCostRateMask += rateMask;

                        rateProvidersMask += rateMask;
                    }

                    // Registers the monthly slot 2 and the weekly slot 1 only when they have a
                    // provider mask and a non-zero quantity.
                    if (loadDataExchangeMask != 0 && quantity2 != 0d)
                        AddMul(2, quantity2, loadDataExchangeMask);

                    if (freeCostRateMask != 0 && defaultQty != 0d)
                        AddMul(1, defaultQty, freeCostRateMask);

                    if (quantity != 0d)
                    {
                        // A static daily rate adds to staticCost, and a timephased one becomes
                        // slot 0.
                        if (addRate)
                            staticCost += dataBuffer.ActualRate * quantity;
                        else
                            AddMul(0, quantity, rateProvidersMask);
                    }

                    var exchangeRateTable = proposal.ExchangeRateTable;
                    var exchangeRateTableScale = exchangeRateTable?.InternalTimescale ?? TimeUnit.Undefined;

                    staticExchangeRateToProposal = 0d;
                    // A fixed conversion is precomputed only when the exchange rate table has no
                    // timescale. Otherwise the rate stays 0 and GetCost looks it up per period.
                    if ((conversionToProposal = !ReferenceEquals(sourceCurrency, proposalCurrency)) &&
                        exchangeRateTableScale == TimeUnit.Undefined)
                    {
                        staticExchangeRateToProposal = proposal.GetExchangeRate(sourceCurrency, proposalCurrency);
                    }

                    this.sourceCurrency = sourceCurrency;
                    this.proposalCurrency = proposalCurrency;

                    staticExchangeRateFromElementExpenseCurrency = 0d;
                    // Table rates are stated in the table expense's currency. The same static or
                    // per-period rule applies to converting them into the expense currency.
                    if ((conversionFromElement = rateElementExpense != null && !ReferenceEquals(rateElementExpense.Currency, sourceCurrency)))
                    {
                        rateElementExpenseCurrency = rateElementExpense.Currency;
                        if (exchangeRateTableScale == TimeUnit.Undefined)
                        {
                            staticExchangeRateFromElementExpenseCurrency = 
                                proposal.GetExchangeRate(rateElementExpenseCurrency, sourceCurrency);
                        }
                    }
                }

                /// <summary>
                /// Activates slot rateIndex with its quantity and the providers to try for it.
                /// </summary>
                private void AddMul(int rateIndex, double quantity, int providersMask)
                {
                    int rateMask = (1 << rateIndex);
                    activeRatesMask |= rateMask;
                    costInfo[rateIndex].Quantity = quantity;
                    costInfo[rateIndex].ProvidersMask = providersMask;
                }

                #endregion // CalcState initialization

                /// <summary>
                /// A constant state yields one fixed factor per trip. Otherwise the factors cache
                /// calls GetCost for each period.
                /// </summary>
                public SpreadInfo.FactorsCache GetFactors()
                {
                    if (!IsConstant())
                        return new SpreadInfo.FactorsCache(GetCost);

                    return new SpreadInfo.FactorsCache(GetStaticCost());
                }

                /// <summary>
                /// Constant when no timephased slot is active and any currency conversion uses a
                /// static exchange rate.
                /// </summary>
                public bool IsConstant()
                {
                    if (activeRatesMask == 0)
                    {
                        if (conversionToProposal || conversionFromElement)
                            return (proposal.ExchangeRateTable?.Timescale ?? TimeUnit.Undefined) == TimeUnit.Undefined;

                        return true;
                    }

                    return false;
                }

                /// <summary>
                /// Average of the slot's period rates, weighted by the trip amounts of the periods
                /// given. For example, 3 trips at 100 and 1 trip at 120 give 105. rateType's
                /// numeric value selects the slot, and the result is cached until the state is
                /// dropped. Zero trips give 0.
                /// </summary>
                public double GetAverageRate(TravelRateType rateType, IEnumerable<KeyValuePair<TimeFrame, double>> periods)
                {
                    int index = (byte)rateType;
                    var result = (averageRates ?? (averageRates = new double?[3]))[index];
                    if (result != null)
                        return (double)result;

                    double cost = 0d, quantity = 0d;
                    foreach (var item in periods)
                    {
                        double periodCost = GetRate(item.Key, index) * item.Value;
                        cost += periodCost;
                        quantity += item.Value;
                    }

                    return (averageRates[index] = (quantity != 0d ? cost / quantity : 0d)).Value;
                }

                private double GetStaticCost()
                {
                    // Only reached for constant states, where a needed conversion has a static
                    // rate.
                    if (!conversionToProposal)
                        return staticCost;

                    return staticExchangeRateToProposal * staticCost;
                }

                /// <summary>
                /// Cost per trip in proposal currency for one period: the cost in expense currency,
                /// then converted with the fixed rate or the period's exchange rate.
                /// </summary>
                private double GetCost(TimeFrame period)
                {
                    double result = GetSourceCost(period);
                    if (conversionToProposal)
                    {
                        if (staticExchangeRateToProposal != 0d)
                            result *= staticExchangeRateToProposal;
                        else
                            result *= proposal.GetExchangeRate(sourceCurrency, proposalCurrency, period);
                    }

                    return result;
                }

                /// <summary>
                /// Adds quantity times period rate for each active slot to the static cost, walking
                /// the bits of activeRatesMask from slot 0 upward.
                /// </summary>
                private double GetSourceCost(TimeFrame period)
                {
                    double result = staticCost;
                    int rateMask = activeRatesMask, i = 0;
                    while (rateMask != 0)
                    {
                        if ((rateMask & 1) != 0)
                            result += costInfo[i].Quantity * GetRate(period, i);

                        rateMask >>= 1;
                        ++i;
                    }

                    return result;
                }

                /// <summary>
                /// Blends the rate periods of the proposal's travel timescale that overlap period,
                /// weighted by their integer weights. For example, weights 2 and 1 with rates 100
                /// and 130 give (200 + 130) / 3 = 110. The result is then converted from the table
                /// expense's currency when that differs.
                /// </summary>
                private double GetRate(TimeFrame period, int index)
                {
                    var result = 0d;
                    int count = 0;
                    var periods = proposal.GetWeightedRatePeriods(period, proposal.TravelRateTimescale);
                    foreach (var item in periods)
                    {
                        result += GetDetailedPeriodRate(item.Key, index) * item.Value;
                        count += item.Value;
                    }

                    if (count > 1)
                        result /= count;

                    if (!conversionFromElement)
                        return result;

                    if (staticExchangeRateFromElementExpenseCurrency != 0)
                        return result * staticExchangeRateFromElementExpenseCurrency;

                    return result * proposal.GetExchangeRate(rateElementExpenseCurrency, sourceCurrency, period);
                }

                /// <summary>
                /// Returns the first defined rate among the slot's providers, in provider order, so
                /// overrides win over the table and, for monthly, Rate3 wins over Rate2 and Rate.
                /// Gives 0 if none is defined for the period.
                /// </summary>
                private double GetDetailedPeriodRate(TimeFrame period, int index)
                {
                    int providerIndex = 0;
                    for (int rateMask = costInfo[index].ProvidersMask; rateMask != 0; rateMask >>= 1)
                    {
                        if ((rateMask & 1) != 0)
                        {
                            var rate = rateProviders[providerIndex].GetRate(period);
                            if (rate.IsDefined)
                                return rate.Value;
                        }

                        ++providerIndex;
                    }

                    return 0d;
                }

                private struct CostInfo
                {
                    public double Quantity;
                    public int ProvidersMask;
                }
            }

            #endregion // CalcState

            #region Children

            private ExpenseCollection parentCollection;
            private TravelExpenseDefinition definition;
            /// <summary>
            /// Built lazily by EnsureCalcState and dropped by InvalidateSpreads.
            /// </summary>
            private CalcState calcState;
            private SpreadBuffer unitSpreadBuffer;
            private SpreadBuffer headSpreadBuffer;

            #endregion // Children

            #region Properties

            /// <summary>
            /// Every wrapper here is created fresh on each read and holds only the owner.
            /// </summary>
            public ResourceAssignmentInfo ResourceAssignmentInfo => new ExpenseResourceAssignmentInfo(this);

            public General.SpreadInfo Spread => UnitsSpread;

            public ResourceSpreadInfo UnitsSpread => new SpreadInfo(this, ResourceAmountType.Units);

            public ResourceSpreadInfo EquivalentHeadsSpread => new SpreadInfo(this, ResourceAmountType.EquivalentHeads);

            ResourceSpreadInfo IResourceSpreadContainer.Spread => UnitsSpread;

            public RateType RateType
            {
                get
                {
                    EnsureIsAccessible();
                    return InternalRateType;
                }
            }

            /// <summary>
            /// Same as RateType without the accessibility check, for internal calculations.
            /// </summary>
            internal RateType InternalRateType
            {
                get
                {
                    var resourceAssignmentInfo = new ExpenseResourceAssignmentInfo(this);
                    return ParentProposal.GetRateType(
                        resourceAssignmentInfo.GetResource(), resourceAssignmentInfo.GetRateBand());
                }
            }

            private CalcState EnsureCalcState()
            {
                return calcState ?? (calcState = new CalcState(this));
            }

            /// <summary>
            /// Called whenever the expense changes. The next spread read rebuilds the calc state
            /// and both spreads.
            /// </summary>
            internal void InvalidateSpreads()
            {
                calcState = null;
                unitSpreadBuffer = null;
                headSpreadBuffer = null;
            }

            #endregion // Properties

            #region Construction

            internal Expense(ExpenseCollection parentCollection, TravelExpenseDefinition definition)
            {
                this.parentCollection = parentCollection;
                this.definition = definition;
                SetStateFlags(StateFlags.Initialized, true);
            }

            protected override string GetComponentDescription() => BODescription.Expense;

            #endregion // Construction

            #region Behavior

            /// <summary>
            /// Maps expense property ids to descriptors, returning null so that TravelAssignment's
            /// descriptor can continue with its base lookup.
            /// </summary>
            internal static IBOPropertyDescriptor TryGetPropertyDescriptor(BOPropertyId propertyId)
            {
                if (propertyId == PropertyIds.Currency)
                    return CurrencyProperty.GetDescriptor();

                IBOPropertyDescriptor descriptor;
                if ((descriptor = ResourceAssignmentInfo.TryGetDescriptor(propertyId)) != null)
                    return descriptor;

                if (propertyId == PropertyIds.ExpenseQuantity)
                    return QuantityProperty.GetDescriptor();
                if (propertyId == PropertyIds.ExpenseQuantity2)
                    return Quantity2Property.GetDescriptor();
                if (propertyId == PropertyIds.ExpenseQuantity3)
                    return Quantity3Property.GetDescriptor();
                if (propertyId == PropertyIds.Protected)
                    return ProtectedProperty.GetDescriptor();
                if (propertyId == PropertyIds.ExpenseRate)
                    return RateProperty.GetDescriptor();
                if (propertyId == PropertyIds.ExpenseRate2)
                    return Rate2Property.GetDescriptor();
                if (propertyId == PropertyIds.ExpenseRate3)
                    return Rate3Property.GetDescriptor();
                if (propertyId == PropertyIds.Cost)
                    return CostProperty.GetDescriptor();
                return null;
            }

            /// <summary>
            /// Weekly quantity and rate fields exist only when the definition supports Rate2 and
            /// the manager allows weekly quantities.
            /// </summary>
            private bool SupportsWeeklyQty()
            {
                return definition.SupportsRate2() && Parent.EnableWeeklyQty;
            }

            private bool SupportsMonthlyQty()
            {
                return definition.SupportsRate3() && Parent.EnableMonthlyQty;
            }

            internal (double, double, double) GetRentalCarQuantities() => Parent.GetRentalCarQuantities(DataBuffer);

            /// <summary>
            /// Average timephased rate over the assignment's trip spread for this rate type.
            /// </summary>
            internal double GetCalcStateRate(TravelRateType rateType)
            {
                return EnsureCalcState().GetAverageRate(rateType, Parent.Spread.GetIterator());
            }

            /// <summary>
            /// A rate is calculated only when no explicit value is stored and timephased rates
            /// apply.
            /// </summary>
            private bool IsRateCalculable(TravelRateType rateType)
            {
                return DataBuffer.GetRate(rateType) == null && Parent.UseTimephasedRates;
            }

            /// <summary>
            /// Rate goes through the assignment, so the rental car tier and per-diem rules apply.
            /// Rate2 and Rate3 use the stored actual value without a timescale, and otherwise an
            /// explicit value or the CalcState average.
            /// </summary>
            private double GetRate(TravelRateType rateType)
            {
                var dataBuffer = DataBuffer;
                if (rateType.IsRate())
                    return Parent.GetRate(dataBuffer);

                if (!Parent.UseTimephasedRates)
                    return dataBuffer.GetActualRate(rateType);

                return dataBuffer.GetRate(rateType) ?? GetCalcStateRate(rateType);
            }

            /// <summary>
            /// Every rate edit may change the protection state, so AutoProtect runs after the value
            /// is stored.
            /// </summary>
            private void SetRate(TravelRateType rateType, double? value)
            {
                var dataBuffer = DataBuffer;
                if (rateType.IsRate())
                    Parent.SetRate(dataBuffer, value);
                else if (rateType.IsRate2())
                    dataBuffer.Rate2 = value;
                else
                    dataBuffer.Rate3 = value;

                AutoProtect();
            }

            /// <summary>
            /// Cost in the expense's own currency. CalcTripCost converts it to proposal currency.
            /// </summary>
            internal double GetCost()
            {
                return Parent.CalcCost(DataBuffer);
            }

            #endregion // Behavior

            #region General

            public TravelAssignment Parent => parentCollection.Parent;

            public ExpenseCollection ParentCollection => parentCollection;

            public TravelExpenseDefinition Definition => definition;

            public TravelExpenseType Type => definition.Type;

            public int Index => definition.Index;

            #region Quantity

            public double Quantity
            {
                get => QuantityProperty.GetDescriptor().GetValue(this);
                set => QuantityProperty.GetDescriptor().SetValue(this, value);
            }

            public double Quantity2
            {
                get => Quantity2Property.GetDescriptor().GetValue(this);
                set => Quantity2Property.GetDescriptor().SetValue(this, value);
            }

            public double Quantity3
            {
                get => Quantity3Property.GetDescriptor().GetValue(this);
                set => Quantity3Property.GetDescriptor().SetValue(this, value);
            }

            #endregion // Quantity

            #region Rates

            public Currency Currency
            {
                get => CurrencyProperty.GetDescriptor().GetActualValue(this);
                set => CurrencyProperty.GetDescriptor().SetValue(this, value);
            }

            public double Rate
            {
                get => RateProperty.GetDescriptor().GetValue(this);
                set => RateProperty.GetDescriptor().SetValue(this, value);
            }

            /// <summary>
            /// Reported as overridden only for linked destinations, where a stored rate replaces a
            /// table rate. DataBufferCore is null when the definition has no buffer entry.
            /// </summary>
            public bool IsRateOverridden()
            {
                using (OpenAccessibleScope())
                    return Parent.HasSource && DataBufferCore?.Rate != null;
            }

            public double Rate2
            {
                get => Rate2Property.GetDescriptor().GetValue(this);
                set => Rate2Property.GetDescriptor().SetValue(this, value);
            }

            public bool IsRate2Overridden()
            {
                using (OpenAccessibleScope())
                    return Parent.HasSource && DataBufferCore?.Rate2 != null;
            }

            public double Rate3
            {
                get => Rate3Property.GetDescriptor().GetValue(this);
                set => Rate3Property.GetDescriptor().SetValue(this, value);
            }

            public bool IsRate3Overridden()
            {
                using (OpenAccessibleScope())
                    return Parent.HasSource && DataBufferCore?.Rate3 != null;
            }

            public double Cost => CostProperty.GetDescriptor().GetValue(this);

            public bool Protected
            {
                get => ProtectedProperty.GetDescriptor().GetValue(this);
                set => ProtectedProperty.GetDescriptor().SetValue(this, value);
            }

            /// <summary>
            /// Protection queries read the buffer without creating it, so an expense that was never
            /// touched reports false.
            /// </summary>
            public bool IsRateProtected()
            {
                using (OpenAccessibleScope())
                    return DataBufferCore?.IsRateProtected() ?? false;
            }

            public bool IsRate2Protected()
            {
                using (OpenAccessibleScope())
                    return DataBufferCore?.IsRate2Protected() ?? false;
            }

            public bool IsRate3Protected()
            {
                using (OpenAccessibleScope())
                    return DataBufferCore?.IsRate3Protected() ?? false;
            }

            public bool IsCurrencyProtected()
            {
                using (OpenAccessibleScope())
                    return DataBufferCore?.HasProtectedRates() ?? false;
            }

            /// <summary>
            /// Only a stored explicit rate can be protected.
            /// </summary>
            public bool IsRateProtectable()
            {
                using (OpenAccessibleScope())
                    return DataBufferCore?.Rate != null;
            }

            public bool IsRate2Protectable()
            {
                using (OpenAccessibleScope())
                    return DataBufferCore?.Rate2 != null;
            }

            public bool IsRate3Protectable()
            {
                using (OpenAccessibleScope())
                    return DataBufferCore?.Rate3 != null;
            }

            public bool IsCurrencyProtectable()
            {
                using (OpenAccessibleScope())
                    return DataBufferCore?.HasOverriddenRates() ?? false;
            }

            #endregion // Rates

            #region CostInfo

            #region ConstrainingPeriod

            public IPeriodProvider ConstrainingPeriodSource => Parent.ConstrainingPeriodSource;

            public TimePeriod ConstrainingPeriod => Parent.ConstrainingPeriod;

            public TimePeriod TimescaledConstrainingPeriod => Parent.TimescaledConstrainingPeriod;

            #endregion // ConstrainingPeriod

            #endregion // CostInfo
            #endregion // General

            #region Internals

            #region Properties

            internal TravelAssignmentDataBuffer ParentDataBuffer => Parent.DataBuffer;

            /// <summary>
            /// Resolves this expense's entry in the parent buffer. DataBufferCore below asks for
            /// the raw buffer without creating it and may return null.
            /// </summary>
            internal TravelAssignmentDataBuffer.Expense DataBuffer => ParentDataBuffer.GetExpense(definition);

            internal TravelAssignmentDataBuffer.ExpenseBuffer DataBufferCore => ParentDataBuffer.GetExpenseBuffer(definition, false);

            #endregion // Properties

            #region Model Operations

            CoreObject IBOComponent.Component => Parent;

            protected override CoreCollection GetParentCollection() => parentCollection;

            /// <summary>
            /// Disposed, Attached, New, Persistent and Editing are read from the parent assignment.
            /// </summary>
            internal override StateFlags GetStateFlags(StateFlags flags)
            {
                // Disposed, Attached, New, Persistent and Editing are answered by the parent. The
                // remaining requested flags come from the expense's own state, and both parts are
                // merged.
                var indirect = flags & (StateFlags.Disposed | StateFlags.Attached | StateFlags.New |
                    StateFlags.Persistent | StateFlags.Editing);

                var direct = flags & ~indirect;
                if (direct != 0)
                    direct = base.GetStateFlags(direct);

                if (indirect != 0)
                    direct |= Parent.GetStateFlags(indirect);

                return direct;
            }

            protected override void OnChanged()
            {
                // Caches are dropped before the task is told about the change, so anything the
                // task reads afterwards is recalculated.
                InvalidateSpreads();
                Parent.ParentTask.resourceAssignments.OnChanged(this);
                base.OnChanged();
            }

            internal void OnParentChanged()
            {
                ContentChanged();
            }

            internal void OnSettingsChanged()
            {
                ContentChanged();
            }

            internal void OnDefaultQtyFormulaChanged()
            {
                ContentChanged();
            }

            #endregion // Model Operations

            private int GetRatePrecision()
            {
                return definition.RatePrecision;
            }

            /// <summary>
            /// Editing a rate marks the expense protected when the manager asks for that. If no
            /// explicit rate is left, protection is cleared whatever the setting, because there is
            /// nothing to protect.
            /// </summary>
            private void AutoProtect()
            {
                var dataBuffer = DataBuffer;
                if (Parent.Manager.AutoProtectTripEdits)
                    dataBuffer.Protected = true;

                if (dataBuffer.Rate == null && dataBuffer.Rate2 == null && dataBuffer.Rate3 == null)
                    dataBuffer.Protected = false;
            }

            /// <summary>
            /// Converts the default rates from the old effective currency into the new one, rounded
            /// to the definition's rate precision. For example, 100 at an exchange rate of 0.9
            /// becomes 90.00 at two decimals. Explicit rates are left unchanged. Returns early when
            /// the effective currency is the same object.
            /// </summary>
            internal void UpdateCurrency(Currency oldActualValue)
            {
                var newActualValue = Currency;
                if (ReferenceEquals(newActualValue, oldActualValue))
                    return;

                var exchangeRate = ParentProposal.GetExchangeRate(oldActualValue, newActualValue);
                int precision = GetRatePrecision();
                var dataBuffer = DataBuffer;
                if (dataBuffer.DefaultRate != null)
                    dataBuffer.DefaultRate = PPMath.Round(dataBuffer.DefaultRate.Value * exchangeRate, precision);
                if (dataBuffer.DefaultRate2 != null)
                    dataBuffer.DefaultRate2 = PPMath.Round(dataBuffer.DefaultRate2.Value * exchangeRate, precision);
                if (dataBuffer.DefaultRate3 != null)
                    dataBuffer.DefaultRate3 = PPMath.Round(dataBuffer.DefaultRate3.Value * exchangeRate, precision);
                ContentChanged();
            }

            /// <summary>
            /// True when the expense has no own currency, so its values are in proposal currency,
            /// and at least one explicit or default rate is non-zero.
            /// </summary>
            internal bool NeedsProposalCurrencyChange()
            {
                var dataBuffer =  DataBuffer;
                return dataBuffer.Currency == null && 
                    ((dataBuffer.Rate != null && dataBuffer.Rate != 0d) ||
                    (dataBuffer.Rate2 != null && dataBuffer.Rate2 != 0d) ||
                    (dataBuffer.Rate3 != null && dataBuffer.Rate3 != 0d) ||
                    (dataBuffer.DefaultRate != null && dataBuffer.DefaultRate != 0d) ||
                    (dataBuffer.DefaultRate2 != null && dataBuffer.DefaultRate2 != 0d) ||
                    (dataBuffer.DefaultRate3 != null && dataBuffer.DefaultRate3 != 0d));
            }

            /// <summary>
            /// Converts all six stored rates with the proposal's exchange rate and rounds them to
            /// the rate precision.
            /// </summary>
            internal void ProposalCurrencyChange(double exchangeRate)
            {
                if (!NeedsProposalCurrencyChange())
                    return;

                var dataBuffer = DataBuffer;
                int precision = GetRatePrecision();
                if (dataBuffer.Rate != null)
                    dataBuffer.Rate = PPMath.Round(dataBuffer.Rate.Value * exchangeRate, precision);
                if (dataBuffer.Rate2 != null)
                    dataBuffer.Rate2 = PPMath.Round(dataBuffer.Rate2.Value * exchangeRate, precision);
                if (dataBuffer.Rate3 != null)
                    dataBuffer.Rate3 = PPMath.Round(dataBuffer.Rate3.Value * exchangeRate, precision);
                if (dataBuffer.DefaultRate != null)
                    dataBuffer.DefaultRate = PPMath.Round(dataBuffer.DefaultRate.Value * exchangeRate, precision);
                if (dataBuffer.DefaultRate2 != null)
                    dataBuffer.DefaultRate2 = PPMath.Round(dataBuffer.DefaultRate2.Value * exchangeRate, precision);
                if (dataBuffer.DefaultRate3 != null)
                    dataBuffer.DefaultRate3 = PPMath.Round(dataBuffer.DefaultRate3.Value * exchangeRate, precision);
            }

            #region ITaskInfoProvider

            Task ITaskInfoProvider.Task => Parent.Parent;

            #endregion // ITaskInfoProvider

            #region IResourceAssignment

            ResourceAssignmentInfo IResourceAssignment.Info => ResourceAssignmentInfo;

            ResourceSpreadInfo IResourceAssignment.Spread => UnitsSpread;

            IResourceAssignmentSource IResourceAssignment.Source => Parent;

            IResourceAssignmentProvider IResourceAssignment.Provider => this;

            string IResourceAssignmentProvider.Title => Definition.Name;

            #endregion // IResourceAssignment

            #region INameProvider

            string INameProvider.Name => definition.Name;

            #endregion // INameProvider

            void ICoreResourceAssignment.OnCostInfoChanged(CostInfoChangeContext changeContext)
            {
                // The assignment's collection is queued for refresh only when both the expense and
                // the assignment accept the update.
                if (changeContext.Update(this) && changeContext.Update(Parent))
                    changeContext.RefreshSet.Put(Parent.ParentCollection);
            }

            #endregion // Internals

            #region Properties

            /// <summary>
            /// Daily quantity, or the only quantity for non-rental types. It is labelled daily when
            /// weekly or monthly quantities exist.
            /// </summary>
            public sealed class QuantityProperty : BODecimalPropertyDescriptor<Expense>
            {
                public static QuantityProperty GetDescriptor() => sharedDescriptor;

                private QuantityProperty(BOPropertyId id) : base(id) { }

                #region BODecimalPropertyDescriptor<Expense> Overrides

                protected override BOPropertyAttribute<string> CoreGetDescription(IComponentContext context)
                {
                    return BOPropertyAttribute.Dynamic(BOPropertyDescription.Quantity.Value);
                }

                protected override string CoreGetDescription(Expense component)
                {
                    if (!component.SupportsWeeklyQty() && !component.SupportsMonthlyQty())
                        return BOPropertyDescription.Quantity.Value;

                    return BOPropertyDescription.DailyQuantity.Value;
                }

                protected override BOPropertyAttribute<bool> CoreIsReadOnly(IComponentContext context)
                {
                    return false;
                }

                protected override BOPropertyAttribute<bool> CoreIsCalculable(IComponentContext context)
                {
                    return BOPropertyAttribute.Dynamic(false);
                }

                protected override bool CoreIsCalculable(Expense component)
                {
                    // Calculable exactly when no quantity is stored, as decided by
                    // IsQuantityCalculable.
                    return component.Parent.IsQuantityCalculable(component.DataBuffer);
                }

                protected override int? CoreGetPrecision(IComponentContext context)
                {
                    return 2;
                }

                protected override BOPropertyValue<double> CoreGetValue(Expense component)
                {
                    return component.Parent.GetQuantity(component.DataBuffer);
                }

                protected override void CoreSetValue(Expense component, BOPropertyValue<double> value)
                {
                    // An empty value becomes null and removes the override.
                    component.Parent.SetQuantity(component.DataBuffer, BOPropertyValue.ToNullable(value));
                }

                #endregion // BODecimalPropertyDescriptor<Expense> Overrides

                public static readonly BOCorePropertyId BaseId = PropertyIds.ExpenseQuantity;

                private static readonly QuantityProperty sharedDescriptor = new QuantityProperty(BaseId);
            }

            public sealed class Quantity2Property : BODecimalPropertyDescriptor<Expense>
            {
                public static Quantity2Property GetDescriptor() => sharedDescriptor;

                private Quantity2Property(BOPropertyId id) : base(id) { }

                #region BODecimalPropertyDescriptor<Expense> Overrides

                protected override BOPropertyAttribute<string> CoreGetDescription(IComponentContext context)
                {
                    return BOPropertyAttribute.Dynamic(BOPropertyDescription.Quantity2.Value);
                }

                protected override string CoreGetDescription(Expense component)
                {
                    return BOPropertyDescription.WeeklyQuantity.Value;
                }

                protected override BOPropertyAttribute<bool> CoreIsUndefined(IComponentContext context)
                {
                    return BOPropertyAttribute.Dynamic(true);
                }

                protected override bool CoreIsUndefined(Expense component)
                {
                    return !component.SupportsWeeklyQty();
                }

                protected override BOPropertyAttribute<bool> CoreIsReadOnly(IComponentContext context)
                {
                    return false;
                }

                protected override BOPropertyAttribute<bool> CoreIsCalculable(IComponentContext context)
                {
                    return BOPropertyAttribute.Dynamic(false);
                }

                protected override bool CoreIsCalculable(Expense component)
                {
                    return component.DataBuffer.Quantity2 == null;
                }

                protected override int? CoreGetPrecision(IComponentContext context)
                {
                    return 2;
                }

                /// <summary>
                /// Reads the weekly slot of the split, including any difference moved there from
                /// other slots.
                /// </summary>
                protected override BOPropertyValue<double> CoreGetValue(Expense component)
                {
                    return component.GetRentalCarQuantities().Item2;
                }

                protected override void CoreSetValue(Expense component, BOPropertyValue<double> value)
                {
                    // Stores the raw weekly value. An empty value clears it, and
                    // GetRentalCarQuantities recalculates.
                    component.DataBuffer.Quantity2 = BOPropertyValue.ToNullable(value);
                }

                #endregion // BODecimalPropertyDescriptor<Expense> Overrides

                public static readonly BOCorePropertyId BaseId = PropertyIds.ExpenseQuantity2;

                private static readonly Quantity2Property sharedDescriptor = new Quantity2Property(BaseId);
            }

            public sealed class Quantity3Property : BODecimalPropertyDescriptor<Expense>
            {
                public static Quantity3Property GetDescriptor() => sharedDescriptor;

                private Quantity3Property(BOPropertyId id) : base(id) { }

                #region BODecimalPropertyDescriptor<Expense> Overrides

                protected override BOPropertyAttribute<string> CoreGetDescription(IComponentContext context)
                {
                    return BOPropertyAttribute.Dynamic(BOPropertyDescription.Quantity3.Value);
                }

                protected override string CoreGetDescription(Expense component)
                {
                    return BOPropertyDescription.MonthlyQuantity.Value;
                }

                protected override BOPropertyAttribute<bool> CoreIsUndefined(IComponentContext context)
                {
                    return BOPropertyAttribute.Dynamic(true);
                }

                protected override bool CoreIsUndefined(Expense component)
                {
                    return !component.SupportsMonthlyQty();
                }

                protected override BOPropertyAttribute<bool> CoreIsReadOnly(IComponentContext context)
                {
                    return false;
                }

                protected override BOPropertyAttribute<bool> CoreIsCalculable(IComponentContext context)
                {
                    return BOPropertyAttribute.Dynamic(false);
                }

                protected override bool CoreIsCalculable(Expense component)
                {
                    return component.DataBuffer.Quantity3 == null;
                }

                protected override int? CoreGetPrecision(IComponentContext context)
                {
                    return 2;
                }

                protected override BOPropertyValue<double> CoreGetValue(Expense component)
                {
                    // Reads the monthly slot of the split, including any difference moved there
                    // from other slots.
                    return component.GetRentalCarQuantities().Item3;
                }

                protected override void CoreSetValue(Expense component, BOPropertyValue<double> value)
                {
                    component.DataBuffer.Quantity3 = BOPropertyValue.ToNullable(value);
                }

                #endregion // BODecimalPropertyDescriptor<Expense> Overrides

                public static readonly BOCorePropertyId BaseId = PropertyIds.ExpenseQuantity3;

                private static readonly Quantity3Property sharedDescriptor = new Quantity3Property(BaseId);
            }

            /// <summary>
            /// Common descriptor for the three rate tiers. Type selects the tier, and the expense
            /// methods do the work.
            /// </summary>
            public abstract class BaseRateProperty : BODecimalPropertyDescriptor<Expense>
            {
                private protected BaseRateProperty(BOPropertyId id) : base(id) { }

                public abstract TravelRateType Type { get; }

                #region BODecimalPropertyDescriptor<Expense> Overrides

                protected sealed override BOPropertyAttribute<string> CoreGetDescription(IComponentContext context)
                {
                    return BOPropertyAttribute.Dynamic(BOPropertyDescription.GetEntry(EnumDescriptor.GetName(Type)).Value);
                }

                /// <summary>
                /// Precision comes from the expense's definition.
                /// </summary>
                protected sealed override int? CoreGetPrecision(Expense component)
                {
                    return component.GetRatePrecision();
                }

                protected sealed override BOPropertyAttribute<bool> CoreIsReadOnly(IComponentContext context)
                {
                    return false;
                }

                protected sealed override BOPropertyAttribute<bool> CoreIsCalculable(IComponentContext context)
                {
                    return BOPropertyAttribute.Dynamic(false);
                }

                protected sealed override bool CoreIsCalculable(Expense component)
                {
                    // A rate shows as calculated when it comes from the timescale rather than a
                    // stored value.
                    return component.IsRateCalculable(Type);
                }

                protected sealed override BOPropertyValue<double> CoreGetValue(Expense component)
                {
                    return component.GetRate(Type);
                }

                protected sealed override void CoreSetValue(Expense component, BOPropertyValue<double> value)
                {
                    component.SetRate(Type, BOPropertyValue.ToNullable(value));
                }

                #endregion // BODecimalPropertyDescriptor<Expense> Overrides
            }

            public sealed class RateProperty : BaseRateProperty
            {
                public static RateProperty GetDescriptor() => sharedDescriptor;

                private RateProperty(BOPropertyId id) : base(id) { }

                public override TravelRateType Type => TravelRateType.Rate;

                protected override string CoreGetDescription(Expense component)
                {
                    // The label is "daily rate" only when a weekly tier exists next to it.
                    if (!component.SupportsWeeklyQty())
                        return BOPropertyDescription.Rate.Value;

                    return BOPropertyDescription.DailyRate.Value;
                }

                public static readonly BOCorePropertyId BaseId = PropertyIds.ExpenseRate;

                private static readonly RateProperty sharedDescriptor = new RateProperty(BaseId);
            }

            public sealed class Rate2Property : BaseRateProperty
            {
                public static Rate2Property GetDescriptor() => sharedDescriptor;

                private Rate2Property(BOPropertyId id) : base(id) { }

                public override TravelRateType Type => TravelRateType.Rate2;

                protected override BOPropertyAttribute<bool> CoreIsUndefined(IComponentContext context)
                {
                    return BOPropertyAttribute.Dynamic(true);
                }

                protected override bool CoreIsUndefined(Expense component)
                {
                    return !component.SupportsWeeklyQty();
                }

                protected override string CoreGetDescription(Expense component)
                {
                    return BOPropertyDescription.WeeklyRate.Value;
                }

                public static readonly BOCorePropertyId BaseId = PropertyIds.ExpenseRate2;

                private static readonly Rate2Property sharedDescriptor = new Rate2Property(BaseId);
            }

            public sealed class Rate3Property : BaseRateProperty
            {
                public static Rate3Property GetDescriptor() => sharedDescriptor;

                private Rate3Property(BOPropertyId id) : base(id) { }

                public override TravelRateType Type => TravelRateType.Rate3;

                protected override BOPropertyAttribute<bool> CoreIsUndefined(IComponentContext context)
                {
                    return BOPropertyAttribute.Dynamic(true);
                }

                protected override bool CoreIsUndefined(Expense component)
                {
                    return !component.SupportsMonthlyQty();
                }

                protected override string CoreGetDescription(Expense component)
                {
                    return BOPropertyDescription.MonthlyRate.Value;
                }

                public static readonly BOCorePropertyId BaseId = PropertyIds.ExpenseRate3;

                private static readonly Rate3Property sharedDescriptor = new Rate3Property(BaseId);
            }

            public sealed class CurrencyProperty : BOProposalCurrencyPropertyDescriptor<Expense>
            {
                public static CurrencyProperty GetDescriptor() => sharedDescriptor;

                private CurrencyProperty()
                    : base(null)
                {
                }

                protected override Currency GetValueCore(Expense component)
                {
                    return component.DataBuffer.Currency;
                }

                /// <summary>
                /// An unset currency inherits the assignment's currency.
                /// </summary>
                protected override Currency GetActualValueCore(Expense component)
                {
                    return GetValueCore(component) ?? component.Parent.Currency;
                }

                /// <summary>
                /// The old effective currency is captured before the change so the default rates
                /// can be converted from it. AutoProtect runs before the conversion.
                /// </summary>
                protected override void CoreSetValue(Expense component, BOPropertyValue<Currency> value)
                {
                    var oldActualValue = GetActualValueCore(component);
                    component.DataBuffer.Currency = value.Value;
                    component.AutoProtect();
                    component.UpdateCurrency(oldActualValue);
                }

                private static readonly CurrencyProperty sharedDescriptor = new CurrencyProperty();
            }

            public sealed class CostProperty : BODecimalPropertyDescriptor<Expense>
            {
                public static CostProperty GetDescriptor() => sharedDescriptor;

                private CostProperty(BOPropertyId id) : base(id) { }

                #region BODecimalPropertyDescriptor<Expense> Overrides

                protected override BOPropertyAttribute<bool> CoreIsCalculable(IComponentContext context)
                {
                    return true;
                }

                protected override BOPropertyValue<double> CoreGetValue(Expense component)
                {
                    // Cost in the expense's currency, through the assignment's CalcCost.
                    return component.GetCost();
                }

                #endregion // BODecimalPropertyDescriptor<Expense> Overrides

                public static readonly BOCorePropertyId BaseId = PropertyIds.ExpenseCost;

                private static readonly CostProperty sharedDescriptor = new CostProperty(BaseId);
            }

            public sealed class ProtectedProperty : BOBooleanPropertyDescriptor<Expense>
            {
                public static ProtectedProperty GetDescriptor() => sharedDescriptor;

                private ProtectedProperty(BOPropertyId id) : base(id) { }

                #region BOBooleanPropertyDescriptor<Expense> Overrides

                protected override BOPropertyValue<bool> CoreGetValue(Expense component)
                {
                    // Reads without creating a buffer entry. Writing creates the entry through
                    // DataBuffer.
                    return component.DataBufferCore?.Protected ?? false;
                }

                protected override void CoreSetValue(Expense component, BOPropertyValue<bool> value)
                {
                    component.DataBuffer.Protected = value.Value;
                }

                #endregion // BOBooleanPropertyDescriptor<Expense> Overrides

                public static readonly BOCorePropertyId BaseId = PropertyIds.Protected;

                private static readonly ProtectedProperty sharedDescriptor = new ProtectedProperty(BaseId);
            }

            #endregion // Properties
        }

        #endregion // Expense

        #endregion // Nested Types
    }
}
