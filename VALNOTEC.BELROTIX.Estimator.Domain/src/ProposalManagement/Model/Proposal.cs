/*
 * Holds a proposal's name, description, duration, optional period, due date, lock flag and
 * timescale, fiscal and date-type settings, and records domain events as these change. The nested
 * Factory builds instances in three ways: new ones through Create and Import, which record
 * creation or import events; ones rebuilt from a persisted ProposalSnapshot through CreateFrom,
 * which records nothing, and RestoreFrom, which records a restore event; and copy targets, which
 * it tags with a copy event. GetSnapshot produces the flat form that those two snapshot methods
 * read back. Most Update methods skip unchanged values and call RaiseOnChanged. For lock status,
 * timescale, fiscal settings and date type, the event is recorded only when the caller separately
 * invokes the matching On...Updated method.
 */
using System;
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.Data.Proposal;
using VALNOTEC.BELROTIX.Estimator.Domain.AccessTags.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.DomainEvents;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Copy;
using VALNOTEC.ProPricer.Data;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model
{
    /// <summary>
    /// The aggregate root also serves as an ITaggableSource, exposing its base Id through the
    /// explicit member below.
    /// </summary>
    public sealed class Proposal : AggregateRoot, ITaggableSource
    {
        public static class Factory
        {
            public static Proposal Create(
                EntityId id,
                ProposalName name,
                StandardText description,
                DurationValue duration,
                Period period,
                DateTime dueDate,
                Timescale timescale,
                FiscalStartMonth fiscalStartMonth,
                FiscalYearDefinition fiscalYearDefinition,
                TimeUnit dateType
                )
            {
                // The optional isLocked argument is not passed, so a newly created proposal always
                // starts unlocked.
                var proposal = new Proposal(id, name, description, duration, period, dueDate,
                    timescale, fiscalStartMonth, fiscalYearDefinition, dateType);

                proposal.Record(new ProposalCreated(proposal, false));

                return proposal;
            }

            public static Proposal CreateFrom(ProposalSnapshot snapshot)
            {
                if (snapshot is null) throw new ArgumentNullException(nameof(snapshot));
                // A period is rebuilt only when StartDate is present, and EndDate is then read
                // with .Value, so a snapshot with a start date must also carry an end date.
                var period = (snapshot.StartDate != null)
                    ? new Period(snapshot.StartDate.Value, snapshot.EndDate.Value, snapshot.DateType)
                    : null;

                // No event is recorded here, unlike RestoreFrom. The constructor still checks the
                // period against the duration, so a snapshot whose dates disagree with its
                // Duration throws ArgumentException.
                return new Proposal(
                    (EntityId) snapshot.Id,
                    new ProposalName(snapshot.Name, snapshot.Version),
                    (StandardText) snapshot.Description,
                    (DurationValue) snapshot.Duration,
                    period,
                    snapshot.DueDate,
                    snapshot.Timescale,
                    snapshot.FiscalStartMonth,
                    snapshot.FiscalYearDefinition,
                    snapshot.DateType,
                    snapshot.IsLocked);
            }

            /// <summary>
            /// Copies no state. It records ProposalCopied on the target and returns that same
            /// target instance.
            /// </summary>
            public static Proposal CreateCopyDomainEvent
                (Proposal source, Proposal target, CopyResult result)
            {
                if (source is null) throw new ArgumentNullException(nameof(source));
                if (target is null) throw new ArgumentNullException(nameof(target));
                if (result is null) throw new ArgumentNullException(nameof(result));

                target.Record(new ProposalCopied(source, target));

                return target;
            }

            public static Proposal Import
                (EntityId id,
                ProposalName name,
                StandardText description,
                DurationValue duration,
                Period period,
                DateTime dueDate,
                ProposalName fromProposal,
                bool isLocked,
                Timescale timescale,
                FiscalStartMonth fiscalStartMonth,
                FiscalYearDefinition fiscalYearDefinition,
                TimeUnit dateType)
            {
                // Unlike Create, this passes the caller's isLocked, so an imported proposal can
                // arrive already locked.
                var proposal = new Proposal(id, name, description, duration, period, dueDate,
                    timescale, fiscalStartMonth, fiscalYearDefinition, dateType, isLocked);

                proposal.Record(new ProposalImported(proposal, fromProposal));

                return proposal;
            }

            public static Proposal RestoreFrom(ProposalSnapshot snapshot, bool changedLockStatus)
            {
                if (snapshot is null) throw new ArgumentNullException(nameof(snapshot));
                var period = (snapshot.StartDate != null)
                    ? new Period(snapshot.StartDate.Value, snapshot.EndDate.Value, snapshot.DateType)
                    : null;

                var proposal = new Proposal(
                    (EntityId) snapshot.Id,
                    new ProposalName(snapshot.Name, snapshot.Version),
                    (StandardText) snapshot.Description,
                    (DurationValue) snapshot.Duration,
                    period,
                    snapshot.DueDate,
                    snapshot.Timescale,
                    snapshot.FiscalStartMonth,
                    snapshot.FiscalYearDefinition,
                    snapshot.DateType,
                    snapshot.IsLocked);

                // The event gets the lock flag read back from the rebuilt proposal, plus the
                // caller's changedLockStatus.
                proposal.Record(new ProposalRestored(proposal, proposal.IsLocked, changedLockStatus));

                return proposal;
            }
        }

        private ProposalName name;
        private StandardText description;

        private DurationValue duration;
        /// <summary>
        /// Null means the proposal is duration-only; HasPeriod and the period-versus-duration rules
        /// depend on this.
        /// </summary>
        private Period period;
        private DateTime dueDate;
        private bool isLocked;
        private Timescale timescale;
        private FiscalStartMonth fiscalStartMonth;
        private FiscalYearDefinition fiscalYearDefinition;
        private TimeUnit dateType;

        EntityId ITaggableSource.Id => base.Id;

        private Proposal(
            EntityId id,
            ProposalName name,
            StandardText description,
            DurationValue duration,
            Period period,
            DateTime dueDate,
            Timescale timescale,
            FiscalStartMonth fiscalStartMonth,
            FiscalYearDefinition fiscalYearDefinition,
            TimeUnit dateType,
            bool isLocked = false)
            : base(id)
        {
            // When a period is given, its duration cast to int must equal duration.Value. For
            // example, a period whose GetDuration gives 12 paired with a duration of 10 throws.
            if (period != null)
            {
                var periodDuration = period.GetDuration();
                if ((int)periodDuration != duration.Value)
                    throw new ArgumentException("period mismatch with duration");
            }

            // Duration and name are required, while description and period may be null.
            this.duration = duration ?? throw new ArgumentNullException(nameof(duration));
            this.period = period;
            this.name = name ?? throw new ArgumentNullException(nameof(name));
            this.description = description;
            this.dueDate = dueDate;
            this.isLocked = isLocked;
            this.timescale = timescale;
            this.fiscalStartMonth = fiscalStartMonth;
            this.fiscalYearDefinition = fiscalYearDefinition;
            this.dateType = dateType;
        }

        public ProposalName Name => this.name;

        public void Rename(ProposalName name)
        {
            if (name is null) throw new ArgumentNullException(nameof(name));
            // When == reports the same name, the method returns before any event is recorded or
            // any change is raised.
            if (this.name == name) return;

            var oldName = this.name;
            this.name = name;

            base.Record(new ProposalRenamed(this, oldName));

            RaiseOnChanged();
        }

        public string GetFullName()
        {
            // Formats through ProposalName.ToString, so name "Alpha" with version "2" yields
            // "Alpha, Ver. 2".
            return $"{name}";
        }

        public StandardText Description => this.description;

        public void Update(StandardText description)
        {
            // Description changes raise the change notification but record no domain event, and
            // null is accepted.
            if (this.description == description) return;

            this.description = description;
            RaiseOnChanged();
        }

        public DurationValue Duration => this.duration;

        public void Update(DurationValue duration)
        {
            if (duration is null) throw new ArgumentNullException(nameof(duration));
            // While a period exists, the duration is derived from it, so setting the duration
            // directly throws instead.
            if (this.HasPeriod) throw new ProposalPeriodDefinedException(this);
            if (this.duration == duration) return;

            var oldDuration = this.duration;
            // The adjustment is built from the incoming value before the field is replaced, and
            // the old duration is captured for the event.
            var adjustment = GetAdjustmentFrom(duration);
            this.duration = duration;

            base.Record(new ProposalDurationChanged(this, adjustment, oldDuration));

            RaiseOnChanged();
        }
        
        public DurationAdjustment GetAdjustmentFrom(DurationValue duration)
        {
            return new DurationAdjustment(duration);
        }

        public Period Period => this.period;
        public bool HasPeriod => (this.period != null);
         
        public void Update(Period period)
        {
            if (period is null) throw new ArgumentNullException(nameof(period));
            if (this.HasPeriod && this.period.Equals(period)) return;

            // The first period moves the proposal out of duration-only mode; later periods replace
            // the existing one.
            if (HasPeriod)
                UpdatePeriod(period);
            else
                SwitchToPeriod(period);

            RaiseOnChanged();
        }
        
        /// <summary>
        /// Replaces the period and its derived duration without the constructor's consistency
        /// check. It records only ProposalPeriodChanged, with no duration event, and does not call
        /// RaiseOnChanged. If there was no period before, the event receives null as the previous
        /// one.
        /// </summary>
        public void FlexShift(Period period)
        {
            if (period is null) throw new ArgumentNullException(nameof(period));
            if (this.period == period) return;

            var p = this.period;
            this.period = period;
            this.duration = period.GetDuration();

            // The event receives the previous period, as in UpdatePeriod.
            base.Record(new ProposalPeriodChanged(this, p));
        }

        /// <summary>
        /// The adjustment is computed while no period is set yet, so GetAdjustmentFrom uses a delta
        /// of 0. Two events follow in a fixed order: the switch event first, then the duration
        /// change, both carrying the pre-switch duration.
        /// </summary>
        private void SwitchToPeriod(Period period)
        {
            if (HasPeriod) throw new InvalidOperationException("Period defined");

            var adjustment = GetAdjustmentFrom(period);
            var oldDuration = Duration;

            this.period = period;
            this.duration = period.GetDuration();

            base.Record(new ProposalDurationToPeriodSwitched(this, oldDuration));
            base.Record(new ProposalDurationChanged(this, adjustment, oldDuration));
        }

        private void UpdatePeriod(Period period)
        {
            if (!HasPeriod) throw new InvalidOperationException("Period not defined");

            // The adjustment is computed before the period is replaced, so the delta is measured
            // from the old period to the new one.
            var adjustment = GetAdjustmentFrom(period);
            var oldPeriod = this.period;

            this.period = period;
            this.duration = period.GetDuration();

            base.Record(new ProposalPeriodChanged(this, oldPeriod));
            // The duration event receives the old period's duration as its previous value.
            base.Record(new ProposalDurationChanged(this, adjustment, oldPeriod.GetDuration()));
        }
        
        public DurationAdjustment GetAdjustmentFrom(Period period)
        {
            // With a current period, the delta comes from comparing it with the new period.
            // Without one, the delta is 0, so the adjustment carries only the new period's
            // duration.
            var deltaAdjustment = (HasPeriod) ? this.period.GetDelta(period) : new DeltaAdjustment(0);
            return new DurationAdjustment(deltaAdjustment, period.GetDuration());
        }

        public DateTime DueDate => this.dueDate;

        public void Update(DateTime dueDate)
        {
            if (this.dueDate == dueDate) return;
        
            this.dueDate = dueDate;
            RaiseOnChanged();
        }

        public bool IsLocked => this.isLocked;

        /// <summary>
        /// Records no event. Callers that need ProposalLockStatusUpdated call
        /// OnProposalLockStatusUpdated afterwards, and it reports whatever flag is current at that
        /// moment.
        /// </summary>
        public void UpdateLockStatus(bool isLocked)
        {
            if (this.isLocked == isLocked) return;

            this.isLocked = isLocked;
            RaiseOnChanged();
        }

        public void OnProposalLockStatusUpdated()
        {
            base.Record(new ProposalLockStatusUpdated(this, isLocked));
        }

        public Timescale Timescale => this.timescale;

        public void Update(Timescale timescale)
        {
            if (this.timescale == timescale) return;

            this.timescale = timescale;
            RaiseOnChanged();
        }

        public void OnProposalTimescaleUpdated()
        {
            // The event carries the timescale as its enum name string, not as the enum value.
            base.Record(new ProposalTimescaleUpdated(this, EnumUtils.GetName(timescale)));
        }

        public FiscalStartMonth FiscalStartMonth => this.fiscalStartMonth;

        public void Update(FiscalStartMonth fiscalStartMonth)
        {
            if (this.fiscalStartMonth == fiscalStartMonth) return;

            this.fiscalStartMonth = fiscalStartMonth;
            RaiseOnChanged();
        }

        public void OnProposalFiscalStartMonthUpdated()
        {
            base.Record(new ProposalFiscalStartMonthUpdated(this, EnumUtils.GetName(fiscalStartMonth)));
        }

        public FiscalYearDefinition FiscalYearDefinition => this.fiscalYearDefinition;

        public void Update(FiscalYearDefinition fiscalYearDefinition)
        {
            if (this.fiscalYearDefinition == fiscalYearDefinition) return;

            this.fiscalYearDefinition = fiscalYearDefinition;
            RaiseOnChanged();
        }

        public void OnProposalFiscalYearDefinitionUpdated()
        {
            base.Record(new ProposalFiscalYearDefinitionUpdated(this, EnumUtils.GetName(fiscalYearDefinition)));
        }

        /// <summary>
        /// Zero for the Month timescale or when the fiscal year starts in January. Otherwise the base
        /// is 1 for a FirstMonth definition and 13 for any other, minus the month's enum value.
        /// For a month value of 10, that gives 1 - 10 = -9 or 13 - 10 = 3.
        /// </summary>
        public int FiscalOffset =>
            !(Timescale == Timescale.Month || FiscalStartMonth == FiscalStartMonth.JanThruDec)
                ? ((FiscalYearDefinition == FiscalYearDefinition.FirstMonth) ? 1 : 13) -
                  (int) FiscalStartMonth
                : 0;

        public TimeUnit DateType => this.dateType;

        /// <summary>
        /// Rebuilds the current period, when there is one, with the new date type through
        /// UpdatePeriod, which records period and duration events.
        /// </summary>
        public void Update(TimeUnit dateType)
        {
            if (this.dateType == dateType) return;

            this.dateType = dateType;

            // The period is rebuilt with the same start and end dates and the new date type.
            // Because HasPeriod is true, UpdatePeriod's guard passes, and the duration is
            // recomputed from the rebuilt period.
            if (HasPeriod)
                this.UpdatePeriod(new Period(this.period.StartDate, this.period.EndDate, dateType));

            RaiseOnChanged();
        }


        public void OnProposalDateTypeUpdated()
        {
            base.Record(new ProposalDateTypeUpdated(this, EnumUtils.GetName(dateType)));
        }

        public void OnProposalSubmitted()
        {
            base.Record(new ProposalSubmitted(this));
        }

        public void OnProposalUpdated()
        {
            base.Record(new ProposalUpdated(this));
        }

        /// <summary>
        /// The increment flag is passed through to the event unchanged.
        /// </summary>
        public void OnProposalEstimatesWithDiscretesFiscalYearUpdated(bool increment)
        {
            base.Record(new ProposalWithDiscreteEstimatesFiscalYearUpdated(this, increment));
        }

        public ProposalSnapshot GetSnapshot()
        {
            // StartDate and EndDate are set only when a period exists; CreateFrom and RestoreFrom
            // treat a null StartDate as no period.
            var snapshot = new ProposalSnapshot();
            snapshot.Id = (Guid)this.id;
            snapshot.Name = this.name.Name;
            snapshot.Version = this.name.Version;
            snapshot.Description = (string) this.description;
            // Name and version are split back into separate snapshot fields, which the factory
            // methods recombine into a ProposalName.
            snapshot.Duration = (int) this.duration;

            if (HasPeriod)
            {
                snapshot.StartDate = this.period.StartDate;
                snapshot.EndDate = this.period.EndDate;
            }
            snapshot.DueDate = this.dueDate;
            snapshot.IsLocked = this.isLocked;
            snapshot.Timescale = this.timescale;
            snapshot.FiscalStartMonth = this.fiscalStartMonth;
            snapshot.FiscalYearDefinition = this.fiscalYearDefinition;
            snapshot.DateType = this.dateType;
            
            return snapshot;
        }

        /// <summary>
        /// A static helper. It awaits the optional onDelete callback first and records
        /// ProposalDeleted only after that completes. A null callback is replaced by a completed
        /// task, and if the callback throws, no event is recorded.
        /// </summary>
        public static async System.Threading.Tasks.Task DeleteAsync(Proposal proposal, Func<Proposal, System.Threading.Tasks.Task> onDelete)
        {
            if (proposal is null) throw new ArgumentNullException(nameof(proposal));

            await (onDelete?.Invoke(proposal) ?? System.Threading.Tasks.Task.CompletedTask);

            proposal.Record(new ProposalDeleted(proposal));
        }
    }
}
