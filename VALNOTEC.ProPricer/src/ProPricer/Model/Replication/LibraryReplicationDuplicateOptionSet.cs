/*
 * Keeps a settable callback slot for each replicated library entity type: a
 * DuplicateOptionCallback for every type, a NamePromptCallback for most of them, and one
 * ExchangeRateCallback for currency. Each property has a plain getter over a private field and a
 * setter that passes the field by ref to one of three SetValue overloads. Each overload first
 * calls EnsureNotExecuting, then refuses null, then stores the value. EnsureNotExecuting forwards
 * to the LibraryReplicator in Replicator when one is attached; with none attached, only the null
 * rule applies. Instances come only from the internal constructor, which leaves every slot null,
 * so an unassigned slot reads back as null.
 */
namespace VALNOTEC.ProPricer.Model.Replication
{
    using System;

    /// <summary>
    /// Sealed, and constructible only through the internal constructor. Code outside the assembly
    /// can assign callbacks on an instance it is handed, but it cannot create or subclass one.
    /// </summary>
    public sealed class LibraryReplicationDuplicateOptionSet
    {
        /// <summary>
        /// Backing fields start null. Every property setter rejects null, so once a slot is
        /// assigned through its property it can be replaced by another delegate but not cleared
        /// back to null.
        /// </summary>
        private DuplicateOptionCallback<AccountingCalendar> accountingCalendar;
        /// <summary>
        /// A duplicate slot and its name-prompt slot are separate fields, so a type can have one
        /// assigned while the other stays null.
        /// </summary>
        private NamePromptCallback<AccountingCalendar> accountingCalendarNamePrompt;
        private DuplicateOptionCallback<BOETextTemplate> bOETextTemplate;
        private NamePromptCallback<BOETextTemplate> bOETextTemplateNamePrompt;
        private DuplicateOptionCallback<BurdenPool> burdenPool;
        private NamePromptCallback<BurdenPool> burdenPoolNamePrompt;
        private DuplicateOptionCallback<Curve> curve;
        private NamePromptCallback<Curve> curveNamePrompt;
        private DuplicateOptionCallback<Factor> factor;
        private NamePromptCallback<Factor> factorNamePrompt;
        private DuplicateOptionCallback<MaterialSelection> materialSelection;
        private NamePromptCallback<MaterialSelection> materialSelectionNamePrompt;
        private DuplicateOptionCallback<RateBand> rateBand;
        private NamePromptCallback<RateBand> rateBandNamePrompt;
        private DuplicateOptionCallback<Resource> resource;
        private NamePromptCallback<Resource> resourceNamePrompt;
        private DuplicateOptionCallback<ResourceClass> resourceClass;
        private NamePromptCallback<ResourceClass> resourceClassNamePrompt;
        private DuplicateOptionCallback<ResourceFieldDefinition> resourceFieldDefinition;
        private NamePromptCallback<ResourceFieldDefinition> resourceFieldDefinitionNamePrompt;
        private DuplicateOptionCallback<ResourceGroup> resourceGroup;
        private NamePromptCallback<ResourceGroup> resourceGroupNamePrompt;
        private DuplicateOptionCallback<ResourceSet> resourceSet;
        private NamePromptCallback<ResourceSet> resourceSetNamePrompt;
        private DuplicateOptionCallback<SmallBusinessCode> smallBusinessCode;
        private NamePromptCallback<SmallBusinessCode> smallBusinessCodeNamePrompt;
        private DuplicateOptionCallback<SOWTextTemplate> sOWTextTemplate;
        private NamePromptCallback<SOWTextTemplate> sOWTextTemplateNamePrompt;
        private DuplicateOptionCallback<TravelExpenseDefinition> travelExpenseDefinition;
        private NamePromptCallback<TravelExpenseDefinition> travelExpenseDefinitionNamePrompt;
        private DuplicateOptionCallback<Travel> travel;
        private NamePromptCallback<Travel> travelNamePrompt;
        private DuplicateOptionCallback<WorkSchedule> workSchedule;
        private NamePromptCallback<WorkSchedule> workScheduleNamePrompt;

