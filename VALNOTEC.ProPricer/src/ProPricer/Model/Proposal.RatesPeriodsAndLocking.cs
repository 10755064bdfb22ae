/*
 * Works out a proposal's band, scheduled and travel rates, and averages band and scheduled rates
 * over weighted sub-periods. For each rate, an override that defines a value for the period is
 * used before the rate table. It also answers accounting-hours queries, converts periods between
 * the proposal's timescale, period unit and fiscal years, and computes three-point-estimate
 * factors. Copying is done with a single server command, after the name, version and description
 * are validated. Locking and unlocking replicate the proposal's library inside a non-reentrant
 * transaction. Public methods open an accessible scope and then call internal or Core
 * counterparts, which assume the scope is already held.
 */
using VALNOTEC.Core;
using VALNOTEC.Core.Collections;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.General;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.General;
using VALNOTEC.ProPricer.Model.Operations;
using VALNOTEC.ProPricer.Model.Replication;
using System;
using System.Collections.Generic;
using System.Text;
using DTO = VALNOTEC.ProPricer.Data.Core.DTO;

namespace VALNOTEC.ProPricer.Model
{
    public sealed partial class Proposal :
        Core.EntityModels.NamedEntity<Workspace, ProposalCollection, Proposal, DTO.ProposalData, Core.DataBuffers.ProposalDataBuffer, BOEditContext<Core.DataBuffers.ProposalDataBuffer>>.BMObject,
        IFolderItem,
        IAccessTagTarget,
        Data.INameProvider, ITimescaleProvider, ITimescaledPeriodProvider, IPeriodProvider, ITimescaledConstrainingPeriodProvider, IConstrainingPeriodProvider, IAccountingHoursProvider,
        ICurrencyProvider, IFlexShiftTarget
    {
        #region Internal methods

        /// <summary>
        /// An override that defines a rate for the period wins; otherwise a Direct element returns
        /// its own rate, and a composite element combines its base elements through calculateRate.
        /// By default that callback is GetRateBandBaseRateCore, which calls back into this method
        /// for each base band, so composites built on other composites resolve recursively.
        /// GetRateSourceInfo throws if the band is in neither rate table.
        /// </summary>
        internal Rate GetRateBandRateCore(RateBand rateBand, TimeFrame period, Func<BandRateTableElement.CompositeRateDefinition.BaseElement, TimeFrame, double> calculateRate = null)
        {
            var rateSource = GetRateSourceInfo(rateBand);
            var rateOverride = rateSource.Override;
            if (rateOverride != null) {
                var rate = rateOverride.GetRate(period);
                // An override with no rate for this period does not end the lookup; it falls
                // through to the table element.
                if (rate.IsDefined)
                    return rate;
            }
            var element = rateSource.Element;
            if (element.Type == BandRateTableElementType.Direct)
                return element.GetRate(period);
            else
                return element.CompositeRates.GetRate(period, calculateRate ?? GetRateBandBaseRateCore);
        }

        /// <summary>
        /// Scales the base band's resolved rate by the element's factor; for example, a base rate
        /// of 50 with factor 1.2 contributes 60.
        /// </summary>
        private double GetRateBandBaseRateCore(BandRateTableElement.CompositeRateDefinition.BaseElement element, TimeFrame period)
        {
            var rate = GetRateBandRateCore(element.RateBand, period);
            return rate.Value * element.Factor;
        }

        /// <summary>
        /// Splits the period into detail periods on the actual band rate table's timescale and
        /// returns their weighted average. For example, sub-periods weighted 1 and 2 with rates 10
        /// and 40 give (10 + 80) / 3 = 30.
        /// </summary>
        public double GetActualRateBandRate(RateBand rateBand, TimeFrame period)
        {
            if (rateBand == null)
                throw new InvalidOperationException();

            using (var s = OpenAccessibleScope()) {
                var rate = 0.0;
                var totalCount = 0;
                // DirectRateBaseDate is passed as the cost base date to the period split; the
                // period must be in the proposal timescale, or GetWeightedRatePeriods fails its
                // state check.
                foreach (var p in GetWeightedRatePeriods(period, dataBuffer.ActualBandRateTable.Timescale, DirectRateBaseDate)) {
                    rate += GetRateBandRateCore(rateBand, p.Key).Value * p.Value;
                    totalCount += p.Value;
                }
                // The sum is divided only when total weight exceeds 1; a weight of 1 needs no
                // division, and a weight of 0 returns the sum (0) instead of dividing by zero.
                return totalCount > 1 ? rate / totalCount : rate;
            }
        }

        /// <summary>
        /// Reports whether the band's rate for the period comes from an override, either directly
        /// or, for a composite, through any base band at any depth.
        /// </summary>
        public bool IsRateBandPeriodOverride(RateBand rateBand, TimeFrame period)
        {
            if (rateBand == null)
                throw new InvalidOperationException();

            using (var s = OpenAccessibleScope())
                return IsRateBandPeriodOverrideCore(rateBand, period);
        }

        /// <summary>
        /// Follows the same precedence as GetRateBandRateCore, but returns whether an override is
        /// involved instead of the rate.
        /// </summary>
        private bool IsRateBandPeriodOverrideCore(RateBand rateBand, TimeFrame period)
        {
            var rateSource = GetRateSourceInfo(rateBand);
            var rateOverride = rateSource.Override;
            if (rateOverride != null) {
                var rate = rateOverride.GetRate(period);
                if (rate.IsDefined)
                    return true;
            }
            var element = rateSource.Element;
            if (element.Type == BandRateTableElementType.Direct)
                return false;

            return IsCompositeRateBandPeriodOverride(element.CompositeRates, period);
        }

        private bool IsCompositeRateBandPeriodOverride(BandRateTableElement.CompositeRateDefinition compositeElement, TimeFrame period)
        {
            // The period is converted to the composite's internal timescale first, so the
            // rate-period test and every recursive base lookup use that unit.
            period = period.ConvertTo(compositeElement.InternalTimescale);
            // Base elements are checked only where the composite's own rate period covers this
            // period; outside it, the result is false even if a base band has an override.
            if (compositeElement.DataBuffer.RatePeriod.Defines(period)) {
                foreach (var baseElement in compositeElement.BaseElements.items)
                    if (IsRateBandPeriodOverrideCore(baseElement.DataBuffer.RateBand, period))
                        return true;
            }
            return false;
        }

        private (BandRateTableElement Element, BandRateOverride Override) GetRateSourceInfo(RateBand rateBand)
        {
            // The proposal's own band rate table is searched first and the default table second,
            // so a band missing from the proposal table, or a null proposal table, falls back to
            // the default.
            var element = dataBuffer.BandRateTable?.Elements.Find(rateBand) ?? dataBuffer.DefaultBandRateTable?.Elements.Find(rateBand);
            if (element == null)
                throw new InvalidOperationException();
            // The override may be null; callers check for that before asking it for a rate.
            var rateOverride = BandRateOverrides.FindInternal(rateBand);
            return (element, rateOverride);
        }

        /// <summary>
        /// A null element yields Rate.Undefined rather than an exception, but a non-null element
        /// must belong to this proposal's scheduled rate table.
        /// </summary>
        public Rate GetScheduledRate(ScheduledRateTableElement element, TimeFrame period)
        {
            if (element == null)
                return Rate.Undefined;

            using (var s = OpenAccessibleScope()) {
                var table = this.ScheduledRateTable;
                if (table == null || !ReferenceEquals(element.Parent, table))
                    throw new InvalidOperationException();

                return GetScheduledRateCore(period, element, ScheduledRateOverrides.FindInternal(element));
            }
        }

        /// <summary>
        /// Unlike the band average, sub-periods whose rate is undefined add nothing to the sum but
        /// still add their weight to the divisor. For example, weights 1 and 1 with rates 30 and
        /// undefined give 30 / 2 = 15. The result is null when no sub-period has a defined rate.
        /// </summary>
        public double? GetActualScheduledRate(ScheduledRateTableElement element, TimeFrame period)
        {
            if (element == null)
                return null;

            using (var s = OpenAccessibleScope()) {
                var table = this.ScheduledRateTable;
                if (table == null || !ReferenceEquals(element.Parent, table))
                    throw new InvalidOperationException();

                // The override is looked up once and reused for every sub-period in the loop.
                var rateOverride = ScheduledRateOverrides.FindInternal(element);
                var timescale = table.Timescale;
                var totalCount = 0;
                double? rate = null;
                foreach (var p in GetWeightedRatePeriods(period, timescale, ScheduledRateBaseDate)) {
                    var value = GetScheduledRateCore(p.Key, element, rateOverride);
                    if (value.IsDefined)
                        rate = (rate ?? 0) + value.Value * p.Value;
                    totalCount += p.Value;
                }
                // Division happens only when the total weight exceeds 1, mirroring
                // GetActualRateBandRate; a null sum stays null.
                return rate != null ? totalCount > 1 ? rate.Value / totalCount : rate.Value : (double?)null;
            }
        }

        /// <summary>
        /// Static helper: an override rate defined for the period takes precedence over the table
        /// element's rate.
        /// </summary>
        private static Rate GetScheduledRateCore(TimeFrame ratePeriod, ScheduledRateTableElement rateSource, ScheduledRateOverride rateOverride)
        {
            if (rateOverride != null) {
                var rate = rateOverride.GetRate(ratePeriod);
                if (rate.IsDefined)
                    return rate;
            }
            return rateSource.GetRate(ratePeriod);
        }

        /// <summary>
        /// Unlike GetScheduledRate, a null element throws here. Only the override is consulted, so
        /// a period with a table rate but no override reports false.
        /// </summary>
        public bool IsScheduledRatePeriodOverride(ScheduledRateTableElement element, TimeFrame period)
        {
            if (element == null)
                throw new InvalidOperationException();

            using (var s = OpenAccessibleScope()) {
                if (this.ScheduledRateTable == null || !ReferenceEquals(element.Parent, this.ScheduledRateTable))
                    throw new InvalidOperationException();

                var rateOverride = ScheduledRateOverrides.FindInternal(element);
                return rateOverride != null ? rateOverride.GetRate(period).IsDefined : false;
            }
        }

        /// <summary>
        /// Every argument must be non-null and accessible. The expense must belong to this
        /// proposal's Library and support the requested rate type, and the period unit must equal
        /// the travel table's internal timescale; any failure throws InvalidOperationException.
        /// </summary>
        public Rate GetTravelRate(Travel travel, TravelExpenseDefinition expense, TravelRateType type, TimeFrame period)
        {
            if (travel == null || expense == null || period.Unit == TimeUnit.Undefined)
                throw new InvalidOperationException();

            using (var s = OpenAccessibleScope()) {
                if (!travel.IsAccessible() || !expense.IsAccessible() || !ReferenceEquals(expense.Parent, this.Library) || !expense.SupportsRate(type, this))
                    throw new InvalidOperationException();
                var table = TravelRateTable;
                if (table == null || period.Unit != table.InternalTimescale)
                    throw new InvalidOperationException();
                var element = table.Elements.Find(travel);
                if (element == null)
                    throw new InvalidOperationException();
                var rateOverride = TravelRateOverrides.FindInternal(travel);
                if (rateOverride != null) {
                    // expense.Index selects the same position in both the override's and the
                    // element's expense lists, so the two lists are aligned by expense order.
                    var rate = rateOverride.Expenses[expense.Index].GetRateDefinition(type).GetRateInternal(period);
                    if (rate.IsDefined)
                        return rate;
                }
                return element.Expenses[expense.Index].GetRateDefinition(type).GetRateInternal(period);
            }
        }

        #endregion
        #region Working with hours

        /// <summary>
        /// Uses the calendar's hours when a calendar exists and returns a value; otherwise it uses
        /// AccountingHoursPerMonth, which may itself be null.
        /// </summary>
        double? IAccountingHoursProvider.GetHours(TimeFrame period)
        {
            return Calendar?.GetHours(period) ?? AccountingHoursPerMonth;
        }

        /// <summary>
        /// Hours this provider lacks are delegated to the workspace's system settings.
        /// </summary>
        IAccountingHoursProvider IAccountingHoursProvider.BaseProvider => ParentWorkspace.SystemSettings;

        /// <summary>
        /// Precondition for each hours query: the period must convert to months and have a
        /// duration.
        /// </summary>
        public double GetAvailableHours(TimePeriod period)
        {
            EnsureStateCondition(period.Unit.CanConvertTo(TimeUnit.Month) && period.HasDuration);
            using (var s = OpenAccessibleScope())
                return ((IAccountingHoursProvider)this).GetAvailableHoursCore(period);
        }

        /// <summary>
        /// A null calendar behaves like the overload without one. Otherwise each month of the
        /// period contributes the calendar's hours, or the proposal's own hours when the calendar
        /// has none, multiplied by that month's weight c. For example, 160 from the calendar plus
        /// 168 from the proposal, both with weight 1, give 328.
        /// </summary>
        public double GetAvailableHours(AccountingCalendar source, TimePeriod period)
        {
            EnsureStateCondition(period.Unit.CanConvertTo(TimeUnit.Month) && period.HasDuration);
            using (var s = OpenAccessibleScope()) {
                if (source == null)
                    return ((IAccountingHoursProvider)this).GetAvailableHoursCore(period);
                var hours = 0.0;
                foreach (var (p, c) in period.GetMonthPeriodInfo())
                    hours += (source.GetHours(p) ?? this.GetAvailableHours(p)) * c;
                return hours;
            }
        }

        /// <summary>
        /// The schedule element's hours provider is used when present; a null element, or an
        /// element that returns no provider, falls back to this proposal.
        /// </summary>
        public double GetAvailableHours(WorkScheduleTableElement source, TimePeriod period)
        {
            EnsureStateCondition(period.Unit.CanConvertTo(TimeUnit.Month) && period.HasDuration);
            using (var s = OpenAccessibleScope())
                return (source?.GetAccountingHoursProvider(this) ?? (IAccountingHoursProvider)this).GetAvailableHoursCore(period);
        }

        /// <summary>
        /// A null element returns all zeros; a non-null element must belong to the proposal's work
        /// schedule table.
        /// </summary>
        public (double Available, double Working, double NonWorking, double Leave) GetHoursInfo(WorkScheduleTableElement element, TimePeriod period)
        {
            EnsureStateCondition(period.Unit.CanConvertTo(TimeUnit.Month) && period.HasDuration);
            using (var s = OpenAccessibleScope()) {
                if (element == null)
                    return (0.0, 0.0, 0.0, 0.0);
                EnsureStateCondition(ReferenceEquals(element.Parent, dataBuffer.WorkScheduleTable));
                return element.GetHoursInfo(this, period);
            }
        }

        #endregion
        #region Periods

        /// <summary>
        /// Requires a period in the proposal timescale. Builds a SummaryPeriod using the fiscal
        /// offset, the proposal's period and the target unit, and returns its detail periods paired
        /// with integer weights. Callers sum those weights to form the divisor of an average.
        /// </summary>
        internal IEnumerable<KeyValuePair<TimeFrame, int>> GetWeightedRatePeriods(TimeFrame period, TimeUnit unit, TimeFrame? costBaseDate = null)
        {
            EnsureIsTimescaled(period);
            return new SummaryPeriod(period,
                                     TimescaledPeriodFiscalOffsetInternal,
                                     PeriodInternal,
                                     unit,
                                     costBaseDate: costBaseDate,
                                     monthOfYear: 0).DetailPeriods;
        }

        /// <summary>
        /// The public conversions open an accessible scope; the Internal variants assume the caller
        /// already holds one.
        /// </summary>
        public TimePeriod ToTimescaledPeriod(TimePeriod period)
        {
            using (var s = OpenAccessibleScope())
                return ToTimescaledPeriodInternal(period);
        }

        internal TimePeriod ToTimescaledPeriodInternal(TimePeriod period)
        {
            return TimescaleInfoInternal.Convert(period);
        }

        public TimePeriod ToPeriod(TimePeriod timescaledPeriod)
        {
            using (var s = OpenAccessibleScope())
                return ToPeriodInternal(timescaledPeriod);
        }

        internal TimePeriod ToPeriodInternal(TimePeriod timescaledPeriod)
        {
            // Converting back needs the proposal's period as well as the timescale info.
            return TimescaleInfoInternal.ConvertBack(timescaledPeriod, PeriodInternal);
        }

        public TimePeriod ToPeriod(TimeFrame timescaledPeriod)
        {
            using (var s = OpenAccessibleScope())
                return ToPeriodInternal(timescaledPeriod);
        }

        internal TimePeriod ToPeriodInternal(TimeFrame timescaledPeriod)
        {
            // The TimeFrame is turned into a TimePeriod and then goes through the same ConvertBack
            // as the TimePeriod overload.
            return TimescaleInfoInternal.ConvertBack(timescaledPeriod.ToPeriod(), PeriodInternal);
        }

        public TimePeriod ToFiscalYearPeriod(TimePeriod period)
        {
            using (var s = OpenAccessibleScope())
                return ToFiscalYearPeriodInternal(period);
        }

        /// <summary>
        /// The period must be in the proposal's period unit. Converting to months first lets
        /// FiscalYearStartMonthOffsetInternal shift it in whole months before the shifted months
        /// are grouped into years.
        /// </summary>
        internal TimePeriod ToFiscalYearPeriodInternal(TimePeriod period)
        {
            EnsureIsInPeriodUnit(period);
            var temp = period.ConvertTo(TimeUnit.Month);
            temp = temp.Shift(FiscalYearStartMonthOffsetInternal);
            return temp.ConvertTo(TimeUnit.Year);
        }

        /// <summary>
        /// These guards fail through EnsureStateCondition when a period's unit differs from the
        /// proposal timescale or period unit.
        /// </summary>
        internal void EnsureIsTimescaled(TimeFrame period) => EnsureStateCondition(period.Unit == TimescaleInternal);

        internal void EnsureIsTimescaled(TimePeriod period) => EnsureStateCondition(period.Unit == TimescaleInternal);

        internal void EnsureIsInPeriodUnit(TimeFrame period) => EnsureStateCondition(period.Unit == PeriodUnitInternal);

        internal void EnsureIsInPeriodUnit(TimePeriod period) => EnsureStateCondition(period.Unit == PeriodUnitInternal);

        /// <summary>
        /// MostLikely, or a proposal with three-point estimates disabled, always gives 1. Otherwise
        /// each factor is taken from the task's own override, then from a matching
        /// ThreePointEstimate, then from the proposal default.
        /// </summary>
        internal double GetFactor(IResourceAssignment target, EstimateType type)
        {
            if (type == EstimateType.MostLikely || !dataBuffer.EnableThreePointEstimate)
                return 1;

            ThreePointEstimate matchingThreePointEstimate = null;
            bool mteComputed = false;

            // The lookup result is cached even when it is null, which is why a separate flag is
            // needed. FindMatchingInternal therefore runs at most once per call, even when both
            // factors are required.
            ThreePointEstimate GetProvider()
            {
                if (!mteComputed) {
                    matchingThreePointEstimate = ThreePointEstimates.FindMatchingInternal(target);
                    mteComputed = true;
                }
                return matchingThreePointEstimate;
            }

            double GetBestCaseFactor()
            {
                return target.Task.DataBuffer.TPEBestCaseFactor ?? GetProvider()?.DataBuffer.BestCaseFactor ?? dataBuffer.BestCaseFactor;
            }

            double GetWorstCaseFactor()
            {
                return target.Task.DataBuffer.TPEWorstCaseFactor ?? GetProvider()?.DataBuffer.WorstCaseFactor ?? dataBuffer.WorstCaseFactor;
            }

            if (type == EstimateType.BestCase)
                return GetBestCaseFactor();
            if (type == EstimateType.WorstCase)
                return GetWorstCaseFactor();
            // Any other type gets the weighted mean with the most-likely factor fixed at 1; for
            // example, best 0.8 and worst 1.5 give (0.8 + 4 + 1.5) / 6 = 1.05.
            return (GetBestCaseFactor() + 4 + GetWorstCaseFactor()) / 6;
        }

        #endregion
        #region Editing

        /// <summary>
        /// Copies into this proposal's current parent folder.
        /// </summary>
        public Proposal Copy(string name, string version, string description, bool resetWfData, IEditClient client = null)
        {
            return Copy(name, version, description, ParentFolder, resetWfData, client);
        }

        /// <summary>
        /// Checks add and edit permissions and validates the new name, version and description
        /// before building anything. A folder is allowed only for proposals that are not project
        /// items, and it must be an accessible Proposal-category folder where the user may add.
        /// </summary>
        public Proposal Copy(string name, string version, string description, Folder folder, bool resetWfData, IEditClient client = null)
        {
            using (EditClient.CurrentScope.Open(client))
            using (var s = OpenAccessibleScope()) {
                ParentCollection.EnsureCanAdd(null);
                if (ParentProject != null)
                    ParentProject.DemandModifyPermission(PermissionSet.Edit);
                EnsureValidName(name);
                EnsureValidVersion(version);
                EnsureValidDescription(description);
                if (folder != null) {
                    EnsureStateCondition(!IsProjectItem);
                    folder.EnsureIsAccessible();
                    EnsureStateCondition(folder.Category == FolderCategory.Proposal);
                    folder.DemandModifyPermission(PermissionSet.Add);
                }
                var id = EntityId.NewId();
                var data = new DTO.ProposalData();
                data.SetDataFlags(CoreDataFlags.Master, true);
                data.Name = name;
                data.Version = version;
                // The copy keeps the source's locked state, and CopySourceId records the proposal
                // it came from.
                data.Locked = Locked;
                if (folder != null)
                    data.FolderId = folder.Id;
                data.Description = description;
                data.CreatorId = ParentWorkspace.CurrentUser.Id;
                data.CreationDate = DateTime.UtcNow;
                data.CopySourceId = Id;
                DTO.ChangeLogEntryData logEntry = null;
                // A change-log entry is built only when a logger is available; otherwise a null
                // entry goes with the command.
                if (GetLogger(out var logTarget, out var logger)) {
                    logEntry = new DTO.ChangeLogEntryData(ChangeLogProcess.Copy, logTarget) {
                        Name = GetLogName(),
                        Location = GetLogLocation(),
                        NewName = GetTitle(name, version),
                        NewLocation = new LogLocation(ParentProject, folder)
                    };
                    logEntry.Prepare(Parent.CurrentUser);
                }
                var enableProcessLogCopy = dataBuffer.EnableProcessLogCopy;
                // For a project item, an edit lock on the parent project item's collection is held
                // while the server command runs; otherwise the using statement receives null and
                // locks nothing.
                using (parentProjectItem?.ParentCollection.PutEditLock()) {
                    DataManager.ExecuteServerCommand(
                        new ServerCommand.CopyProposal(data.ToDataRecord(id), enableProcessLogCopy, resetWfData, logEntry));
                }
                // The new proposal is looked up by the id generated above, after the server
                // command has run.
                return ParentCollection.Find(id).Value();
            }
        }

        /// <summary>
        /// Name and version pass three checks in order: required and maximum length, the name rule,
        /// then invalid characters. The first failure throws.
        /// </summary>
        private void EnsureValidName(string name)
        {
            EnsurePlanTextValid(name, Properties.NameProperty.GetDescriptor());
            EnsureValidNameCore(name, Properties.NameProperty.GetDescriptor());
            EnsureValidChar(name, Properties.NameProperty.GetDescriptor());
        }

        private void EnsureValidVersion(string version)
        {
            EnsurePlanTextValid(version, Properties.VersionProperty.GetDescriptor());
            EnsureValidNameCore(version, Properties.VersionProperty.GetDescriptor());
            EnsureValidChar(version, Properties.VersionProperty.GetDescriptor());
        }

        private void EnsureValidDescription(string description)
        {
            EnsurePlanTextValid(description, Properties.DescriptionProperty.GetDescriptor());
        }

        /// <summary>
        /// Rejects any value containing a character BOPropertyUtils flags as invalid, reporting the
        /// given property descriptor.
        /// </summary>
        private void EnsureValidChar(string value, BOPlainTextPropertyDescriptor<Proposal> descriptor)
        {
            if (BOPropertyUtils.HasInvalidChar(value))
                throw BOPropertyExceptions.InvalidValue(this, descriptor, value, BOPropertyExceptionMessage.InvalidCharacterName);
        }

        private void EnsureValidNameCore(string name, BOPlainTextPropertyDescriptor<Proposal> descriptor)
        {
            if (!BOPropertyUtils.IsValidName(name))
                throw BOPropertyExceptions.InvalidValue(this, descriptor, name, BOPropertyExceptionMessage.InvalidName);
        }

        /// <summary>
        /// The required check comes before the length check, which reads value.Length and so
        /// is skipped for a null that is allowed.
        /// </summary>
        private void EnsurePlanTextValid(string value, BOPlainTextPropertyDescriptor<Proposal> descriptor)
        {
            EnsureRequired(value, descriptor);
            if (value != null)
                EnsureMaxLength(value, descriptor);
        }

        /// <summary>
        /// The maximum length is read from the descriptor for this instance, and the limit is
        /// included in the error message.
        /// </summary>
        private void EnsureMaxLength(string value, BOPlainTextPropertyDescriptor<Proposal> descriptor)
        {
            var maxLength = descriptor.InternalGetMaxLength(this);
            if (value.Length > maxLength)
                throw BOPropertyExceptions.InvalidValue(this, descriptor, value, ExceptionMessage.Format(BOPropertyExceptionMessage.ValueMaxLengthExceeded, maxLength));
        }

        /// <summary>
        /// Null or empty counts as missing, but it is rejected only when the descriptor marks the
        /// property as required for this instance.
        /// </summary>
        private void EnsureRequired(string value, BOPlainTextPropertyDescriptor<Proposal> descriptor)
        {
            if (string.IsNullOrEmpty(value) && descriptor.InternalIsRequired(this))
                throw BOPropertyExceptions.ValueRequired(this, descriptor);
        }

        #endregion
        #region IAccessTagTarget members

        /// <summary>
        /// Access tags are read and written through the core entity's access-tag support.
        /// </summary>
        public AccessTagSet AccessTags => CoreGetAccessTags();

        public void SetAccessTags(SetBuffer<AccessTag> accessTags)
        {
            CoreSetAccessTags(accessTags);
        }

        #endregion
        #region Lock/Unlock

        /// <summary>
        /// Replaces the proposal's library with a new proposal-owned Library that is filled by
        /// replicating the current one. This is a no-op when already locked.
        /// </summary>
        public void Lock(ProposalLockOptions options)
        {
            var outerSyncScope = this.OpenSynchronizationScope();
            try {
                if (Locked)
                    return;
                EnsureCanChangeLocked();
                AcquireExclusiveAccess();
                // While the Locking flag is set, EnsureCanChangeLocked rejects another lock or
                // unlock. The flag and exclusive access are released in the finally block even on
                // failure.
                SetStateFlags(StateFlags.Locking, true);
                try {
                    Open();
                    try {
                        EnsureIsLoadedInternal();
                        using (var trans = ParentWorkspace.BeginTransaction()) {
                            // The transaction is non-reentrant and first pushes an edit lock, so
                            // the library creation, reference update and locked-state change
                            // commit together.
                            trans.IsReentrant = false;
                            trans.Push(PutEditLock(), true);
                            var lib = new Library(this);
                            var createTime = DateTime.Now;
                            lib.PushCreateCommand(trans, createTime);
                            using (var replicator = new LibraryReplicator()) {
                                if (options != null) {
                                    replicator.IncludeFolders = options.IncludeFolders;
                                    replicator.Filters = options.Filters;
                                }
                                replicator.Proposal = this;
                                replicator.Source = this.Library;
                                replicator.Target = lib;
                                // The synchronization scope is released while replication runs. It
                                // is re-entered in the finally block so the remaining steps, and
                                // the outer Exit, run with it held.
                                outerSyncScope.Exit();
                                try {
                                    replicator.Execute();
                                } finally {
                                    outerSyncScope.Enter();
                                }
                                trans.Push(
                                    new Modification.UpdateProposalReferences(Id, replicator.ProposalReloInfo), this);
                                PushUpdateLockedStateCommand(trans, true);
                            }
                            // The old library is closed and replaced, and LockDate is set, only
                            // after a successful commit; a failed commit leaves them unchanged.
                            trans.Commit();
                            CloseLibrary();
                            library = lib;
                            dataBuffer.LockDate = createTime;
                        }
                    } finally {
                        Close();
                    }
                } finally {
                    SetStateFlags(StateFlags.Locking, false);
                    ReleaseExclusiveAccess();
                }
                // After the flags are cleared, content is unloaded, reopened if the proposal is
                // open, and change listeners are notified.
                UnloadContent();
                if (IsOpened())
                    OnOpen();
                ContentChanged();
            } finally {
                outerSyncScope.Exit();
            }
        }

        /// <summary>
        /// Mirrors Lock, but replicates the proposal's library into the workspace's global library.
        /// The options supply filters, duplicate handling, folder overrides and a log file, and the
        /// locked state is cleared after commit. This is a no-op when already unlocked.
        /// </summary>
        public void Unlock(ProposalUnlockOptions options)
        {
            var outerSyncScope = this.OpenSynchronizationScope();
            try {
                if (!Locked)
                    return;
                EnsureCanChangeLocked();
                AcquireExclusiveAccess();
                SetStateFlags(StateFlags.Unlocking, true);
                try {
                    Open();
                    try {
                        EnsureIsLoadedInternal();
                        using (var trans = ParentWorkspace.BeginTransaction()) {
                            trans.IsReentrant = false;
                            trans.Push(PutEditLock(), true);
                            using (var replicator = new LibraryReplicator()) {
                                if (options != null) {
                                    replicator.Filters = options.Filters;
                                    replicator.DuplicateOptions = options.DuplicateOptions;
                                    replicator.ParentFolderOverrides = options.ParentFolderOverrides;
                                    replicator.LogFile = options.LogFile;
                                }
                                replicator.Proposal = this;
                                replicator.Source = this.Library;
                                replicator.Target = ParentWorkspace.GlobalLibrary;
                                outerSyncScope.Exit();
                                try {
                                    replicator.Execute();
                                } finally {
                                    outerSyncScope.Enter();
                                }
                                trans.Push(
                                    new Modification.UpdateProposalReferences(Id, replicator.ProposalReloInfo), this);
                                PushUpdateLockedStateCommand(trans, false);
                            }
                            trans.Commit();
                            CloseLibrary();
                            UpdateLockedStateCore(false);
                        }
                    } finally {
                        Close();
                    }
                } finally {
                    SetStateFlags(StateFlags.Unlocking, false);
                    ReleaseExclusiveAccess();
                }
                UnloadContent();
                if (IsOpened())
                    OnOpen();
                ContentChanged();
            } finally {
                outerSyncScope.Exit();
            }
        }

        /// <summary>
        /// A lock state change requires all of the following: an accessible proposal that is not in
        /// a project, no lock or unlock in progress, a persisted and unedited proposal with no
        /// dirty content, no active transaction, and lock permission.
        /// </summary>
        private void EnsureCanChangeLocked()
        {
            EnsureIsAccessible();
            EnsureStateCondition(ParentProject == null);
            EnsureStateCondition(!StateIsAnyOf(StateFlags.Locking | StateFlags.Unlocking));
            EnsureStateCondition(IsPersistent() && !IsNew() && !IsEditing() && !HasDirtyContent());
            EnsureStateCondition(DataManager.ActiveTransaction == null);
            if (!AllowLockInternal())
                throw new ProPricerException("Access denied.");
        }

        /// <summary>
        /// The locked-state modification and its optional Lock or Unlock log entry go into the same
        /// transaction, so they commit or fail together.
        /// </summary>
        private void PushUpdateLockedStateCommand(Transaction transaction, bool locked)
        {
            transaction.Push(new Modification.UpdateProposalLockedState(Id, locked), ParentWorkspace);
            if (GetLogger(ChangeLogTarget.Proposal, out var logger)) {
                logger.AddEntry(transaction, new DTO.ChangeLogEntryData(locked ? ChangeLogProcess.Lock : ChangeLogProcess.Unlock, ChangeLogTarget.Proposal) {
                    Name = GetLogName(),
                    Location = GetLogLocation()
                });
            }
        }

        #endregion
    }
}
