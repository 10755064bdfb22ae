/*
 * Wraps a ResourceAssignmentIdentityBuffer and adds a Fee, exposing the identity's members through
 * pass-through properties. Initialization, loading, saving and disposal all delegate to the
 * identity, and Fee is handled alongside it under the Master flag. Two comparisons are offered:
 * one over the master references and the fee, the other over the full identity plus the fee.
 */
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model.Core.DataBuffers
{
    internal struct ResourceAssignmentInfoBuffer
    {
        internal BOCoreDataBuffer Owner
        {
            // Taken from the identity, so it is only available after Initialize has run.
            get { return this.Identity.Owner; }
        }

        internal ResourceAssignmentIdentityBuffer Identity;

        internal IBaseResource Resource
        {
            get { return this.Identity.Resource; }
            set { this.Identity.Resource = value; }
        }

        internal ResourceFieldCollectionBuffer ResourceFields
        {
            get { return this.Identity.ResourceFields; }
        }

        internal ResourceFieldCollectionBuffer Fields
        {
            get { return this.Identity.Fields; }
        }

        internal BurdenPool BurdenPool
        {
            get { return this.Identity.BurdenPool; }
            set { this.Identity.BurdenPool = value; }
        }

        internal RateBand RateBand
        {
            get { return this.Identity.RateBand; }
            set { this.Identity.RateBand = value; }
        }

        internal Currency Currency
        {
            get { return this.Identity.Currency; }
            set { this.Identity.Currency = value; }
        }

        internal AccountingCalendar Calendar
        {
            get { return this.Identity.Calendar; }
            set { this.Identity.Calendar = value; }
        }

        internal WorkSchedule WorkSchedule
        {
            get { return this.Identity.WorkSchedule; }
            set { this.Identity.WorkSchedule = value; }
        }

        /// <summary>
        /// Has no setter here; the value changes through Identity.
        /// </summary>
        internal short? RateModifier
        {
            get { return this.Identity.RateModifier; }
        }


        internal double? Fee;

        internal void Initialize(BOCoreDataBuffer owner)
        {
            this.Identity.Initialize(owner);
        }

        internal void InitializeClone(BOCoreDataBuffer newOwner)
        {
            this.Identity.InitializeClone(newOwner);
        }

        internal void InitializeDefaults()
        {
            // Fee is not reset here, so it survives; Clear resets it.
            this.Identity.InitializeDefaults();
        }

        internal void Dispose()
        {
            this.Identity.Dispose();
        }

        internal void Clear()
        {
            this.Identity.Clear();
            this.Fee = null;
        }

        private Workspace Workspace
        {
            get { return this.Owner.Owner.ComponentContext.Workspace; }
        }

        private Library Library
        {
            get { return this.Owner.Owner.ComponentContext.Library; }
        }

        internal void UpdateContent(ResourceAssignmentInfoData source, CoreDataFlags dataFlags = CoreDataFlags.All)
        {
            this.Identity.UpdateContent(source.Identity, dataFlags);

            if (dataFlags.HasFlag(CoreDataFlags.Master))
            {
                // Like the identity's references, Fee is replaced only under Master, and a null
                // source fee clears it.
                this.Fee = source.Fee;
            }
        }

        internal void PushContent(ref ResourceAssignmentInfoData target, CoreDataFlags dataFlags = CoreDataFlags.All)
        {
            this.Identity.PushContent(ref target.Identity, dataFlags);

            if (dataFlags.HasFlag(CoreDataFlags.Master))
            {
                // Written only under Master, null included, so target's fee always follows this
                // buffer when that flag is set.
                target.Fee = this.Fee;
            }
        }

        /// <summary>
        /// True if the identity holds anything or a fee is set.
        /// </summary>
        internal bool HasContent()
        {
            return this.Identity.HasContent() || this.Fee != null;
        }

        /// <summary>
        /// Compares the references by identity, plus Fee and RateModifier, but not the two field
        /// collections. Currency is compared by reference only, with no fallback to the proposal
        /// currency.
        /// </summary>
        internal bool MasterDataEquals(ResourceAssignmentInfoBuffer other)
        {
            return
                object.ReferenceEquals(this.Resource, other.Resource) &&
                object.ReferenceEquals(this.BurdenPool, other.BurdenPool) &&
                object.ReferenceEquals(this.RateBand, other.RateBand) &&
                object.ReferenceEquals(this.Currency, other.Currency) &&
                (double?)this.Fee == (double?)other.Fee &&
                object.ReferenceEquals(this.Calendar, other.Calendar) &&
                object.ReferenceEquals(this.WorkSchedule, other.WorkSchedule) &&
                (int?)this.RateModifier == (int?)other.RateModifier;
        }

        /// <summary>
        /// Uses the identity's full comparison with currency matched by reference (Value), then
        /// Fee. Unlike MasterDataEquals, it includes both field collections.
        /// </summary>
        internal bool DataEquals(ResourceAssignmentInfoBuffer other)
        {
            return
                this.Identity.Equals(other.Identity, CurrencyComparison.Value) &&
                (double?)this.Fee == (double?)other.Fee;
        }
    }
}