        /// <summary>
        /// In the rate-table group, most element types get only a duplicate slot.
        /// EscalationRateTableElement and ScheduledRateTableElement are the exceptions and also
        /// carry a name prompt. AssetTable and TitleTable have no element counterpart at all.
        /// </summary>
        private DuplicateOptionCallback<Algorithm> algorithm;
        private NamePromptCallback<Algorithm> algorithmNamePrompt;
        private DuplicateOptionCallback<AssetTable> assetTable;
        private NamePromptCallback<AssetTable> assetTableNamePrompt;
        private DuplicateOptionCallback<BandRateTable> bandRateTable;
        private NamePromptCallback<BandRateTable> bandRateTableNamePrompt;
        /// <summary>
        /// No name-prompt field exists for BandRateTableElement, so the class has no
        /// BandRateTableElementNamePrompt property either.
        /// </summary>
        private DuplicateOptionCallback<BandRateTableElement> bandRateTableElement;
        private DuplicateOptionCallback<BurdenRateTable> burdenRateTable;
        private NamePromptCallback<BurdenRateTable> burdenRateTableNamePrompt;
        private DuplicateOptionCallback<BurdenRateTableElement> burdenRateTableElement;
        private DuplicateOptionCallback<CompositeRateTable> compositeRateTable;
        private NamePromptCallback<CompositeRateTable> compositeRateTableNamePrompt;
        private DuplicateOptionCallback<CompositeRateTableElement> compositeRateTableElement;
        private DuplicateOptionCallback<DirectRateTable> directRateTable;
        private NamePromptCallback<DirectRateTable> directRateTableNamePrompt;
        private DuplicateOptionCallback<DirectRateTableElement> directRateTableElement;
        private DuplicateOptionCallback<EscalationRateTable> escalationRateTable;
        private NamePromptCallback<EscalationRateTable> escalationRateTableNamePrompt;
        private DuplicateOptionCallback<EscalationRateTableElement> escalationRateTableElement;
        /// <summary>
        /// This is one of the two element types with its own name-prompt slot;
        /// scheduledRateTableElementNamePrompt is the other.
        /// </summary>
        private NamePromptCallback<EscalationRateTableElement> escalationRateTableElementNamePrompt;
        private DuplicateOptionCallback<ExchangeRateTable> exchangeRateTable;
        private NamePromptCallback<ExchangeRateTable> exchangeRateTableNamePrompt;
        private DuplicateOptionCallback<ExchangeRateTableElement> exchangeRateTableElement;
        private DuplicateOptionCallback<FactorRateTable> factorRateTable;
        private NamePromptCallback<FactorRateTable> factorRateTableNamePrompt;
        private DuplicateOptionCallback<FactorRateTableElement> factorRateTableElement;
        private DuplicateOptionCallback<ScheduledRateTable> scheduledRateTable;
        private NamePromptCallback<ScheduledRateTable> scheduledRateTableNamePrompt;
        private DuplicateOptionCallback<ScheduledRateTableElement> scheduledRateTableElement;
        private NamePromptCallback<ScheduledRateTableElement> scheduledRateTableElementNamePrompt;
        private DuplicateOptionCallback<TravelRateTable> travelRateTable;
        private NamePromptCallback<TravelRateTable> travelRateTableNamePrompt;
        private DuplicateOptionCallback<TravelRateTableElement> travelRateTableElement;
        private DuplicateOptionCallback<TitleTable> titleTable;
        private NamePromptCallback<TitleTable> titleTableNamePrompt;
        private DuplicateOptionCallback<TMRateTable> tMRateTable;
        private NamePromptCallback<TMRateTable> tMRateTableNamePrompt;
        private DuplicateOptionCallback<TMRateTableElement> tMRateTableElement;
        private DuplicateOptionCallback<WorkScheduleTable> workScheduleTable;
        private NamePromptCallback<WorkScheduleTable> workScheduleTableNamePrompt;
        private DuplicateOptionCallback<WorkScheduleTableElement> workScheduleTableElement;
        private DuplicateOptionCallback<CerTable> cerTable;
        private NamePromptCallback<CerTable> cerTableNamePrompt;
        private DuplicateOptionCallback<CerTableElement> cerTableElement;
        private DuplicateOptionCallback<ResourceSetTable> resourceSetTable;
        private NamePromptCallback<ResourceSetTable> resourceSetTableNamePrompt;
        private DuplicateOptionCallback<ResourceSetTableElement> resourceSetTableElement;

        /// <summary>
        /// In the product-structure group, every type has both a duplicate slot and a name-prompt
        /// slot.
        /// </summary>
        private DuplicateOptionCallback<Product> product;
        private NamePromptCallback<Product> productNamePrompt;
        private DuplicateOptionCallback<Assembly> assembly;
        private NamePromptCallback<Assembly> assemblyNamePrompt;
        private DuplicateOptionCallback<Part> part;
        private NamePromptCallback<Part> partNamePrompt;
        private DuplicateOptionCallback<Quote> quote;
        private NamePromptCallback<Quote> quoteNamePrompt;
        private DuplicateOptionCallback<PurchaseOrder> purchaseOrder;
        private NamePromptCallback<PurchaseOrder> purchaseOrderNamePrompt;
        private DuplicateOptionCallback<OtherCost> otherCost;
        private NamePromptCallback<OtherCost> otherCostNamePrompt;

        /// <summary>
        /// Vendor and the three field-definition types each get a full pair of slots, like the
        /// product group.
        /// </summary>
        private DuplicateOptionCallback<Vendor> vendor;
        private NamePromptCallback<Vendor> vendorNamePrompt;
        private DuplicateOptionCallback<MaterialFieldDefinition> materialFieldDefinition;
        private NamePromptCallback<MaterialFieldDefinition> materialFieldDefinitionNamePrompt;
        private DuplicateOptionCallback<MaterialCostSourceFieldDefinition> materialCostSourceFieldDefinition;
        private NamePromptCallback<MaterialCostSourceFieldDefinition> materialCostSourceFieldDefinitionNamePrompt;
        private DuplicateOptionCallback<VendorFieldDefinition> vendorFieldDefinition;
        private NamePromptCallback<VendorFieldDefinition> vendorFieldDefinitionNamePrompt;

        /// <summary>
        /// The getter performs no check, so the slot can be read at any time, including while a
        /// replicator is running. It yields null until a value has been assigned.
        /// </summary>
        public DuplicateOptionCallback<AccountingCalendar> AccountingCalendar
        {
            get
            {
                return this.accountingCalendar;
            }

            set
            {
                // With no Replicator attached: EnsureNotExecuting returns at once, a non-null
                // value passes the null check and is stored in accountingCalendar. Assigning null
                // afterwards throws ArgumentNullException, and the earlier callback stays in
                // place.
                this.SetValue<AccountingCalendar>(ref this.accountingCalendar, value);
            }
        }

        /// <summary>
        /// This slot is independent of AccountingCalendar. Setting one never fills the other, so a
        /// caller that wants both must assign both.
        /// </summary>
        public NamePromptCallback<AccountingCalendar> AccountingCalendarNamePrompt
        {
            get
            {
                return this.accountingCalendarNamePrompt;
            }

            set
            {
                // The explicit type argument names the entity, while the ref field's delegate type
                // selects the NamePromptCallback overload. A type argument that differed from the
                // field's entity type would not compile.
                this.SetValue<AccountingCalendar>(ref this.accountingCalendarNamePrompt, value);
            }
        }

        /// <summary>
        /// Same pattern as every other slot: an unchecked read and a checked write through
        /// SetValue.
        /// </summary>
        public DuplicateOptionCallback<BOETextTemplate> BOETextTemplate
        {
            get
            {
                return this.bOETextTemplate;
            }

            set
            {
                // The replicator check runs before the null check. So if the attached replicator's
                // EnsureNotExecuting throws, that exception is what the caller sees, even when
                // value is null.
                this.SetValue<BOETextTemplate>(ref this.bOETextTemplate, value);
            }
        }

