/*
 * Holds what identifies a resource assignment: a resource or labor category, a burden pool, rate
 * band, currency, accounting calendar, work schedule and rate modifier, plus two resource field
 * collections. It converts these to and from ResourceAssignmentIdentityData. UpdateContent turns
 * stored ids into objects through the library, proposal or workspace reached via the owner, and
 * PushContent writes the ids of the references that are set back out. Initialize must run first,
 * because the owner and every context lookup are reached through the Fields collection. Equality
 * compares references by identity, and the nested Key lets a lookup value built from separate
 * arguments be matched against a buffer.
 */
using System;
using VALNOTEC.Core;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model.Core.DataBuffers
{
    internal struct ResourceAssignmentIdentityBuffer
    {
        /// <summary>
        /// The owner is read from the Fields collection, so it is only available after Initialize
        /// has set up Fields.
        /// </summary>
        internal BOCoreDataBuffer Owner
        {
            get { return this.Fields.Owner; }
        }

        // Resource
        private IBaseResource resource;
        internal IBaseResource Resource
        {
            get { return this.resource; }
            // Assignments to this and the other reference properties go through the owner's
            // SetReferenceField instead of writing the backing field directly.
            set { this.Owner.SetReferenceField(ref this.resource, value); }
        }

        /// <summary>
        /// Field values keyed by the library's resource field definitions, as set up in Initialize.
        /// </summary>
        internal ResourceFieldCollectionBuffer ResourceFields;

        /// <summary>
        /// Field values keyed by the proposal's resource field definitions; this collection also
        /// supplies Owner.
        /// </summary>
        internal ResourceFieldCollectionBuffer Fields;

        // Pool
        private BurdenPool burdenPool;
        internal BurdenPool BurdenPool
        {
            get { return this.burdenPool; }
            set { this.Owner.SetReferenceField(ref this.burdenPool, value); }
        }

        // Rate Band
        private RateBand rateBand;
        internal RateBand RateBand
        {
            get { return this.rateBand; }
            set { this.Owner.SetReferenceField(ref this.rateBand, value); }
        }

        private Currency currency;
        internal Currency Currency
        {
            get { return this.currency; }
            set { this.Owner.SetReferenceField(ref this.currency, value); }
        }

        private AccountingCalendar calendar;
        internal AccountingCalendar Calendar
        {
            get { return this.calendar; }
            set { this.Owner.SetReferenceField(ref this.calendar, value); }
        }

        // Work Schedule
        private WorkSchedule workSchedule;
        internal WorkSchedule WorkSchedule
        {
            get { return this.workSchedule; }
            set { this.Owner.SetReferenceField(ref this.workSchedule, value); }
        }

        // Rate Modifier
        internal short? RateModifier;

        /// <summary>
        /// Both collections receive the same owner but different definition sets: ResourceFields
        /// uses the library's definitions, Fields the proposal's.
        /// </summary>
        internal void Initialize(BOCoreDataBuffer owner)
        {
            this.ResourceFields.Initialize(owner, owner.Owner.ComponentContext.Library.ResourceFieldDefinitions);
            this.Fields.Initialize(owner, owner.Owner.ComponentContext.Proposal.ResourceFieldDefinitions);
        }

        internal void InitializeClone(BOCoreDataBuffer newOwner)
        {
            this.ResourceFields.InitializeClone(newOwner);
            this.Fields.InitializeClone(newOwner);
        }

        /// <summary>
        /// Differs from Clear only in calling Fields.InitializeDefaults instead of Fields.Clear;
        /// ResourceFields is cleared in both.
        /// </summary>
        internal void InitializeDefaults()
        {
            this.Resource = null;
            this.ResourceFields.Clear();
            this.Fields.InitializeDefaults();
            this.BurdenPool = null;
            this.RateBand = null;
            this.Currency = null;
            this.WorkSchedule = null;
            this.RateModifier = null;
            this.Calendar = null;
        }

        internal void Dispose()
        {
            this.ResourceFields.Dispose();
            this.Fields.Dispose();
        }

        internal void Clear()
        {
            this.Resource = null;
            this.ResourceFields.Clear();
            this.Fields.Clear();
            this.BurdenPool = null;
            this.RateBand = null;
            this.Currency = null;
            this.WorkSchedule = null;
            this.RateModifier = null;
            this.Calendar = null;
        }

        /// <summary>
        /// These context shortcuts go through Owner.Owner.ComponentContext, so they work only on an
        /// initialized buffer.
        /// </summary>
        private Workspace Workspace
        {
            get { return this.Owner.Owner.ComponentContext.Workspace; }
        }

        private Proposal Proposal
        {
            get { return this.Owner.Owner.ComponentContext.Proposal; }
        }

        private Library Library
        {
            get { return this.Owner.Owner.ComponentContext.Library; }
        }

        internal void UpdateContent(ResourceAssignmentIdentityData source)
        {
            this.UpdateContent(source, CoreDataFlags.All);
        }

        /// <summary>
        /// Reference fields and the rate modifier change only when dataFlags includes Master, while
        /// both field collections are updated whatever flags are passed. Under Master, a null id
        /// sets the matching reference to null.
        /// </summary>
        internal void UpdateContent(ResourceAssignmentIdentityData source, CoreDataFlags dataFlags)
        {
            // Resource
            if (dataFlags.HasFlag(CoreDataFlags.Master))
            {
                // ResourceId takes precedence and resolves against the library's resources;
                // LaborCategoryId is resolved against the proposal's labor categories only when
                // ResourceId is empty. For example, ResourceId null and LaborCategoryId 7 gives
                // Proposal.LaborCategories.Resolve(7), and both null gives null.
                this.Resource = source.ResourceId.HasValue ? (IBaseResource)this.Library.Resources.Resolve(source.ResourceId.Value) : (source.LaborCategoryId.HasValue ? this.Proposal.LaborCategories.Resolve(source.LaborCategoryId.Value) : null);              
            }

            this.ResourceFields.UpdateContent(source.ResourceFields.Data, dataFlags);
            this.Fields.UpdateContent(source.Fields.Data, dataFlags);

            // Burden Pool
            if (dataFlags.HasFlag(CoreDataFlags.Master))
            {
                this.BurdenPool = source.BurdenPoolId != null ? this.Library.BurdenPools.Resolve(source.BurdenPoolId.Value) : null;
                this.RateBand = source.RateBandId != null ? this.Library.RateBands.Resolve(source.RateBandId.Value) : null;
                // Currencies are resolved from the workspace, whereas the other references in this
                // block come from the library.
                this.Currency = source.CurrencyId != null ? this.Workspace.Currencies.Resolve(source.CurrencyId.Value) : null;
                this.Calendar = source.CalendarId != null ? this.Library.AccountingCalendars.Resolve(source.CalendarId.Value) : null;
                this.WorkSchedule = source.WorkScheduleId != null ? this.Library.WorkSchedules.Resolve(source.WorkScheduleId.Value) : null;
                this.RateModifier = source.RateModifier;
            }
        }

        internal void PushContent(ref ResourceAssignmentIdentityData target)
        {
            this.PushContent(ref target, CoreDataFlags.All);
        }

        /// <summary>
        /// Mirrors UpdateContent: the Master flag governs the references and the rate modifier,
        /// while the field collections are pushed for any flags.
        /// </summary>
        internal void PushContent(ref ResourceAssignmentIdentityData target, CoreDataFlags dataFlags)
        {
            // Resource
            if (dataFlags.HasFlag(CoreDataFlags.Master))
            {
                if(this.Resource != null)
                {
                    // A Model.Resource is written to ResourceId and anything else to
                    // LaborCategoryId. The other id field is not touched, so any prior value in
                    // target remains.
                    if(this.Resource is Model.Resource)                 
                        target.ResourceId = this.Resource.Id;                                         
                    else
                        target.LaborCategoryId = this.Resource.Id;                                        
                }
            }

            this.ResourceFields.PushContent(ref target.ResourceFields.Data, dataFlags);
            this.Fields.PushContent(ref target.Fields.Data, dataFlags);

            // Burden Pool
            if (dataFlags.HasFlag(CoreDataFlags.Master))
            {
                // A null reference leaves the id already in target unchanged; only RateModifier is
                // always written, null included.
                if (this.BurdenPool != null)
                {
                    target.BurdenPoolId = this.BurdenPool.Id;
                }
                if (this.RateBand != null)
                {
                    target.RateBandId = this.RateBand.Id;
                }
                if (this.Currency != null)
                {
                    target.CurrencyId = this.Currency.Id;
                }
                if(this.Calendar != null)
                {
                    target.CalendarId = this.Calendar.Id;
                }
                if(this.WorkSchedule != null)
                {
                    target.WorkScheduleId = this.WorkSchedule.Id;
                }
                target.RateModifier = this.RateModifier;
            }
        }

        /// <summary>
        /// True when any reference, either field collection or the rate modifier is set.
        /// </summary>
        internal bool HasContent()
        {
            return
                this.Resource != null ||
                this.Fields.HasContent() ||
                this.ResourceFields.HasContent() ||
                this.RateBand != null ||
                this.BurdenPool != null ||
                this.Calendar != null ||
                this.Currency != null ||
                this.WorkSchedule != null ||
                this.RateModifier != null;
        }

        /// <summary>
        /// References are compared by identity and the field collections by their own Equals.
        /// CurrencyComparison.None ignores currency, and Value needs the same reference.
        /// ActualValue also treats a null currency as the proposal's currency, so a null here
        /// against Proposal.Currency on the other side compares equal. Rate modifiers compare as
        /// nullable ints, so two nulls match.
        /// </summary>
        public bool Equals(ResourceAssignmentIdentityBuffer other, CurrencyComparison currencyComparison = CurrencyComparison.Value)
        {
            return
                object.ReferenceEquals(this.Resource, other.Resource) &&
                this.ResourceFields.Equals(other.ResourceFields) &&
                this.Fields.Equals(other.Fields) &&
                object.ReferenceEquals(this.BurdenPool, other.BurdenPool) &&
                object.ReferenceEquals(this.Calendar, other.Calendar) &&
                object.ReferenceEquals(this.RateBand, other.RateBand) &&
                (
                    currencyComparison == CurrencyComparison.None ||
                    object.ReferenceEquals(this.Currency, other.Currency) ||
                    currencyComparison == CurrencyComparison.ActualValue && (
                        this.Currency == null ? other.Currency == this.Proposal.Currency : other.Currency == null && this.Currency == this.Proposal.Currency
                    )
                ) &&
                object.ReferenceEquals(this.WorkSchedule, other.WorkSchedule) &&
                (int?)this.RateModifier == (int?)other.RateModifier;
        }

        public override bool Equals(object obj)
        {
            return obj is ResourceAssignmentIdentityBuffer && this.Equals((ResourceAssignmentIdentityBuffer)obj);
        }

        /// <summary>
        /// Currency, work schedule and rate modifier are left out of the hash, so buffers that
        /// differ only in currency hash alike whatever comparison mode Equals used.
        /// </summary>
        public override int GetHashCode()
        {
            return HashHelper.Combine(
                HashHelper.Combine(
                    HashHelper.Combine(
                        HashHelper.Combine(
                            HashHelper.Combine(
                                HashHelper.GetHashCode(this.Resource),
                                this.ResourceFields.GetHashCode()),
                            this.Fields.GetHashCode()),
                        HashHelper.GetHashCode(this.BurdenPool)),
                    HashHelper.GetHashCode(this.RateBand)),
                HashHelper.GetHashCode(this.Calendar)
            );
        }

        /// <summary>
        /// A lookup value built from separate arguments that matches a buffer's resource, field
        /// values, burden pool, calendar, rate band and currency; work schedule and rate modifier
        /// play no part.
        /// </summary>
        internal struct Key
        {
            private IBaseResource resource;
            private ResourceFieldCollectionBuffer.Key resourceFields;
            private ResourceFieldCollectionBuffer.Key fields;
            private BurdenPool burdenPool;
            private AccountingCalendar calendar;
            private RateBand rateBand;
            private Currency currency;
            private Currency defaultCurrency;

            /// <summary>
            /// The two delegates supply a standard value for each field definition. They are turned
            /// into keys over the library's definitions and the proposal's definitions
            /// respectively.
            /// </summary>
            internal Key(Proposal proposal, IBaseResource resource, Func<IResourceFieldDefinition, IResourceFieldStandardValue> resourceFields, Func<IResourceFieldDefinition, IResourceFieldStandardValue> resourceAssignmentFields, BurdenPool burdenPool, RateBand rateBand, Currency currency, AccountingCalendar calendar)
            {
                this.resource = resource;
                this.resourceFields = new ResourceFieldCollectionBuffer.Key(proposal.Library.ResourceFieldDefinitions, resourceFields);
                this.fields = new ResourceFieldCollectionBuffer.Key(proposal.ResourceFieldDefinitions, resourceAssignmentFields);
                this.burdenPool = burdenPool;
                this.rateBand = rateBand;
                this.currency = currency;
                // The proposal currency stands in for a missing currency only when the resource
                // and rate band give the Cost rate type. Otherwise defaultCurrency stays null, and
                // a missing currency matches only another missing one.
                this.defaultCurrency = (proposal.GetRateType(resource, rateBand) == RateType.Cost ? proposal.Currency : null);
                this.calendar = calendar;
            }

            /// <summary>
            /// Currency is compared after null on either side is replaced with this key's
            /// defaultCurrency. For example, with a Cost rate type, a key built with a null
            /// currency matches a buffer whose Currency is the proposal currency, and the reverse
            /// also holds.
            /// </summary>
            public bool Equals(ResourceAssignmentIdentityBuffer other)
            {
                return
                    object.ReferenceEquals(this.resource, other.Resource) &&
                    this.resourceFields.Equals(other.ResourceFields) &&
                    this.fields.Equals(other.Fields) &&
                    object.ReferenceEquals(this.burdenPool, other.BurdenPool) &&
                    object.ReferenceEquals(this.calendar, other.Calendar) &&
                    object.ReferenceEquals(this.rateBand, other.RateBand) &&
                    object.ReferenceEquals((this.currency ?? this.defaultCurrency), (other.Currency ?? this.defaultCurrency));
            }

            /// <summary>
            /// Accepts a boxed ResourceAssignmentIdentityBuffer, not another Key, so a key compares
            /// directly against buffers; any other object gives false.
            /// </summary>
            public override bool Equals(object obj)
            {
                return obj is ResourceAssignmentIdentityBuffer && this.Equals((ResourceAssignmentIdentityBuffer)obj);
            }

            /// <summary>
            /// Currency is left out of the hash, in line with the defaulted currency comparison in
            /// Equals.
            /// </summary>
            public override int GetHashCode()
            {
                return HashHelper.Combine(
                    HashHelper.Combine(
                        HashHelper.Combine(
                            HashHelper.Combine(
                                HashHelper.Combine(
                                    HashHelper.GetHashCode(resource),
                                    resourceFields.GetHashCode()),
                                fields.GetHashCode()),
                            HashHelper.GetHashCode(burdenPool)),
                        HashHelper.GetHashCode(rateBand)),
                    HashHelper.GetHashCode(calendar)
                );
            }
        }
    }
}
