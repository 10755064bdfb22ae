using System;

namespace VALNOTEC.ProPricer.Model.Replication
{
    /// <summary>
    /// Provides the ability to further refine replication queries for a given library.
    /// </summary>
    public sealed class LibraryReplicationFilterSet
    {
        // initialize all filter delegates to null for later comparison as to whether a default value has been specified or not.
        private Func<AccountingCalendar, bool> accountingCalendar = null;
        /// <summary>
        /// Each remaining entity kind follows the same pattern. Null means no explicit filter, and
        /// the public property resolves null through GetFilter. A new kind needs a field here, a
        /// matching property below, and a replicator that reads that property.
        /// </summary>
        private Func<BOETextTemplate, bool> bOETextTemplate = null;
        private Func<BurdenPool, bool> burdenPool = null;
        private Func<Curve, bool> curve = null;
        private Func<Factor, bool> factor = null;
        private Func<MaterialSelection, bool> materialSelection = null;
        private Func<RateBand, bool> rateBand = null;
        private Func<Resource, bool> resource = null;
        private Func<ResourceClass, bool> resourceClass = null;
        private Func<ResourceGroup, bool> resourceGroup = null;
        private Func<ResourceSet, bool> resourceSet = null;
        private Func<SmallBusinessCode, bool> smallBusinessCode = null;
        private Func<SOWTextTemplate, bool> sOWTextTemplate = null;
        private Func<Travel, bool> travel = null;
        private Func<WorkSchedule, bool> workSchedule = null;
        private Func<Algorithm, bool> algorithm = null;
        private Func<AssetTable, bool> assetTable = null;
        private Func<BandRateTable, bool> bandRateTable = null;
        private Func<BandRateTableElement, bool> bandRateTableElement = null;
        private Func<BurdenRateTable, bool> burdenRateTable = null;
        private Func<BurdenRateTableElement, bool> burdenRateTableElement = null;
        private Func<CompositeRateTable, bool> compositeRateTable = null;
        private Func<CompositeRateTableElement, bool> compositeRateTableElement = null;
        private Func<DirectRateTable, bool> directRateTable = null;
        private Func<DirectRateTableElement, bool> directRateTableElement = null;
        private Func<EscalationRateTable, bool> escalationRateTable = null;
        private Func<EscalationRateTableElement, bool> escalationRateTableElement = null;
        private Func<ExchangeRateTable, bool> exchangeRateTable = null;
        private Func<ExchangeRateTableElement, bool> exchangeRateTableElement = null;
        private Func<FactorRateTable, bool> factorRateTable = null;
        private Func<FactorRateTableElement, bool> factorRateTableElement = null;
        private Func<ScheduledRateTable, bool> scheduledRateTable = null;
        private Func<ScheduledRateTableElement, bool> scheduledRateTableElement = null;
        private Func<TravelRateTable, bool> travelRateTable = null;
        private Func<TravelRateTableElement, bool> travelRateTableElement = null;
        private Func<TitleTable, bool> titleTable = null;
        private Func<TMRateTable, bool> tMRateTable = null;
        private Func<TMRateTableElement, bool> tMRateTableElement = null;
        private Func<WorkScheduleTable, bool> workScheduleTable = null;
        private Func<WorkScheduleTableElement, bool> workScheduleTableElement = null;
        private Func<CerTable, bool> cerTable = null;
        private Func<CerTableElement, bool> cerTableElement = null;
        private Func<ResourceSetTable, bool> resourceSetTable = null;
        private Func<ResourceSetTableElement, bool> resourceSetTableElement = null;
        private Func<MaterialLibrary, bool> materialLibrary = null;
        private Func<Assembly, bool> assembly = null;
        private Func<Part, bool> part = null;
        private Func<Quote, bool> quote = null;
        private Func<PurchaseOrder, bool> purchaseOrder = null;
        private Func<OtherCost, bool> otherCost = null;
        private Func<Vendor, bool> vendor = null;
        private Func<MaterialFieldDefinition, bool> materialFieldDefinition = null;
        private Func<MaterialCostSourceFieldDefinition, bool> materialCostSourceFieldDefinition = null;
        private Func<VendorFieldDefinition, bool> vendorFieldDefinition = null;
        /// <summary>
        /// Filtering starts switched off. Filters assigned while it is off are stored but take
        /// effect only once Enabled is set to true, assuming the replicator honours this flag.
        /// </summary>
        private bool enabled = false;
        /// <summary>
        /// This initialiser is always overwritten by the constructor argument, so the false here
        /// never survives construction.
        /// </summary>
        private bool defaultValue = false;
        /// <summary>
        /// Gets or sets the predicate that specifies items that will not be replicated.
        /// </summary>
        public Func<AccountingCalendar, bool> AccountingCalendar { get { return this.GetFilter(accountingCalendar); } set { this.SetFilter(ref accountingCalendar, value); } }
        /// <summary>
        /// Gets or sets the predicate that specifies items that will not be replicated.
        /// </summary>
        public Func<BOETextTemplate, bool> BOETextTemplate { get { return this.GetFilter(bOETextTemplate); } set { this.SetFilter(ref bOETextTemplate, value); } }
        /// <summary>
        /// Gets or sets the predicate that specifies items that will not be replicated.
        /// </summary>
        public Func<BurdenPool, bool> BurdenPool { get { return this.GetFilter(burdenPool); } set { this.SetFilter(ref burdenPool, value); } }
        /// <summary>
        /// Gets or sets the predicate that specifies items that will not be replicated.
        /// </summary>
        public Func<Curve, bool> Curve { get { return this.GetFilter(curve); } set { this.SetFilter(ref curve, value); } }
        /// <summary>
        /// Gets or sets the predicate that specifies items that will not be replicated.
        /// </summary>
        public Func<Factor, bool> Factor { get { return this.GetFilter(factor); } set { this.SetFilter(ref factor, value); } }
        /// <summary>
        /// Gets or sets the predicate that specifies items that will not be replicated.
        /// </summary>
        public Func<MaterialSelection, bool> MaterialSelection { get { return this.GetFilter(materialSelection); } set { this.SetFilter(ref materialSelection, value); } }
        /// <summary>
        /// Gets or sets the predicate that specifies items that will not be replicated.
        /// </summary>
        public Func<RateBand, bool> RateBand { get { return this.GetFilter(rateBand); } set { this.SetFilter(ref rateBand, value); } }
        /// <summary>
        /// Gets or sets the predicate that specifies items that will not be replicated.
        /// </summary>
        public Func<Resource, bool> Resource { get { return this.GetFilter(resource); } set { this.SetFilter(ref resource, value); } }
        /// <summary>
        /// Gets or sets the predicate that specifies items that will not be replicated.
        /// </summary>
        public Func<ResourceClass, bool> ResourceClass { get { return this.GetFilter(resourceClass); } set { this.SetFilter(ref resourceClass, value); } }
        /// <summary>
        /// Gets or sets the predicate that specifies items that will not be replicated.
        /// </summary>
        public Func<ResourceGroup, bool> ResourceGroup { get { return this.GetFilter(resourceGroup); } set { this.SetFilter(ref resourceGroup, value); } }
        /// <summary>
        /// Gets or sets the predicate that specifies items that will not be replicated.
        /// </summary>
        public Func<ResourceSet, bool> ResourceSet { get { return this.GetFilter(resourceSet); } set { this.SetFilter(ref resourceSet, value); } }
        /// <summary>
        /// Gets or sets the predicate that specifies items that will not be replicated.
        /// </summary>
        public Func<SmallBusinessCode, bool> SmallBusinessCode { get { return this.GetFilter(smallBusinessCode); } set { this.SetFilter(ref smallBusinessCode, value); } }
        /// <summary>
        /// Gets or sets the predicate that specifies items that will not be replicated.
        /// </summary>
        public Func<SOWTextTemplate, bool> SOWTextTemplate { get { return this.GetFilter(sOWTextTemplate); } set { this.SetFilter(ref sOWTextTemplate, value); } }
        /// <summary>
        /// Gets or sets the predicate that specifies items that will not be replicated.
        /// </summary>
        public Func<Travel, bool> Travel { get { return this.GetFilter(travel); } set { this.SetFilter(ref travel, value); } }
        /// <summary>
        /// Gets or sets the predicate that specifies items that will not be replicated.
        /// </summary>
        public Func<WorkSchedule, bool> WorkSchedule { get { return this.GetFilter(workSchedule); } set { this.SetFilter(ref workSchedule, value); } }
        /// <summary>
        /// Gets or sets the predicate that specifies items that will not be replicated.
        /// </summary>
        public Func<Algorithm, bool> Algorithm { get { return this.GetFilter(algorithm); } set { this.SetFilter(ref algorithm, value); } }
        /// <summary>
        /// Gets or sets the predicate that specifies items that will not be replicated.
        /// </summary>
        public Func<AssetTable, bool> AssetTable { get { return this.GetFilter(assetTable); } set { this.SetFilter(ref assetTable, value); } }
        /// <summary>
        /// Gets or sets the predicate that specifies items that will not be replicated.
        /// </summary>
        public Func<BandRateTable, bool> BandRateTable { get { return this.GetFilter(bandRateTable); } set { this.SetFilter(ref bandRateTable, value); } }
        /// <summary>
        /// Gets or sets the predicate that specifies items that will not be replicated.
        /// </summary>
        public Func<BandRateTableElement, bool> BandRateTableElement { get { return this.GetFilter(bandRateTableElement); } set { this.SetFilter(ref bandRateTableElement, value); } }
        /// <summary>
        /// Gets or sets the predicate that specifies items that will not be replicated.
        /// </summary>
        public Func<BurdenRateTable, bool> BurdenRateTable { get { return this.GetFilter(burdenRateTable); } set { this.SetFilter(ref burdenRateTable, value); } }
        /// <summary>
        /// Gets or sets the predicate that specifies items that will not be replicated.
        /// </summary>
        public Func<BurdenRateTableElement, bool> BurdenRateTableElement { get { return this.GetFilter(burdenRateTableElement); } set { this.SetFilter(ref burdenRateTableElement, value); } }
        /// <summary>
        /// Gets or sets the predicate that specifies items that will not be replicated.
        /// </summary>
        public Func<CompositeRateTable, bool> CompositeRateTable { get { return this.GetFilter(compositeRateTable); } set { this.SetFilter(ref compositeRateTable, value); } }
        /// <summary>
        /// Gets or sets the predicate that specifies items that will not be replicated.
        /// </summary>
        public Func<CompositeRateTableElement, bool> CompositeRateTableElement { get { return this.GetFilter(compositeRateTableElement); } set { this.SetFilter(ref compositeRateTableElement, value); } }
        /// <summary>
        /// Gets or sets the predicate that specifies items that will not be replicated.
        /// </summary>
        public Func<DirectRateTable, bool> DirectRateTable { get { return this.GetFilter(directRateTable); } set { this.SetFilter(ref directRateTable, value); } }
        /// <summary>
        /// Gets or sets the predicate that specifies items that will not be replicated.
        /// </summary>
        public Func<DirectRateTableElement, bool> DirectRateTableElement { get { return this.GetFilter(directRateTableElement); } set { this.SetFilter(ref directRateTableElement, value); } }
        /// <summary>
        /// Gets or sets the predicate that specifies items that will not be replicated.
        /// </summary>
        public Func<EscalationRateTable, bool> EscalationRateTable { get { return this.GetFilter(escalationRateTable); } set { this.SetFilter(ref escalationRateTable, value); } }
        /// <summary>
        /// Gets or sets the predicate that specifies items that will not be replicated.
        /// </summary>
        public Func<EscalationRateTableElement, bool> EscalationRateTableElement { get { return this.GetFilter(escalationRateTableElement); } set { this.SetFilter(ref escalationRateTableElement, value); } }
        /// <summary>
        /// Gets or sets the predicate that specifies items that will not be replicated.
        /// </summary>
        public Func<ExchangeRateTable, bool> ExchangeRateTable { get { return this.GetFilter(exchangeRateTable); } set { this.SetFilter(ref exchangeRateTable, value); } }
        /// <summary>
        /// Gets or sets the predicate that specifies items that will not be replicated.
        /// </summary>
        public Func<ExchangeRateTableElement, bool> ExchangeRateTableElement { get { return this.GetFilter(exchangeRateTableElement); } set { this.SetFilter(ref exchangeRateTableElement, value); } }
        /// <summary>
        /// Gets or sets the predicate that specifies items that will not be replicated.
        /// </summary>
        public Func<FactorRateTable, bool> FactorRateTable { get { return this.GetFilter(factorRateTable); } set { this.SetFilter(ref factorRateTable, value); } }
        /// <summary>
        /// Gets or sets the predicate that specifies items that will not be replicated.
        /// </summary>
        public Func<FactorRateTableElement, bool> FactorRateTableElement { get { return this.GetFilter(factorRateTableElement); } set { this.SetFilter(ref factorRateTableElement, value); } }
        /// <summary>
        /// Gets or sets the predicate that specifies items that will not be replicated.
        /// </summary>
        public Func<ScheduledRateTable, bool> ScheduledRateTable { get { return this.GetFilter(scheduledRateTable); } set { this.SetFilter(ref scheduledRateTable, value); } }
        /// <summary>
        /// Gets or sets the predicate that specifies items that will not be replicated.
        /// </summary>
        public Func<ScheduledRateTableElement, bool> ScheduledRateTableElement { get { return this.GetFilter(scheduledRateTableElement); } set { this.SetFilter(ref scheduledRateTableElement, value); } }
        /// <summary>
        /// Gets or sets the predicate that specifies items that will not be replicated.
        /// </summary>
        public Func<TravelRateTable, bool> TravelRateTable { get { return this.GetFilter(travelRateTable); } set { this.SetFilter(ref travelRateTable, value); } }
        /// <summary>
        /// Gets or sets the predicate that specifies items that will not be replicated.
        /// </summary>
        public Func<TravelRateTableElement, bool> TravelRateTableElement { get { return this.GetFilter(travelRateTableElement); } set { this.SetFilter(ref travelRateTableElement, value); } }
        /// <summary>
        /// Gets or sets the predicate that specifies items that will not be replicated.
        /// </summary>
        public Func<TitleTable, bool> TitleTable { get { return this.GetFilter(titleTable); } set { this.SetFilter(ref titleTable, value); } }
        /// <summary>
        /// Gets or sets the predicate that specifies items that will not be replicated.
        /// </summary>
        public Func<TMRateTable, bool> TMRateTable { get { return this.GetFilter(tMRateTable); } set { this.SetFilter(ref tMRateTable, value); } }
        /// <summary>
        /// Gets or sets the predicate that specifies items that will not be replicated.
        /// </summary>
        public Func<TMRateTableElement, bool> TMRateTableElement { get { return this.GetFilter(tMRateTableElement); } set { this.SetFilter(ref tMRateTableElement, value); } }
        /// <summary>
        /// Gets or sets the predicate that specifies items that will not be replicated.
        /// </summary>
        public Func<WorkScheduleTable, bool> WorkScheduleTable { get { return this.GetFilter(workScheduleTable); } set { this.SetFilter(ref workScheduleTable, value); } }
        /// <summary>
        /// Gets or sets the predicate that specifies items that will not be replicated.
        /// </summary>
        public Func<WorkScheduleTableElement, bool> WorkScheduleTableElement { get { return this.GetFilter(workScheduleTableElement); } set { this.SetFilter(ref workScheduleTableElement, value); } }
        /// <summary>
        /// Gets or sets the predicate that specifies items that will not be replicated.
        /// </summary>
        public Func<CerTable, bool> CerTable { get { return this.GetFilter(cerTable); } set { this.SetFilter(ref cerTable, value); } }
        /// <summary>
        /// Gets or sets the predicate that specifies items that will not be replicated.
        /// </summary>
        public Func<CerTableElement, bool> CerTableElement { get { return this.GetFilter(cerTableElement); } set { this.SetFilter(ref cerTableElement, value); } }
        /// <summary>
        /// Gets or sets the predicate that specifies items that will not be replicated.
        /// </summary>
        public Func<ResourceSetTable, bool> ResourceSetTable { get { return this.GetFilter(resourceSetTable); } set { this.SetFilter(ref resourceSetTable, value); } }
        /// <summary>
        /// Gets or sets the predicate that specifies items that will not be replicated.
        /// </summary>
        public Func<ResourceSetTableElement, bool> ResourceSetTableElement { get { return this.GetFilter(resourceSetTableElement); } set { this.SetFilter(ref resourceSetTableElement, value); } }
        /// <summary>
        /// Gets or sets the predicate that specifies items that will not be replicated.
        /// </summary>
        public Func<MaterialLibrary, bool> MaterialLibrary { get { return this.GetFilter(materialLibrary); } set { this.SetFilter(ref materialLibrary, value); } }
        /// <summary>
        /// Gets or sets the predicate that specifies items that will not be replicated.
        /// </summary>
        public Func<Assembly, bool> Assembly { get { return this.GetFilter(assembly); } set { this.SetFilter(ref assembly, value); } }
        /// <summary>
        /// Gets or sets the predicate that specifies items that will not be replicated.
        /// </summary>
        public Func<Part, bool> Part { get { return this.GetFilter(part); } set { this.SetFilter(ref part, value); } }
        /// <summary>
        /// Gets or sets the predicate that specifies items that will not be replicated.
        /// </summary>
        public Func<Quote, bool> Quote { get { return this.GetFilter(quote); } set { this.SetFilter(ref quote, value); } }
        /// <summary>
        /// Gets or sets the predicate that specifies items that will not be replicated.
        /// </summary>
        public Func<PurchaseOrder, bool> PurchaseOrder { get { return this.GetFilter(purchaseOrder); } set { this.SetFilter(ref purchaseOrder, value); } }
        /// <summary>
        /// Gets or sets the predicate that specifies items that will not be replicated.
        /// </summary>
        public Func<OtherCost, bool> OtherCost { get { return this.GetFilter(otherCost); } set { this.SetFilter(ref otherCost, value); } }
        /// <summary>
        /// Gets or sets the predicate that specifies items that will not be replicated.
        /// </summary>
        public Func<Vendor, bool> Vendor { get { return this.GetFilter(vendor); } set { this.SetFilter(ref vendor, value); } }
        /// <summary>
        /// Gets or sets the predicate that specifies items that will not be replicated.
        /// </summary>
        public Func<MaterialFieldDefinition, bool> MaterialFieldDefinition { get { return this.GetFilter(materialFieldDefinition); } set { this.SetFilter(ref materialFieldDefinition, value); } }
        /// <summary>
        /// Gets or sets the predicate that specifies items that will not be replicated.
        /// </summary>
        public Func<MaterialCostSourceFieldDefinition, bool> MaterialCostSourceFieldDefinition { get { return this.GetFilter(materialCostSourceFieldDefinition); } set { this.SetFilter(ref materialCostSourceFieldDefinition, value); } }
        /// <summary>
        /// Gets or sets the predicate that specifies items that will not be replicated.
        /// </summary>
        public Func<VendorFieldDefinition, bool> VendorFieldDefinition { get { return this.GetFilter(vendorFieldDefinition); } set { this.SetFilter(ref vendorFieldDefinition, value); } }
        /// <summary>
        /// The constructor stores the default directly instead of going through the DefaultValue
        /// setter. Replicator is still null at this point, so the executing check would do nothing
        /// anyway. Being internal, it lets only this assembly create filter sets. Outside callers
        /// can only adjust a set handed to them.
        /// </summary>
        internal LibraryReplicationFilterSet(bool defaultValue) { this.defaultValue = defaultValue; }
        /// <summary>
        /// Assigning this links the filter set to a running copy. Every setter on this class
        /// consults it before changing anything. Leaving it null disables the guard entirely.
        /// </summary>
        internal LibraryReplicator Replicator { get; set; }
        /// <summary>
        /// Gets or sets whether replication filtering is active.
        /// </summary>
        public bool Enabled
        {
            get { return enabled; }
            // The check comes before the assignment, so if it throws, Enabled keeps its previous
            // value and no half-applied change is left behind.
            set { EnsureNotExecuting(); enabled = value; }
        }
        /// <summary>
        /// Gets or sets the default value to use for filters that have not been explicitly provided a value.
        /// </summary>
        public bool DefaultValue
        {
            get { return defaultValue; }
            // The check comes before the assignment here too. This matters more than for Enabled,
            // because this one value decides the result of every filter that was never explicitly
            // set.
            set { EnsureNotExecuting(); defaultValue = value; }
        }
        /// <summary>
        /// An unset filter is still null here, and the getter then returns Filters&lt;T&gt;.Any
        /// when DefaultValue is true and Filters&lt;T&gt;.None when it is false. The choice is made
        /// on every read, not when the field is stored. Changing DefaultValue therefore changes
        /// every filter that was never assigned, but leaves explicitly assigned filters untouched.
        /// A caller that reads a property never gets null back, so replication code can call the
        /// predicate without a null check.
        /// </summary>
        private Func<T, bool> GetFilter<T>(Func<T, bool> source) { return source == null ? (DefaultValue ? VALNOTEC.Core.Filters<T>.Any : VALNOTEC.Core.Filters<T>.None) : source; }
        /// <summary>
        /// The executing check runs before the null check, so assigning during a copy fails on the
        /// executing rule even when the value is null. Null is rejected rather than stored. Once a
        /// filter has been assigned, it can never go back to following DefaultValue through this
        /// setter. Only the constructor's initial null state means "use the default".
        /// </summary>
        private void SetFilter<T>(ref Func<T, bool> filter, Func<T, bool> value) { EnsureNotExecuting(); if (value == null) throw new ArgumentNullException(nameof(value)); filter = value; }
        /// <summary>
        /// With no Replicator attached there is nothing to check against, so every setting can be
        /// changed freely. The lock applies only after a replicator has been assigned, and only as
        /// far as that replicator's own EnsureNotExecuting enforces it.
        /// </summary>
        private void EnsureNotExecuting() { if (Replicator != null) Replicator.EnsureNotExecuting(); }
    }
}