        /// <summary>
        /// SetValue has no equality shortcut, so assigning the delegate already held still runs
        /// both checks and can still fail.
        /// </summary>
        public NamePromptCallback<BOETextTemplate> BOETextTemplateNamePrompt
        {
            get
            {
                return this.bOETextTemplateNamePrompt;
            }

            set
            {
                this.SetValue<BOETextTemplate>(ref this.bOETextTemplateNamePrompt, value);
            }
        }

        /// <summary>
        /// The getter hands back the delegate reference exactly as it was assigned, without
        /// wrapping it.
        /// </summary>
        public DuplicateOptionCallback<BurdenPool> BurdenPool
        {
            get
            {
                return this.burdenPool;
            }

            set
            {
                this.SetValue<BurdenPool>(ref this.burdenPool, value);
            }
        }

        /// <summary>
        /// Because null is rejected, a BurdenPool name prompt, once set, can be swapped for another
        /// delegate but not removed through this property.
        /// </summary>
        public NamePromptCallback<BurdenPool> BurdenPoolNamePrompt
        {
            get
            {
                return this.burdenPoolNamePrompt;
            }

            set
            {
                this.SetValue<BurdenPool>(ref this.burdenPoolNamePrompt, value);
            }
        }

        /// <summary>
        /// Curve has both a duplicate slot and a name-prompt slot, as does every type in the first
        /// field group.
        /// </summary>
        public DuplicateOptionCallback<Curve> Curve
        {
            get
            {
                return this.curve;
            }

            set
            {
                this.SetValue<Curve>(ref this.curve, value);
            }
        }

        public NamePromptCallback<Curve> CurveNamePrompt
        {
            get
            {
                return this.curveNamePrompt;
            }

            set
            {
                this.SetValue<Curve>(ref this.curveNamePrompt, value);
            }
        }

        /// <summary>
        /// Factor and FactorRateTable are unrelated slots with different delegate type arguments;
        /// assigning one has no effect on the other.
        /// </summary>
        public DuplicateOptionCallback<Factor> Factor
        {
            get
            {
                return this.factor;
            }

            set
            {
                this.SetValue<Factor>(ref this.factor, value);
            }
        }

        public NamePromptCallback<Factor> FactorNamePrompt
        {
            get
            {
                return this.factorNamePrompt;
            }

            set
            {
                this.SetValue<Factor>(ref this.factorNamePrompt, value);
            }
        }

        /// <summary>
        /// MaterialSelection sits with the first group of types rather than with the material field
        /// definitions near the end; each must be assigned on its own.
        /// </summary>
        public DuplicateOptionCallback<MaterialSelection> MaterialSelection
        {
            get
            {
                return this.materialSelection;
            }

            set
            {
                this.SetValue<MaterialSelection>(ref this.materialSelection, value);
            }
        }

        public NamePromptCallback<MaterialSelection> MaterialSelectionNamePrompt
        {
            get
            {
                return this.materialSelectionNamePrompt;
            }

            set
            {
                this.SetValue<MaterialSelection>(ref this.materialSelectionNamePrompt, value);
            }
        }

        /// <summary>
        /// RateBand is a separate slot from BandRateTable and BandRateTableElement; each carries
        /// its own callback.
        /// </summary>
        public DuplicateOptionCallback<RateBand> RateBand
        {
            get
            {
                return this.rateBand;
            }

            set
            {
                this.SetValue<RateBand>(ref this.rateBand, value);
            }
        }

        public NamePromptCallback<RateBand> RateBandNamePrompt
        {
            get
            {
                return this.rateBandNamePrompt;
            }

            set
            {
                this.SetValue<RateBand>(ref this.rateBandNamePrompt, value);
            }
        }

        /// <summary>
        /// Resource, ResourceClass, ResourceFieldDefinition, ResourceGroup and ResourceSet each own
        /// a separate pair of slots, and no callback is shared among them.
        /// </summary>
        public DuplicateOptionCallback<Resource> Resource
        {
            get
            {
                return this.resource;
            }

            set
            {
                this.SetValue<Resource>(ref this.resource, value);
            }
        }

        public NamePromptCallback<Resource> ResourceNamePrompt
        {
            get
            {
                return this.resourceNamePrompt;
            }

            set
            {
                this.SetValue<Resource>(ref this.resourceNamePrompt, value);
            }
        }

        /// <summary>
        /// A failed set leaves resourceClass unchanged, because the field is only written after
        /// both checks pass.
        /// </summary>
        public DuplicateOptionCallback<ResourceClass> ResourceClass
        {
            get
            {
                return this.resourceClass;
            }

            set
            {
                this.SetValue<ResourceClass>(ref this.resourceClass, value);
            }
        }

        public NamePromptCallback<ResourceClass> ResourceClassNamePrompt
        {
            get
            {
                return this.resourceClassNamePrompt;
            }

            set
            {
                this.SetValue<ResourceClass>(ref this.resourceClassNamePrompt, value);
            }
        }

        /// <summary>
        /// Reading this property while the replicator is running is not guarded; only writes go
        /// through EnsureNotExecuting.
        /// </summary>
        public DuplicateOptionCallback<ResourceFieldDefinition> ResourceFieldDefinition
        {
            get
            {
                return this.resourceFieldDefinition;
            }

            set
            {
                this.SetValue<ResourceFieldDefinition>(ref this.resourceFieldDefinition, value);
            }
        }

        public NamePromptCallback<ResourceFieldDefinition> ResourceFieldDefinitionNamePrompt
        {
            get
            {
                return this.resourceFieldDefinitionNamePrompt;
            }

            set
            {
                this.SetValue<ResourceFieldDefinition>(ref this.resourceFieldDefinitionNamePrompt, value);
            }
        }

        /// <summary>
        /// The explicit type argument ResourceGroup in the setter must match the field's entity
        /// type, or the SetValue call would not compile.
        /// </summary>
        public DuplicateOptionCallback<ResourceGroup> ResourceGroup
        {
            get
            {
                return this.resourceGroup;
            }

            set
            {
                this.SetValue<ResourceGroup>(ref this.resourceGroup, value);
            }
        }

        public NamePromptCallback<ResourceGroup> ResourceGroupNamePrompt
        {
            get
            {
                return this.resourceGroupNamePrompt;
            }

            set
            {
                this.SetValue<ResourceGroup>(ref this.resourceGroupNamePrompt, value);
            }
        }

        /// <summary>
        /// This slot is distinct from ResourceSetTable and ResourceSetTableElement further down;
        /// each of the three must be assigned separately.
        /// </summary>
        public DuplicateOptionCallback<ResourceSet> ResourceSet
        {
            get
            {
                return this.resourceSet;
            }

            set
            {
                this.SetValue<ResourceSet>(ref this.resourceSet, value);
            }
        }

        public NamePromptCallback<ResourceSet> ResourceSetNamePrompt
        {
            get
            {
                return this.resourceSetNamePrompt;
            }

            set
            {
                this.SetValue<ResourceSet>(ref this.resourceSetNamePrompt, value);
            }
        }

        /// <summary>
        /// The getter returns null until SmallBusinessCode is assigned, since the constructor sets
        /// nothing.
        /// </summary>
        public DuplicateOptionCallback<SmallBusinessCode> SmallBusinessCode
        {
            get
            {
                return this.smallBusinessCode;
            }

            set
            {
                this.SetValue<SmallBusinessCode>(ref this.smallBusinessCode, value);
            }
        }

        public NamePromptCallback<SmallBusinessCode> SmallBusinessCodeNamePrompt
        {
            get
            {
                return this.smallBusinessCodeNamePrompt;
            }

            set
            {
                this.SetValue<SmallBusinessCode>(ref this.smallBusinessCodeNamePrompt, value);
            }
        }

        /// <summary>
        /// SOWTextTemplate and BOETextTemplate are parallel but independent slots; configuring one
        /// text-template type leaves the other null.
        /// </summary>
        public DuplicateOptionCallback<SOWTextTemplate> SOWTextTemplate
        {
            get
            {
                return this.sOWTextTemplate;
            }

            set
            {
                this.SetValue<SOWTextTemplate>(ref this.sOWTextTemplate, value);
            }
        }

        public NamePromptCallback<SOWTextTemplate> SOWTextTemplateNamePrompt
        {
            get
            {
                return this.sOWTextTemplateNamePrompt;
            }

            set
            {
                this.SetValue<SOWTextTemplate>(ref this.sOWTextTemplateNamePrompt, value);
            }
        }

        /// <summary>
        /// Four travel-related types have their own duplicate slots: TravelExpenseDefinition,
        /// Travel, TravelRateTable and TravelRateTableElement. All but the element type also have a
        /// name prompt.
        /// </summary>
        public DuplicateOptionCallback<TravelExpenseDefinition> TravelExpenseDefinition
        {
            get
            {
                return this.travelExpenseDefinition;
            }

            set
            {
                this.SetValue<TravelExpenseDefinition>(ref this.travelExpenseDefinition, value);
            }
        }

        public NamePromptCallback<TravelExpenseDefinition> TravelExpenseDefinitionNamePrompt
        {
            get
            {
                return this.travelExpenseDefinitionNamePrompt;
            }

            set
            {
                this.SetValue<TravelExpenseDefinition>(ref this.travelExpenseDefinitionNamePrompt, value);
            }
        }

        /// <summary>
        /// The setter goes through the same checks as every other slot, so it throws
        /// ArgumentNullException for a null value.
        /// </summary>
        public DuplicateOptionCallback<Travel> Travel
        {
            get
            {
                return this.travel;
            }

            set
            {
                this.SetValue<Travel>(ref this.travel, value);
            }
        }

        public NamePromptCallback<Travel> TravelNamePrompt
        {
            get
            {
                return this.travelNamePrompt;
            }

            set
            {
                this.SetValue<Travel>(ref this.travelNamePrompt, value);
            }
        }

        /// <summary>
        /// WorkSchedule, WorkScheduleTable and WorkScheduleTableElement are three separate slots,
        /// and each needs its own assignment.
        /// </summary>
        public DuplicateOptionCallback<WorkSchedule> WorkSchedule
        {
            get
            {
                return this.workSchedule;
            }

            set
            {
                this.SetValue<WorkSchedule>(ref this.workSchedule, value);
            }
        }

        public NamePromptCallback<WorkSchedule> WorkScheduleNamePrompt
        {
            get
            {
                return this.workScheduleNamePrompt;
            }

            set
            {
                this.SetValue<WorkSchedule>(ref this.workScheduleNamePrompt, value);
            }
        }

        /// <summary>
        /// This is the first slot of the table group. Algorithm has no element counterpart here, so
        /// it needs only this pair.
        /// </summary>
        public DuplicateOptionCallback<Algorithm> Algorithm
        {
            get
            {
                return this.algorithm;
            }

            set
            {
                this.SetValue<Algorithm>(ref this.algorithm, value);
            }
        }

        public NamePromptCallback<Algorithm> AlgorithmNamePrompt
        {
            get
            {
                return this.algorithmNamePrompt;
            }

            set
            {
                this.SetValue<Algorithm>(ref this.algorithmNamePrompt, value);
            }
        }

        /// <summary>
        /// Like Algorithm, AssetTable has a duplicate slot and a name prompt but no element slot.
        /// </summary>
        public DuplicateOptionCallback<AssetTable> AssetTable
        {
            get
            {
                return this.assetTable;
            }

            set
            {
                this.SetValue<AssetTable>(ref this.assetTable, value);
            }
        }

        public NamePromptCallback<AssetTable> AssetTableNamePrompt
        {
            get
            {
                return this.assetTableNamePrompt;
            }

            set
            {
                this.SetValue<AssetTable>(ref this.assetTableNamePrompt, value);
            }
        }

        /// <summary>
        /// The table slot and the BandRateTableElement slot are independent; assigning this one
        /// leaves the element slot null.
        /// </summary>
        public DuplicateOptionCallback<BandRateTable> BandRateTable
        {
            get
            {
                return this.bandRateTable;
            }

            set
            {
                this.SetValue<BandRateTable>(ref this.bandRateTable, value);
            }
        }

        public NamePromptCallback<BandRateTable> BandRateTableNamePrompt
        {
            get
            {
                return this.bandRateTableNamePrompt;
            }

            set
            {
                this.SetValue<BandRateTable>(ref this.bandRateTableNamePrompt, value);
            }
        }

        /// <summary>
        /// This element type is exposed only as a DuplicateOptionCallback, with no name-prompt
        /// counterpart.
        /// </summary>
        public DuplicateOptionCallback<BandRateTableElement> BandRateTableElement
        {
            get
            {
                return this.bandRateTableElement;
            }

            set
            {
                this.SetValue<BandRateTableElement>(ref this.bandRateTableElement, value);
            }
        }

        /// <summary>
        /// BurdenRateTable is a separate slot from BurdenPool, even though both concern burdens.
        /// </summary>
        public DuplicateOptionCallback<BurdenRateTable> BurdenRateTable
        {
            get
            {
                return this.burdenRateTable;
            }

            set
            {
                this.SetValue<BurdenRateTable>(ref this.burdenRateTable, value);
            }
        }

        public NamePromptCallback<BurdenRateTable> BurdenRateTableNamePrompt
        {
            get
            {
                return this.burdenRateTableNamePrompt;
            }

            set
            {
                this.SetValue<BurdenRateTable>(ref this.burdenRateTableNamePrompt, value);
            }
        }

        /// <summary>
        /// Another element slot with only a duplicate callback; its table has both kinds.
        /// </summary>
        public DuplicateOptionCallback<BurdenRateTableElement> BurdenRateTableElement
        {
            get
            {
                return this.burdenRateTableElement;
            }

            set
            {
                this.SetValue<BurdenRateTableElement>(ref this.burdenRateTableElement, value);
            }
        }

        /// <summary>
        /// CompositeRateTable follows the table pattern: a duplicate slot plus a name prompt for
        /// the table, and a duplicate-only slot for its element.
        /// </summary>
        public DuplicateOptionCallback<CompositeRateTable> CompositeRateTable
        {
            get
            {
                return this.compositeRateTable;
            }

            set
            {
                this.SetValue<CompositeRateTable>(ref this.compositeRateTable, value);
            }
        }

        public NamePromptCallback<CompositeRateTable> CompositeRateTableNamePrompt
        {
            get
            {
                return this.compositeRateTableNamePrompt;
            }

            set
            {
                this.SetValue<CompositeRateTable>(ref this.compositeRateTableNamePrompt, value);
            }
        }

        /// <summary>
        /// Writes to this element slot are blocked in the same way as table writes whenever the
        /// replicator check blocks them.
        /// </summary>
        public DuplicateOptionCallback<CompositeRateTableElement> CompositeRateTableElement
        {
            get
            {
                return this.compositeRateTableElement;
            }

            set
            {
                this.SetValue<CompositeRateTableElement>(ref this.compositeRateTableElement, value);
            }
        }

        /// <summary>
        /// The direct-rate pair follows the same table-and-element layout as the other rate tables.
        /// </summary>
        public DuplicateOptionCallback<DirectRateTable> DirectRateTable
        {
            get
            {
                return this.directRateTable;
            }

            set
            {
                this.SetValue<DirectRateTable>(ref this.directRateTable, value);
            }
        }

        public NamePromptCallback<DirectRateTable> DirectRateTableNamePrompt
        {
            get
            {
                return this.directRateTableNamePrompt;
            }

            set
            {
                this.SetValue<DirectRateTable>(ref this.directRateTableNamePrompt, value);
            }
        }

        public DuplicateOptionCallback<DirectRateTableElement> DirectRateTableElement
        {
            get
            {
                return this.directRateTableElement;
            }

            set
            {
                this.SetValue<DirectRateTableElement>(ref this.directRateTableElement, value);
            }
        }

        /// <summary>
        /// EscalationRateTable keeps the usual table pair; its element type differs from most by
        /// also having a name prompt.
        /// </summary>
        public DuplicateOptionCallback<EscalationRateTable> EscalationRateTable
        {
            get
            {
                return this.escalationRateTable;
            }

            set
            {
                this.SetValue<EscalationRateTable>(ref this.escalationRateTable, value);
            }
        }

        public NamePromptCallback<EscalationRateTable> EscalationRateTableNamePrompt
        {
            get
            {
                return this.escalationRateTableNamePrompt;
            }

            set
            {
                this.SetValue<EscalationRateTable>(ref this.escalationRateTableNamePrompt, value);
            }
        }

        /// <summary>
        /// This is one of only two element types that also carry a name prompt; the other is
        /// ScheduledRateTableElement.
        /// </summary>
        public DuplicateOptionCallback<EscalationRateTableElement> EscalationRateTableElement
        {
            get
            {
                return this.escalationRateTableElement;
            }

            set
            {
                this.SetValue<EscalationRateTableElement>(ref this.escalationRateTableElement, value);
            }
        }

        /// <summary>
        /// The ref field here is a NamePromptCallback, so the NamePromptCallback overload of
        /// SetValue is chosen even though the type argument is the element type.
        /// </summary>
        public NamePromptCallback<EscalationRateTableElement> EscalationRateTableElementNamePrompt
        {
            get
            {
                return this.escalationRateTableElementNamePrompt;
            }

            set
            {
                this.SetValue<EscalationRateTableElement>(ref this.escalationRateTableElementNamePrompt, value);
            }
        }

        /// <summary>
        /// This slot has no connection to CurrencyExchangeRate near the end of the class, which
        /// uses a separate, non-generic ExchangeRateCallback.
        /// </summary>
        public DuplicateOptionCallback<ExchangeRateTable> ExchangeRateTable
        {
            get
            {
                return this.exchangeRateTable;
            }

            set
            {
                this.SetValue<ExchangeRateTable>(ref this.exchangeRateTable, value);
            }
        }

        public NamePromptCallback<ExchangeRateTable> ExchangeRateTableNamePrompt
        {
            get
            {
                return this.exchangeRateTableNamePrompt;
            }

            set
            {
                this.SetValue<ExchangeRateTable>(ref this.exchangeRateTableNamePrompt, value);
            }
        }

        /// <summary>
        /// The exchange-rate element has only a duplicate slot, unlike its table.
        /// </summary>
        public DuplicateOptionCallback<ExchangeRateTableElement> ExchangeRateTableElement
        {
            get
            {
                return this.exchangeRateTableElement;
            }

            set
            {
                this.SetValue<ExchangeRateTableElement>(ref this.exchangeRateTableElement, value);
            }
        }

        /// <summary>
        /// The factor-rate pair follows the standard table layout: a table with two slots and an
        /// element with one.
        /// </summary>
        public DuplicateOptionCallback<FactorRateTable> FactorRateTable
        {
            get
            {
                return this.factorRateTable;
            }

            set
            {
                this.SetValue<FactorRateTable>(ref this.factorRateTable, value);
            }
        }

        public NamePromptCallback<FactorRateTable> FactorRateTableNamePrompt
        {
            get
            {
                return this.factorRateTableNamePrompt;
            }

            set
            {
                this.SetValue<FactorRateTable>(ref this.factorRateTableNamePrompt, value);
            }
        }

        public DuplicateOptionCallback<FactorRateTableElement> FactorRateTableElement
        {
            get
            {
                return this.factorRateTableElement;
            }

            set
            {
                this.SetValue<FactorRateTableElement>(ref this.factorRateTableElement, value);
            }
        }

        /// <summary>
        /// ScheduledRateTable pairs with an element type that, like the escalation element, also
        /// has a name prompt.
        /// </summary>
        public DuplicateOptionCallback<ScheduledRateTable> ScheduledRateTable
        {
            get
            {
                return this.scheduledRateTable;
            }

            set
            {
                this.SetValue<ScheduledRateTable>(ref this.scheduledRateTable, value);
            }
        }

        public NamePromptCallback<ScheduledRateTable> ScheduledRateTableNamePrompt
        {
            get
            {
                return this.scheduledRateTableNamePrompt;
            }

            set
            {
                this.SetValue<ScheduledRateTable>(ref this.scheduledRateTableNamePrompt, value);
            }
        }

        public DuplicateOptionCallback<ScheduledRateTableElement> ScheduledRateTableElement
        {
            get
            {
                return this.scheduledRateTableElement;
            }

            set
            {
                this.SetValue<ScheduledRateTableElement>(ref this.scheduledRateTableElement, value);
            }
        }

        /// <summary>
        /// The setter passes the NamePromptCallback field, selecting the second SetValue overload
        /// with ScheduledRateTableElement as TEntity.
        /// </summary>
        public NamePromptCallback<ScheduledRateTableElement> ScheduledRateTableElementNamePrompt
        {
            get
            {
                return this.scheduledRateTableElementNamePrompt;
            }

            set
            {
                this.SetValue<ScheduledRateTableElement>(ref this.scheduledRateTableElementNamePrompt, value);
            }
        }

        /// <summary>
        /// TravelRateTable is independent of Travel and TravelExpenseDefinition; each must be
        /// configured on its own.
        /// </summary>
        public DuplicateOptionCallback<TravelRateTable> TravelRateTable
        {
            get
            {
                return this.travelRateTable;
            }

            set
            {
                this.SetValue<TravelRateTable>(ref this.travelRateTable, value);
            }
        }

        public NamePromptCallback<TravelRateTable> TravelRateTableNamePrompt
        {
            get
            {
                return this.travelRateTableNamePrompt;
            }

            set
            {
                this.SetValue<TravelRateTable>(ref this.travelRateTableNamePrompt, value);
            }
        }

        public DuplicateOptionCallback<TravelRateTableElement> TravelRateTableElement
        {
            get
            {
                return this.travelRateTableElement;
            }

            set
            {
                this.SetValue<TravelRateTableElement>(ref this.travelRateTableElement, value);
            }
        }

        /// <summary>
        /// TitleTable has no element slot in this class, so the two properties here are all there
        /// is for it.
        /// </summary>
        public DuplicateOptionCallback<TitleTable> TitleTable
        {
            get
            {
                return this.titleTable;
            }

            set
            {
                this.SetValue<TitleTable>(ref this.titleTable, value);
            }
        }

        public NamePromptCallback<TitleTable> TitleTableNamePrompt
        {
            get
            {
                return this.titleTableNamePrompt;
            }

            set
            {
                this.SetValue<TitleTable>(ref this.titleTableNamePrompt, value);
            }
        }

        /// <summary>
        /// The time-and-material rate pair follows the usual table layout.
        /// </summary>
        public DuplicateOptionCallback<TMRateTable> TMRateTable
        {
            get
            {
                return this.tMRateTable;
            }

            set
            {
                this.SetValue<TMRateTable>(ref this.tMRateTable, value);
            }
        }

        public NamePromptCallback<TMRateTable> TMRateTableNamePrompt
        {
            get
            {
                return this.tMRateTableNamePrompt;
            }

            set
            {
                this.SetValue<TMRateTable>(ref this.tMRateTableNamePrompt, value);
            }
        }

        public DuplicateOptionCallback<TMRateTableElement> TMRateTableElement
        {
            get
            {
                return this.tMRateTableElement;
            }

            set
            {
                this.SetValue<TMRateTableElement>(ref this.tMRateTableElement, value);
            }
        }

        /// <summary>
        /// WorkScheduleTable is separate from the WorkSchedule slot in the first group.
        /// </summary>
        public DuplicateOptionCallback<WorkScheduleTable> WorkScheduleTable
        {
            get
            {
                return this.workScheduleTable;
            }

            set
            {
                this.SetValue<WorkScheduleTable>(ref this.workScheduleTable, value);
            }
        }

        public NamePromptCallback<WorkScheduleTable> WorkScheduleTableNamePrompt
        {
            get
            {
                return this.workScheduleTableNamePrompt;
            }

            set
            {
                this.SetValue<WorkScheduleTable>(ref this.workScheduleTableNamePrompt, value);
            }
        }

        public DuplicateOptionCallback<WorkScheduleTableElement> WorkScheduleTableElement
        {
            get
            {
                return this.workScheduleTableElement;
            }

            set
            {
                this.SetValue<WorkScheduleTableElement>(ref this.workScheduleTableElement, value);
            }
        }

        /// <summary>
        /// The CER pair follows the same table and element pattern: two slots for the table and one
        /// for its element.
        /// </summary>
        public DuplicateOptionCallback<CerTable> CerTable
        {
            get
            {
                return this.cerTable;
            }

            set
            {
                this.SetValue<CerTable>(ref this.cerTable, value);
            }
        }

        public NamePromptCallback<CerTable> CerTableNamePrompt
        {
            get
            {
                return this.cerTableNamePrompt;
            }

            set
            {
                this.SetValue<CerTable>(ref this.cerTableNamePrompt, value);
            }
        }

        public DuplicateOptionCallback<CerTableElement> CerTableElement
        {
            get
            {
                return this.cerTableElement;
            }

            set
            {
                this.SetValue<CerTableElement>(ref this.cerTableElement, value);
            }
        }

        /// <summary>
        /// ResourceSetTable sits apart from ResourceSet in the first group, and its element has
        /// only a duplicate slot.
        /// </summary>
        public DuplicateOptionCallback<ResourceSetTable> ResourceSetTable
        {
            get
            {
                return this.resourceSetTable;
            }

            set
            {
                this.SetValue<ResourceSetTable>(ref this.resourceSetTable, value);
            }
        }

        public NamePromptCallback<ResourceSetTable> ResourceSetTableNamePrompt
        {
            get
            {
                return this.resourceSetTableNamePrompt;
            }

            set
            {
                this.SetValue<ResourceSetTable>(ref this.resourceSetTableNamePrompt, value);
            }
        }

        public DuplicateOptionCallback<ResourceSetTableElement> ResourceSetTableElement
        {
            get
            {
                return this.resourceSetTableElement;
            }

            set
            {
                this.SetValue<ResourceSetTableElement>(ref this.resourceSetTableElement, value);
            }
        }

        /// <summary>
        /// This starts the product-structure group. Each type here has both a duplicate slot and a
        /// name-prompt slot.
        /// </summary>
        public DuplicateOptionCallback<Product> Product
        {
            get
            {
                return this.product;
            }

            set
            {
                this.SetValue<Product>(ref this.product, value);
            }
        }

        public NamePromptCallback<Product> ProductNamePrompt
        {
            get
            {
                return this.productNamePrompt;
            }

            set
            {
                this.SetValue<Product>(ref this.productNamePrompt, value);
            }
        }

        /// <summary>
        /// The setter's checks are the same as elsewhere: the replicator check first, then the
        /// rejection of null, then assignment into the assembly field.
        /// </summary>
        public DuplicateOptionCallback<Assembly> Assembly
        {
            get
            {
                return this.assembly;
            }

            set
            {
                this.SetValue<Assembly>(ref this.assembly, value);
            }
        }

        public NamePromptCallback<Assembly> AssemblyNamePrompt
        {
            get
            {
                return this.assemblyNamePrompt;
            }

            set
            {
                this.SetValue<Assembly>(ref this.assemblyNamePrompt, value);
            }
        }

        /// <summary>
        /// Part keeps both slots, so both must be set if a caller needs both behaviors.
        /// </summary>
        public DuplicateOptionCallback<Part> Part
        {
            get
            {
                return this.part;
            }

            set
            {
                this.SetValue<Part>(ref this.part, value);
            }
        }

        public NamePromptCallback<Part> PartNamePrompt
        {
            get
            {
                return this.partNamePrompt;
            }

            set
            {
                this.SetValue<Part>(ref this.partNamePrompt, value);
            }
        }

        /// <summary>
        /// An unassigned Quote slot reads back as null.
        /// </summary>
        public DuplicateOptionCallback<Quote> Quote
        {
            get
            {
                return this.quote;
            }

            set
            {
                this.SetValue<Quote>(ref this.quote, value);
            }
        }

        public NamePromptCallback<Quote> QuoteNamePrompt
        {
            get
            {
                return this.quoteNamePrompt;
            }

            set
            {
                this.SetValue<Quote>(ref this.quoteNamePrompt, value);
            }
        }

        /// <summary>
        /// PurchaseOrder follows the same two-slot pattern as the rest of this group.
        /// </summary>
        public DuplicateOptionCallback<PurchaseOrder> PurchaseOrder
        {
            get
            {
                return this.purchaseOrder;
            }

            set
            {
                this.SetValue<PurchaseOrder>(ref this.purchaseOrder, value);
            }
        }

        public NamePromptCallback<PurchaseOrder> PurchaseOrderNamePrompt
        {
            get
            {
                return this.purchaseOrderNamePrompt;
            }

            set
            {
                this.SetValue<PurchaseOrder>(ref this.purchaseOrderNamePrompt, value);
            }
        }

        /// <summary>
        /// OtherCost closes the product group, with the same two slots and checks as its
        /// neighbours.
        /// </summary>
        public DuplicateOptionCallback<OtherCost> OtherCost
        {
            get
            {
                return this.otherCost;
            }

            set
            {
                this.SetValue<OtherCost>(ref this.otherCost, value);
            }
        }

        public NamePromptCallback<OtherCost> OtherCostNamePrompt
        {
            get
            {
                return this.otherCostNamePrompt;
            }

            set
            {
                this.SetValue<OtherCost>(ref this.otherCostNamePrompt, value);
            }
        }

        /// <summary>
        /// Vendor and VendorFieldDefinition are separate slots; assigning the vendor callback does
        /// not cover its field definitions.
        /// </summary>
        public DuplicateOptionCallback<Vendor> Vendor
        {
            get
            {
                return this.vendor;
            }

            set
            {
                this.SetValue<Vendor>(ref this.vendor, value);
            }
        }

        public NamePromptCallback<Vendor> VendorNamePrompt
        {
            get
            {
                return this.vendorNamePrompt;
            }

            set
            {
                this.SetValue<Vendor>(ref this.vendorNamePrompt, value);
            }
        }

        /// <summary>
        /// MaterialFieldDefinition and MaterialCostSourceFieldDefinition are distinct types with
        /// distinct slots, and neither falls back to the other.
        /// </summary>
        public DuplicateOptionCallback<MaterialFieldDefinition> MaterialFieldDefinition
        {
            get
            {
                return this.materialFieldDefinition;
            }

            set
            {
                this.SetValue<MaterialFieldDefinition>(ref this.materialFieldDefinition, value);
            }
        }

        public NamePromptCallback<MaterialFieldDefinition> MaterialFieldDefinitionNamePrompt
        {
            get
            {
                return this.materialFieldDefinitionNamePrompt;
            }

            set
            {
                this.SetValue<MaterialFieldDefinition>(ref this.materialFieldDefinitionNamePrompt, value);
            }
        }

        public DuplicateOptionCallback<MaterialCostSourceFieldDefinition> MaterialCostSourceFieldDefinition
        {
            get
            {
                return this.materialCostSourceFieldDefinition;
            }

            set
            {
                this.SetValue<MaterialCostSourceFieldDefinition>(ref this.materialCostSourceFieldDefinition, value);
            }
        }

        public NamePromptCallback<MaterialCostSourceFieldDefinition> MaterialCostSourceFieldDefinitionNamePrompt
        {
            get
            {
                return this.materialCostSourceFieldDefinitionNamePrompt;
            }

            set
            {
                this.SetValue<MaterialCostSourceFieldDefinition>(ref this.materialCostSourceFieldDefinitionNamePrompt, value);
            }
        }

        /// <summary>
        /// This is the last entity slot pair. Its setters use the same checks as every other slot.
        /// </summary>
        public DuplicateOptionCallback<VendorFieldDefinition> VendorFieldDefinition
        {
            get
            {
                return this.vendorFieldDefinition;
            }

            set
            {
                this.SetValue<VendorFieldDefinition>(ref this.vendorFieldDefinition, value);
            }
        }

        public NamePromptCallback<VendorFieldDefinition> VendorFieldDefinitionNamePrompt
        {
            get
            {
                return this.vendorFieldDefinitionNamePrompt;
            }

            set
            {
                this.SetValue<VendorFieldDefinition>(ref this.vendorFieldDefinitionNamePrompt, value);
            }
        }

        /// <summary>
        /// The constructor is internal and empty. Every callback slot and Replicator start null, so
        /// code in the same assembly creates instances and callers assign the slots they need.
        /// </summary>
        internal LibraryReplicationDuplicateOptionSet()
        {
        }

        /// <summary>
        /// Left null by the constructor and assigned elsewhere in the assembly. While it is null,
        /// setters skip the execution check and enforce only the non-null rule.
        /// </summary>
        internal LibraryReplicator Replicator { get; set; }

        /// <summary>
        /// This field is declared apart from the others but follows the same rule: it is null until
        /// set and cannot be set back to null through its property.
        /// </summary>
        private ExchangeRateCallback currencyExchangeRate;
        /// <summary>
        /// The setter uses the non-generic SetValue overload because ExchangeRateCallback has no
        /// entity type parameter.
        /// </summary>
        public ExchangeRateCallback CurrencyExchangeRate
        {
            get
            {
                return currencyExchangeRate;
            }
            set
            {
                SetValue(ref currencyExchangeRate, value);
            }
        }


        /// <summary>
        /// Shared by every DuplicateOptionCallback setter. Taking the field by ref lets one method
        /// write any of the backing fields, and TEntity must match that field's entity type.
        /// </summary>
        private void SetValue<TEntity>(ref DuplicateOptionCallback<TEntity> callback, DuplicateOptionCallback<TEntity> value)
        {
            // The guard runs first. If the replicator's check throws, the value is never inspected
            // and the field keeps its previous callback.
            this.EnsureNotExecuting();

            // Rejecting null keeps a configured slot from being cleared. The exception names the
            // parameter value, which matches the property setter's implicit parameter.
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }

            // The write through ref lands directly in the caller's backing field. It is the only
            // side effect and happens only after both checks pass.
            callback = value;
        }

        /// <summary>
        /// Same three steps as the DuplicateOptionCallback overload. It must be separate because
        /// the two delegate types are distinct, and a ref argument must match its parameter type
        /// exactly.
        /// </summary>
        private void SetValue<TEntity>(ref NamePromptCallback<TEntity> callback, NamePromptCallback<TEntity> value)
        {
            this.EnsureNotExecuting();

            if (value == null)
            {
                throw new ArgumentNullException("value");
            }

            callback = value;
        }

        /// <summary>
        /// Non-generic twin for the single ExchangeRateCallback slot, with the same check order and
        /// the same null rule.
        /// </summary>
        private void SetValue(ref ExchangeRateCallback callback, ExchangeRateCallback value)
        {
            this.EnsureNotExecuting();

            if (value == null)
            {
                throw new ArgumentNullException("value");
            }

            callback = value;
        }

        /// <summary>
        /// Central guard for every setter. It reads Replicator on each call, so attaching or
        /// replacing a replicator takes effect on the next assignment.
        /// </summary>
        private void EnsureNotExecuting()
        {
            // With no replicator attached there is nothing to check against, so the method returns
            // and the assignment goes ahead.
            if (this.Replicator != null)
            {
                // Hands the decision to the attached replicator; whatever that method does while
                // it runs is what blocks setters here.
                this.Replicator.EnsureNotExecuting();
            }
        }
    }
}
