/////////////////////////////////////////////////////////////////////////////////////////////////
//
//  WARNING! While it's easy to generate, don't modify this file manually, you'll lose
//			 any change the next time the file is generated.
//
/////////////////////////////////////////////////////////////////////////////////////////////////
namespace VALNOTEC.ProPricer.Model.General
{
    /// <summary>
    /// Exposes a fixed set of text entries as static properties. Each getter hands a string key to
    /// GetEntry below and returns the TextEntry it gets back. Every property shown passes a literal
    /// equal to its own name, but only the literal reaches the lookup. Renaming a property leaves
    /// its key as it was, and editing a literal alone changes which entry is asked for. The base
    /// SRTextProvider receives the ResourceManager built in the constructor, so the keys here and
    /// that resource name have to stay in step.
    /// </summary>
    public class BOPropertyDescription : VALNOTEC.ProPricer.General.SRTextProvider
    {
        /// <summary>
        /// No access modifier makes this constructor private, so an instance can only be made
        /// inside the class or through reflection; callers read entries statically as
        /// BOPropertyDescription.Name. The base class gets a ResourceManager for the base name
        /// VALNOTEC.ProPricer.Client.Resources.BOPropertyDescription, searched in the assembly that
        /// holds this type. That name sits under Client.Resources, not under this class's
        /// Model.General namespace, so moving or renaming the class doesn't change it. A
        /// ResourceManager doesn't check its base name when it is built; a wrong name shows up only
        /// when a resource is first read, as a MissingManifestResourceException.
        /// </summary>
        BOPropertyDescription()
          : base( new System.Resources.ResourceManager( "VALNOTEC.ProPricer.Client.Resources.BOPropertyDescription", System.Reflection.IntrospectionExtensions.GetTypeInfo( typeof( BOPropertyDescription ) ).Assembly ) )
        {
        }

        /// <summary>
        /// Shows the pattern that every property here follows. Each read of
        /// BOPropertyDescription.AccountingHoursPerMonth makes a fresh
        /// GetEntry("AccountingHoursPerMonth") call, and no field in this class keeps the result.
        /// Whether two reads share one TextEntry therefore depends on the generic provider, not on
        /// this code.
        /// </summary>
        public static VALNOTEC.ProPricer.General.TextEntry AccountingHoursPerMonth
        {
            get { return GetEntry( "AccountingHoursPerMonth" ); }
        }


        /// <summary>
        /// AccountingHoursPrecision shares its first words with the key above but is a separate
        /// literal. Keys are passed as whole strings, so nothing here derives one entry from
        /// another by prefix.
        /// </summary>
        public static VALNOTEC.ProPricer.General.TextEntry AccountingHoursPrecision
        {
            get { return GetEntry( "AccountingHoursPrecision" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry Actual
        {
            get { return GetEntry( "Actual" ); }
        }


        /// <summary>
        /// Address and the Address2 key below are asked for separately. The digit is part of the
        /// literal, not a position within Address, so each is looked up on its own.
        /// </summary>
        public static VALNOTEC.ProPricer.General.TextEntry Address
        {
            get { return GetEntry( "Address" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry Address2
        {
            get { return GetEntry( "Address2" ); }
        }


        /// <summary>
        /// AddToList, like every getter here, has no setter: callers can read the entry but can't
        /// replace it through this class.
        /// </summary>
        public static VALNOTEC.ProPricer.General.TextEntry AddToList
        {
            get { return GetEntry( "AddToList" ); }
        }


        /// <summary>
        /// AdjustedUpgradeQty and UpgradeQty, further down, are two keys. The Adjusted prefix is
        /// part of the literal, so changing one entry leaves the other untouched.
        /// </summary>
        public static VALNOTEC.ProPricer.General.TextEntry AdjustedUpgradeQty
        {
            get { return GetEntry( "AdjustedUpgradeQty" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry Algorithm
        {
            get { return GetEntry( "Algorithm" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry Amount
        {
            get { return GetEntry( "Amount" ); }
        }


        /// <summary>
        /// ApplyAutogroups keeps its lower-case g in the literal. The key text is passed exactly as
        /// written, so altering its case alters the key that GetEntry receives.
        /// </summary>
        public static VALNOTEC.ProPricer.General.TextEntry ApplyAutogroups
        {
            get { return GetEntry( "ApplyAutogroups" ); }
        }


        /// <summary>
        /// AssetTable is one of many keys ending in Table, along with BandRateTable, BaseRateTable,
        /// BurdenRateTable, FactorTable, TitleTable and others. This class doesn't group them by
        /// that ending; each getter stands alone.
        /// </summary>
        public static VALNOTEC.ProPricer.General.TextEntry AssetTable
        {
            get { return GetEntry( "AssetTable" ); }
        }


        /// <summary>
        /// BandRateBases, CompositeRateBases and plain Bases are three distinct keys. The shared
        /// Bases ending links them in name only, since each getter passes its own complete literal.
        /// </summary>
        public static VALNOTEC.ProPricer.General.TextEntry BandRateBases
        {
            get { return GetEntry( "BandRateBases" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry BandRateTable
        {
            get { return GetEntry( "BandRateTable" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry BandType
        {
            get { return GetEntry( "BandType" ); }
        }


        /// <summary>
        /// BaseCurrency opens a run of Base-prefixed keys: BaseDate, BaseLevel, BaseRate,
        /// BaseRateTable and BaseUnitCost. They are listed together but looked up independently,
        /// and order in the file has no effect on any lookup.
        /// </summary>
        public static VALNOTEC.ProPricer.General.TextEntry BaseCurrency
        {
            get { return GetEntry( "BaseCurrency" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry BaseDate
        {
            get { return GetEntry( "BaseDate" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry BaseLevel
        {
            get { return GetEntry( "BaseLevel" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry BaseRate
        {
            get { return GetEntry( "BaseRate" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry BaseRateTable
        {
            get { return GetEntry( "BaseRateTable" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry Bases
        {
            get { return GetEntry( "Bases" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry BaseUnitCost
        {
            get { return GetEntry( "BaseUnitCost" ); }
        }


        /// <summary>
        /// BOETemplate and BOEText keep the upper-case BOE exactly as in the property name. As with
        /// BTLPosition below, the acronym is part of the literal and isn't expanded anywhere in
        /// this class.
        /// </summary>
        public static VALNOTEC.ProPricer.General.TextEntry BOETemplate
        {
            get { return GetEntry( "BOETemplate" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry BOEText
        {
            get { return GetEntry( "BOEText" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry BTLPosition
        {
            get { return GetEntry( "BTLPosition" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry Building
        {
            get { return GetEntry( "Building" ); }
        }


        /// <summary>
        /// BurdenInput, BurdenMask, BurdenPool and BurdenRateTable are separate keys. BurdenCost,
        /// BurdenRate, BurdenCapPerHead and BurdenRateBaseDate, much later in the file, share the
        /// prefix but not this run, so a search by prefix must cover the whole class.
        /// </summary>
        public static VALNOTEC.ProPricer.General.TextEntry BurdenInput
        {
            get { return GetEntry( "BurdenInput" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry BurdenMask
        {
            get { return GetEntry( "BurdenMask" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry BurdenPool
        {
            get { return GetEntry( "BurdenPool" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry BurdenRateTable
        {
            get { return GetEntry( "BurdenRateTable" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry Calendar
        {
            get { return GetEntry( "Calendar" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry Category
        {
            get { return GetEntry( "Category" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry City
        {
            get { return GetEntry( "City" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry Code
        {
            get { return GetEntry( "Code" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry Comments
        {
            get { return GetEntry( "Comments" ); }
        }


        /// <summary>
        /// Comparator and ComparatorDescription, much further down, are distinct keys. The second
        /// isn't built by adding a suffix to the first at run time, since each getter passes a
        /// complete literal.
        /// </summary>
        public static VALNOTEC.ProPricer.General.TextEntry Comparator
        {
            get { return GetEntry( "Comparator" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry CompositeRateBases
        {
            get { return GetEntry( "CompositeRateBases" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry Cost
        {
            get { return GetEntry( "Cost" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry CostSource
        {
            get { return GetEntry( "CostSource" ); }
        }


        /// <summary>
        /// CostSourceFromQuantity and CostSourceToQuantity form a pair with the same stem. FromQty
        /// and ToQty further down are another, shorter pair, with keys of their own.
        /// </summary>
        public static VALNOTEC.ProPricer.General.TextEntry CostSourceFromQuantity
        {
            get { return GetEntry( "CostSourceFromQuantity" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry CostSourceToQuantity
        {
            get { return GetEntry( "CostSourceToQuantity" ); }
        }


        /// <summary>
        /// SourceType sits among the CostSource keys rather than in its alphabetical place. Only
        /// the literal, not the position of the property, decides what GetEntry is asked for.
        /// </summary>
        public static VALNOTEC.ProPricer.General.TextEntry SourceType
        {
            get { return GetEntry( "SourceType" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry Country
        {
            get { return GetEntry( "Country" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry CriteriaRelation
        {
            get { return GetEntry( "CriteriaRelation" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry Currency
        {
            get { return GetEntry( "Currency" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry Curve
        {
            get { return GetEntry( "Curve" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry CustomField
        {
            get { return GetEntry( "CustomField" ); }
        }


        /// <summary>
        /// DataType and Type, later on, are different keys. Only the exact literal is passed, so
        /// this class has no fallback from DataType to Type.
        /// </summary>
        public static VALNOTEC.ProPricer.General.TextEntry DataType
        {
            get { return GetEntry( "DataType" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry Days
        {
            get { return GetEntry( "Days" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry Decimals
        {
            get { return GetEntry( "Decimals" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry DefaultRate
        {
            get { return GetEntry( "DefaultRate" ); }
        }


        /// <summary>
        /// DefaultQtyFormula, DefaultRate, DefaultValue and DefaultFactor, which is declared much
        /// later, each have their own getter and key.
        /// </summary>
        public static VALNOTEC.ProPricer.General.TextEntry DefaultQtyFormula
        {
            get { return GetEntry( "DefaultQtyFormula" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry DefaultValue
        {
            get { return GetEntry( "DefaultValue" ); }
        }


        /// <summary>
        /// DeliveryShipQty, DestructiveEvalQty, InventoryQty, MfgStartQty, MfgYieldQty and
        /// MinBuyQty all end in Qty, while the Quantity keys spell the word out. The two spellings
        /// are different literals and can't be swapped for each other.
        /// </summary>
        public static VALNOTEC.ProPricer.General.TextEntry DeliveryShipQty
        {
            get { return GetEntry( "DeliveryShipQty" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry Department
        {
            get { return GetEntry( "Department" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry Derivatives
        {
            get { return GetEntry( "Derivatives" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry Description
        {
            // Description is a general key. The compound keys that end in Description, such as
            // ComparatorDescription, DestinationDescription, FieldDescription and
            // MaterialDescription, each pass their own literal and don't read this one.
            get { return GetEntry( "Description" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry DestructiveEvalQty
        {
            get { return GetEntry( "DestructiveEvalQty" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry Director
        {
            get { return GetEntry( "Director" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry DirectRate
        {
            get { return GetEntry( "DirectRate" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry DirectRateTable
        {
            get { return GetEntry( "DirectRateTable" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry Discount
        {
            get { return GetEntry( "Discount" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry DueDate
        {
            get { return GetEntry( "DueDate" ); }
        }


        /// <summary>
        /// Element, ElementId and Elements differ by a suffix or a final s. Each is an exact key,
        /// so a singular and a plural name map to two entries.
        /// </summary>
        public static VALNOTEC.ProPricer.General.TextEntry Element
        {
            get { return GetEntry( "Element" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry ElementId
        {
            get { return GetEntry( "ElementId" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry Elements
        {
            get { return GetEntry( "Elements" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry EndDate
        {
            get { return GetEntry( "EndDate" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry EndYear
        {
            get { return GetEntry( "EndYear" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry Equipment
        {
            get { return GetEntry( "Equipment" ); }
        }


        /// <summary>
        /// EscalationFactor is one of several Escalation keys. EscalationRateTable,
        /// EscalationBaseDate, EscalationRate and EscalationRateBaseDate appear far below and are
        /// not grouped with it.
        /// </summary>
        public static VALNOTEC.ProPricer.General.TextEntry EscalationFactor
        {
            get { return GetEntry( "EscalationFactor" ); }
        }


        /// <summary>
        /// ExchangeRate and ExchangeRateBaseDate, declared near the end, are separate keys; the
        /// longer name isn't formed from this one.
        /// </summary>
        public static VALNOTEC.ProPricer.General.TextEntry ExchangeRate
        {
            get { return GetEntry( "ExchangeRate" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry ExpenseBurdenPool
        {
            get { return GetEntry( "ExpenseBurdenPool" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry ExpenseRateBand
        {
            get { return GetEntry( "ExpenseRateBand" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry ExpenseResource
        {
            get { return GetEntry( "ExpenseResource" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry Extend
        {
            get { return GetEntry( "Extend" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry Factor
        {
            get { return GetEntry( "Factor" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry FactorTable
        {
            get { return GetEntry( "FactorTable" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry Fee
        {
            get { return GetEntry( "Fee" ); }
        }


        /// <summary>
        /// FiscalYearStart and FiscalYearFactor, declared later, share a stem but are looked up
        /// with different literals.
        /// </summary>
        public static VALNOTEC.ProPricer.General.TextEntry FiscalYearStart
        {
            get { return GetEntry( "FiscalYearStart" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry Formula
        {
            get { return GetEntry( "Formula" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry Function
        {
            get { return GetEntry( "Function" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry FromDate
        {
            get { return GetEntry( "FromDate" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry FromQty
        {
            get { return GetEntry( "FromQty" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry Hours
        {
            get { return GetEntry( "Hours" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry HoursUnitsCost
        {
            get { return GetEntry( "HoursUnitsCost" ); }
        }


        /// <summary>
        /// Id is the bare key. ElementId, ParentId, ReferenceId, MainAssemblyId, ResourceId and
        /// ActivityId all pass their own full literal, so none of them is formed from this entry.
        /// </summary>
        public static VALNOTEC.ProPricer.General.TextEntry Id
        {
            get { return GetEntry( "Id" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry Index
        {
            get { return GetEntry( "Index" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry Interest
        {
            get { return GetEntry( "Interest" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry InventoryQty
        {
            get { return GetEntry( "InventoryQty" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry Label
        {
            get { return GetEntry( "Label" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry LaborFee
        {
            get { return GetEntry( "LaborFee" ); }
        }


        /// <summary>
        /// LaborResDisplay is used with its abbreviated name as it stands, and the literal matches
        /// the property name character for character.
        /// </summary>
        public static VALNOTEC.ProPricer.General.TextEntry LaborResDisplay
        {
            get { return GetEntry( "LaborResDisplay" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry Land
        {
            get { return GetEntry( "Land" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry LeadTime
        {
            get { return GetEntry( "LeadTime" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry Level
        {
            get { return GetEntry( "Level" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry LinkQty
        {
            get { return GetEntry( "LinkQty" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry LinkSpread
        {
            get { return GetEntry( "LinkSpread" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry LogicalOperator
        {
            get { return GetEntry( "LogicalOperator" ); }
        }


        /// <summary>
        /// LoginOptions, LoginType and LoginName are three keys in one run. LoginName breaks the
        /// alphabetical order of the run, which has no effect on lookup.
        /// </summary>
        public static VALNOTEC.ProPricer.General.TextEntry LoginOptions
        {
            get { return GetEntry( "LoginOptions" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry LoginType
        {
            get { return GetEntry( "LoginType" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry LoginName
        {
            get { return GetEntry( "LoginName" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry LowestCost
        {
            get { return GetEntry( "LowestCost" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry MainAssemblyId
        {
            get { return GetEntry( "MainAssemblyId" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry MakeBuy
        {
            get { return GetEntry( "MakeBuy" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry Mask
        {
            get { return GetEntry( "Mask" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry Material
        {
            get { return GetEntry( "Material" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry MaterialResource
        {
            get { return GetEntry( "MaterialResource" ); }
        }


        /// <summary>
        /// MaterialResource_4 is a key distinct from MaterialResource above. The underscore and
        /// digit are part of the literal, so both are asked for separately, and neither is a
        /// variant chosen at run time.
        /// </summary>
        public static VALNOTEC.ProPricer.General.TextEntry MaterialResource_4
        {
            get { return GetEntry( "MaterialResource_4" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry MaxLength
        {
            get { return GetEntry( "MaxLength" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry MfgStartQty
        {
            get { return GetEntry( "MfgStartQty" ); }
        }


        /// <summary>
        /// MfgYieldFactor ends in Factor like ParentFactor, TargetFactor and VolumeFactor. Each is
        /// passed whole, with no shared Factor entry behind them.
        /// </summary>
        public static VALNOTEC.ProPricer.General.TextEntry MfgYieldFactor
        {
            get { return GetEntry( "MfgYieldFactor" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry MfgYieldQty
        {
            get { return GetEntry( "MfgYieldQty" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry MinBuyQty
        {
            get { return GetEntry( "MinBuyQty" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry MostRecent
        {
            get { return GetEntry( "MostRecent" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry Multiple
        {
            get { return GetEntry( "Multiple" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry Order
        {
            get { return GetEntry( "Order" ); }
        }


        /// <summary>
        /// Override, like Protected further down, is a legal property name only because C# keywords
        /// are case-sensitive. Lower-casing either name would fail to compile without an @ prefix,
        /// though the key literal could stay as it is.
        /// </summary>
        public static VALNOTEC.ProPricer.General.TextEntry Override
        {
            get { return GetEntry( "Override" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry Parent
        {
            get { return GetEntry( "Parent" ); }
        }


        /// <summary>
        /// Parent, ParentFactor, ParentGroup and ParentId are adjacent keys. ParentFolder, declared
        /// later, belongs with them by name only.
        /// </summary>
        public static VALNOTEC.ProPricer.General.TextEntry ParentFactor
        {
            get { return GetEntry( "ParentFactor" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry ParentGroup
        {
            get { return GetEntry( "ParentGroup" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry ParentId
        {
            get { return GetEntry( "ParentId" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry PartNumber
        {
            get { return GetEntry( "PartNumber" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry People
        {
            get { return GetEntry( "People" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry Position
        {
            get { return GetEntry( "Position" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry Printable
        {
            get { return GetEntry( "Printable" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry PromptToAdd
        {
            get { return GetEntry( "PromptToAdd" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry Protected
        {
            get { return GetEntry( "Protected" ); }
        }


        /// <summary>
        /// PrpResourceField and ResourceField are two keys, and the Prp prefix is kept exactly as
        /// written.
        /// </summary>
        public static VALNOTEC.ProPricer.General.TextEntry PrpResourceField
        {
            get { return GetEntry( "PrpResourceField" ); }
        }


        /// <summary>
        /// QuantityMatch comes before Quantity here. The run isn't alphabetical and doesn't need to
        /// be, since each getter is independent of its neighbours.
        /// </summary>
        public static VALNOTEC.ProPricer.General.TextEntry QuantityMatch
        {
            get { return GetEntry( "QuantityMatch" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry Quantity
        {
            get { return GetEntry( "Quantity" ); }
        }


        /// <summary>
        /// Quantity2 and Quantity3, like Rate2 and Rate3 below, carry the digit inside the literal.
        /// They are keys of their own rather than indexed forms of Quantity or Rate.
        /// </summary>
        public static VALNOTEC.ProPricer.General.TextEntry Quantity2
        {
            get { return GetEntry( "Quantity2" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry Quantity3
        {
            get { return GetEntry( "Quantity3" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry Rate
        {
            get { return GetEntry( "Rate" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry Rate2
        {
            get { return GetEntry( "Rate2" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry Rate3
        {
            get { return GetEntry( "Rate3" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry RateBand
        {
            get { return GetEntry( "RateBand" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry RateType
        {
            get { return GetEntry( "RateType" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry ReferenceId
        {
            get { return GetEntry( "ReferenceId" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry Required
        {
            get { return GetEntry( "Required" ); }
        }


        /// <summary>
        /// Resource opens a run of Resource-prefixed keys: ResourceClass, ResourceField,
        /// ResourceGroup and ResourceType. ResourceIdType, ResourceSet, ResourceId and
        /// ResourceSetTable appear later and are separate entries.
        /// </summary>
        public static VALNOTEC.ProPricer.General.TextEntry Resource
        {
            get { return GetEntry( "Resource" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry ResourceClass
        {
            get { return GetEntry( "ResourceClass" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry ResourceField
        {
            get { return GetEntry( "ResourceField" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry ResourceGroup
        {
            get { return GetEntry( "ResourceGroup" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry ResourceType
        {
            get { return GetEntry( "ResourceType" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry Revision
        {
            get { return GetEntry( "Revision" ); }
        }


        /// <summary>
        /// SmallBusinessCode and Code are distinct keys; a longer name that contains a shorter one
        /// never reuses its entry here.
        /// </summary>
        public static VALNOTEC.ProPricer.General.TextEntry SmallBusinessCode
        {
            get { return GetEntry( "SmallBusinessCode" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry SortType
        {
            get { return GetEntry( "SortType" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry SourceStatus
        {
            get { return GetEntry( "SourceStatus" ); }
        }


        /// <summary>
        /// SOWTemplate and SOWText mirror the BOETemplate and BOEText pair above. They have the
        /// same suffixes and a different upper-case prefix, which makes four separate keys.
        /// </summary>
        public static VALNOTEC.ProPricer.General.TextEntry SOWTemplate
        {
            get { return GetEntry( "SOWTemplate" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry SOWText
        {
            get { return GetEntry( "SOWText" ); }
        }


        /// <summary>
        /// SpreadAmount, SpreadEndDate, SpreadMethod and SpreadStartDate share a prefix.
        /// LinkSpread, earlier, also contains Spread but is a different key.
        /// </summary>
        public static VALNOTEC.ProPricer.General.TextEntry SpreadAmount
        {
            get { return GetEntry( "SpreadAmount" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry SpreadEndDate
        {
            get { return GetEntry( "SpreadEndDate" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry SpreadMethod
        {
            get { return GetEntry( "SpreadMethod" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry SpreadStartDate
        {
            get { return GetEntry( "SpreadStartDate" ); }
        }


        /// <summary>
        /// StartDate and StartYear pair with EndDate and EndYear above. StartTime, EndTime,
        /// StartingUnit and StartRefUnit, later in the class, are further separate keys.
        /// </summary>
        public static VALNOTEC.ProPricer.General.TextEntry StartDate
        {
            get { return GetEntry( "StartDate" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry StartYear
        {
            get { return GetEntry( "StartYear" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry State
        {
            get { return GetEntry( "State" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry Step
        {
            get { return GetEntry( "Step" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry Subtotal
        {
            get { return GetEntry( "Subtotal" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry Symbol
        {
            get { return GetEntry( "Symbol" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry TargetFactor
        {
            get { return GetEntry( "TargetFactor" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry TaskField
        {
            get { return GetEntry( "TaskField" ); }
        }


        /// <summary>
        /// TaskIdLabel, TaskIdMaxLength, TaskIdSortType and TaskIdType echo the plainer Label,
        /// MaxLength and SortType keys in name only. Each passes its own full literal.
        /// </summary>
        public static VALNOTEC.ProPricer.General.TextEntry TaskIdLabel
        {
            get { return GetEntry( "TaskIdLabel" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry TaskIdMaxLength
        {
            get { return GetEntry( "TaskIdMaxLength" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry TaskIdSortType
        {
            get { return GetEntry( "TaskIdSortType" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry TaskIdType
        {
            get { return GetEntry( "TaskIdType" ); }
        }


        /// <summary>
        /// ResourceIdType sits among the TaskId keys instead of among the Resource ones. As
        /// elsewhere, its position has no effect.
        /// </summary>
        public static VALNOTEC.ProPricer.General.TextEntry ResourceIdType
        {
            get { return GetEntry( "ResourceIdType" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry Terms
        {
            get { return GetEntry( "Terms" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry Text
        {
            get { return GetEntry( "Text" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry TextTemplate
        {
            get { return GetEntry( "TextTemplate" ); }
        }


        /// <summary>
        /// Timescale keeps its lower-case s. Case is part of each literal, so Timescale and a
        /// TimeScale key would be two different requests.
        /// </summary>
        public static VALNOTEC.ProPricer.General.TextEntry Timescale
        {
            get { return GetEntry( "Timescale" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry Title
        {
            get { return GetEntry( "Title" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry TitleElement
        {
            get { return GetEntry( "TitleElement" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry TitleTable
        {
            get { return GetEntry( "TitleTable" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry ToCategory
        {
            get { return GetEntry( "ToCategory" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry ToDate
        {
            get { return GetEntry( "ToDate" ); }
        }


        /// <summary>
        /// ToOvrd is used with its name as it stands, and the literal matches it exactly.
        /// ToCategory, ToDate and ToQty next to it are separate keys.
        /// </summary>
        public static VALNOTEC.ProPricer.General.TextEntry ToOvrd
        {
            get { return GetEntry( "ToOvrd" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry ToQty
        {
            get { return GetEntry( "ToQty" ); }
        }


        /// <summary>
        /// TotalCAS, TotalCost, TotalFee, TotalGA and TotalPrice are adjacent Total keys.
        /// TotalOverhead and TotalHours appear later and are not grouped with them.
        /// </summary>
        public static VALNOTEC.ProPricer.General.TextEntry TotalCAS
        {
            get { return GetEntry( "TotalCAS" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry TotalCost
        {
            get { return GetEntry( "TotalCost" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry TotalFee
        {
            get { return GetEntry( "TotalFee" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry TotalGA
        {
            get { return GetEntry( "TotalGA" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry TotalPrice
        {
            get { return GetEntry( "TotalPrice" ); }
        }


        /// <summary>
        /// Because Type is a property of this class, the simple name Type in an expression inside
        /// the class body binds to this TextEntry property rather than to System.Type. Code added
        /// here that calls static members of System.Type must qualify it.
        /// </summary>
        public static VALNOTEC.ProPricer.General.TextEntry Type
        {
            get { return GetEntry( "Type" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry UnitCost
        {
            get { return GetEntry( "UnitCost" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry UnitPrice
        {
            get { return GetEntry( "UnitPrice" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry UnitOfMeasure
        {
            get { return GetEntry( "UnitOfMeasure" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry UnitQty
        {
            get { return GetEntry( "UnitQty" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry Units
        {
            get { return GetEntry( "Units" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry UpgradeQty
        {
            get { return GetEntry( "UpgradeQty" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry UserDefinedField
        {
            get { return GetEntry( "UserDefinedField" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry Value
        {
            get { return GetEntry( "Value" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry Vendor
        {
            get { return GetEntry( "Vendor" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry VendorLocation
        {
            get { return GetEntry( "VendorLocation" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry VendorStatus
        {
            get { return GetEntry( "VendorStatus" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry VolumeFactor
        {
            get { return GetEntry( "VolumeFactor" ); }
        }


        /// <summary>
        /// DailyRate, WeeklyRate and MonthlyRate form one trio. DailyQuantity, WeeklyQuantity and
        /// MonthlyQuantity form another much later, and each of the six is a key of its own.
        /// </summary>
        public static VALNOTEC.ProPricer.General.TextEntry DailyRate
        {
            get { return GetEntry( "DailyRate" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry WeeklyRate
        {
            get { return GetEntry( "WeeklyRate" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry MonthlyRate
        {
            get { return GetEntry( "MonthlyRate" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry Weight
        {
            get { return GetEntry( "Weight" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry Year
        {
            get { return GetEntry( "Year" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry Zip
        {
            get { return GetEntry( "Zip" ); }
        }


        /// <summary>
        /// From Destination on, keys follow no alphabetical order. A new property can go anywhere
        /// in the class, since no getter depends on its place.
        /// </summary>
        public static VALNOTEC.ProPricer.General.TextEntry Destination
        {
            get { return GetEntry( "Destination" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry DestinationName
        {
            get { return GetEntry( "DestinationName" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry DestinationDescription
        {
            get { return GetEntry( "DestinationDescription" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry ScheduledRateTable
        {
            get { return GetEntry( "ScheduledRateTable" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry ScheduledRate
        {
            get { return GetEntry( "ScheduledRate" ); }
        }


        /// <summary>
        /// Criteria and CriteriaRelation, declared earlier, are two keys. LeftBrackets and
        /// RightBrackets below form a separate pair in the same way.
        /// </summary>
        public static VALNOTEC.ProPricer.General.TextEntry Criteria
        {
            get { return GetEntry( "Criteria" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry ComparatorDescription
        {
            get { return GetEntry( "ComparatorDescription" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry Field
        {
            get { return GetEntry( "Field" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry FieldDescription
        {
            get { return GetEntry( "FieldDescription" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry LeftBrackets
        {
            get { return GetEntry( "LeftBrackets" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry RightBrackets
        {
            get { return GetEntry( "RightBrackets" ); }
        }


        /// <summary>
        /// Task is also the name of a type in System.Threading.Tasks. Inside this class, the simple
        /// name Task in an expression binds to this property, so code added here that uses that
        /// type in an expression must qualify it.
        /// </summary>
        public static VALNOTEC.ProPricer.General.TextEntry Task
        {
            get { return GetEntry( "Task" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry FiscalYearFactor
        {
            get { return GetEntry( "FiscalYearFactor" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry MaterialDescription
        {
            get { return GetEntry( "MaterialDescription" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry MaterialName
        {
            get { return GetEntry( "MaterialName" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry DefaultFactor
        {
            get { return GetEntry( "DefaultFactor" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry Product
        {
            get { return GetEntry( "Product" ); }
        }


        /// <summary>
        /// RuleName and RuleNameType are two keys. Appending Type doesn't derive the second from
        /// the first, just as with ResourceType and TaskIdType.
        /// </summary>
        public static VALNOTEC.ProPricer.General.TextEntry RuleName
        {
            get { return GetEntry( "RuleName" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry RuleNameType
        {
            get { return GetEntry( "RuleNameType" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry QuantityRangeFactor
        {
            get { return GetEntry( "QuantityRangeFactor" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry SourcePriority
        {
            get { return GetEntry( "SourcePriority" ); }
        }


        /// <summary>
        /// CostRule, MatCostRule, MatCostSource and MaterialCostRuleSet mix a Mat short form with a
        /// Material long form. Both forms are kept as written, and each name is its own key.
        /// </summary>
        public static VALNOTEC.ProPricer.General.TextEntry CostRule
        {
            get { return GetEntry( "CostRule" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry MatCostRule
        {
            get { return GetEntry( "MatCostRule" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry MatCostSource
        {
            get { return GetEntry( "MatCostSource" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry MaterialCostRuleSet
        {
            get { return GetEntry( "MaterialCostRuleSet" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry Role
        {
            get { return GetEntry( "Role" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry ExpenseQuantity
        {
            get { return GetEntry( "ExpenseQuantity" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry ExpenseRate
        {
            get { return GetEntry( "ExpenseRate" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry ProposalAccess
        {
            get { return GetEntry( "ProposalAccess" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry EffectiveDate
        {
            get { return GetEntry( "EffectiveDate" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry EscalationRateTable
        {
            get { return GetEntry( "EscalationRateTable" ); }
        }


        /// <summary>
        /// EscalationBaseDate and EscalationRateBaseDate, declared much later, differ only by the
        /// word Rate. They are two separate keys, so a caller must pick the right property.
        /// </summary>
        public static VALNOTEC.ProPricer.General.TextEntry EscalationBaseDate
        {
            get { return GetEntry( "EscalationBaseDate" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry EscalationRate
        {
            get { return GetEntry( "EscalationRate" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry ParentFolder
        {
            get { return GetEntry( "ParentFolder" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry Percentage
        {
            get { return GetEntry( "Percentage" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry FormulaDifferenceValidation
        {
            get { return GetEntry( "FormulaDifferenceValidation" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry Remaining
        {
            get { return GetEntry( "Remaining" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry Result
        {
            get { return GetEntry( "Result" ); }
        }


        /// <summary>
        /// ComparisonWorksheetPrefix and ComparisonWorksheetPrefixSeparator are separate keys, even
        /// though the second name contains the first.
        /// </summary>
        public static VALNOTEC.ProPricer.General.TextEntry ComparisonWorksheetPrefix
        {
            get { return GetEntry( "ComparisonWorksheetPrefix" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry ComparisonWorksheetPrefixSeparator
        {
            get { return GetEntry( "ComparisonWorksheetPrefixSeparator" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry ResourceSet
        {
            get { return GetEntry( "ResourceSet" ); }
        }


        /// <summary>
        /// CreationDate, ModificationDate and LockDate are three adjacent date keys. Like every
        /// Date key here, each is a separate literal with no link to BaseDate or to the
        /// RateBaseDate run.
        /// </summary>
        public static VALNOTEC.ProPricer.General.TextEntry CreationDate
        {
            get { return GetEntry( "CreationDate" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry ModificationDate
        {
            get { return GetEntry( "ModificationDate" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry LockDate
        {
            get { return GetEntry( "LockDate" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry Enabled
        {
            get { return GetEntry( "Enabled" ); }
        }


        /// <summary>
        /// EnableDeEscalation, EnableMaterialMultiCurrency and EnableTravelMultiCurrency share the
        /// Enable prefix with Enabled above and with the rental car keys later. Each is still an
        /// independent literal.
        /// </summary>
        public static VALNOTEC.ProPricer.General.TextEntry EnableDeEscalation
        {
            get { return GetEntry( "EnableDeEscalation" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry EnableMaterialMultiCurrency
        {
            get { return GetEntry( "EnableMaterialMultiCurrency" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry EnableTravelMultiCurrency
        {
            get { return GetEntry( "EnableTravelMultiCurrency" ); }
        }


        /// <summary>
        /// ExpenseCurrency shares a name stem with ExpenseBurdenPool, ExpenseRateBand,
        /// ExpenseResource, ExpenseQuantity, ExpenseRate and ExpenseProfitFee. These keys are
        /// spread across the class, and each is looked up on its own.
        /// </summary>
        public static VALNOTEC.ProPricer.General.TextEntry ExpenseCurrency
        {
            get { return GetEntry( "ExpenseCurrency" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry MultiCurrency
        {
            get { return GetEntry( "MultiCurrency" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry Activities
        {
            get { return GetEntry( "Activities" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry Travel
        {
            get { return GetEntry( "Travel" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry ResourceId
        {
            get { return GetEntry( "ResourceId" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry ActivityId
        {
            get { return GetEntry( "ActivityId" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry ExpenseProfitFee
        {
            get { return GetEntry( "ExpenseProfitFee" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry TotalOverhead
        {
            get { return GetEntry( "TotalOverhead" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry Project
        {
            get { return GetEntry( "Project" ); }
        }


        /// <summary>
        /// OfferorTitle starts a long Offeror run. The Offeror-prefixed address keys, such as
        /// OfferorAddress and OfferorCity, are separate from the plain Address, City, State, Zip
        /// and Country keys, which are not reused for them.
        /// </summary>
        public static VALNOTEC.ProPricer.General.TextEntry OfferorTitle
        {
            get { return GetEntry( "OfferorTitle" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry IssuingOffice
        {
            get { return GetEntry( "IssuingOffice" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry Solicitation
        {
            get { return GetEntry( "Solicitation" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry AssignedEquipmentValue
        {
            get { return GetEntry( "AssignedEquipmentValue" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry ContractLength
        {
            get { return GetEntry( "ContractLength" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry ContractRisk
        {
            get { return GetEntry( "ContractRisk" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry CostEfficiencyFactor
        {
            get { return GetEntry( "CostEfficiencyFactor" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry ManagementCostConsiderationsValue
        {
            get { return GetEntry( "ManagementCostConsiderationsValue" ); }
        }


        /// <summary>
        /// ManagementCostConsiderationsWeighting and TechnicalConsiderationsWeighting each pair
        /// with a Value key. The four literals are independent, so adding a third pair would take
        /// two new getters.
        /// </summary>
        public static VALNOTEC.ProPricer.General.TextEntry ManagementCostConsiderationsWeighting
        {
            get { return GetEntry( "ManagementCostConsiderationsWeighting" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry ProgressPaymentRate
        {
            get { return GetEntry( "ProgressPaymentRate" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry TechnicalConsiderationsValue
        {
            get { return GetEntry( "TechnicalConsiderationsValue" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry TechnicalConsiderationsWeighting
        {
            get { return GetEntry( "TechnicalConsiderationsWeighting" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry Owner
        {
            get { return GetEntry( "Owner" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry OfferorAddress
        {
            get { return GetEntry( "OfferorAddress" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry OfferorAddress2
        {
            get { return GetEntry( "OfferorAddress2" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry OfferorCity
        {
            get { return GetEntry( "OfferorCity" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry OfferorCountry
        {
            get { return GetEntry( "OfferorCountry" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry OfferorName
        {
            get { return GetEntry( "OfferorName" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry OfferorState
        {
            get { return GetEntry( "OfferorState" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry OfferorZip
        {
            get { return GetEntry( "OfferorZip" ); }
        }


        /// <summary>
        /// CAOAddress through CAOZip repeat the Offeror address set with a CAO prefix and add
        /// CAOPhone. OfferorPOCPhone, below, is a key of its own.
        /// </summary>
        public static VALNOTEC.ProPricer.General.TextEntry CAOAddress
        {
            get { return GetEntry( "CAOAddress" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry CAOAddress2
        {
            get { return GetEntry( "CAOAddress2" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry CAOCity
        {
            get { return GetEntry( "CAOCity" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry CAOCountry
        {
            get { return GetEntry( "CAOCountry" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry CAOName
        {
            get { return GetEntry( "CAOName" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry CAOPhone
        {
            get { return GetEntry( "CAOPhone" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry CAOState
        {
            get { return GetEntry( "CAOState" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry CAOZip
        {
            get { return GetEntry( "CAOZip" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry ContractActionType
        {
            get { return GetEntry( "ContractActionType" ); }
        }


        /// <summary>
        /// Email and Phone are plain keys. The OfferorPOC keys that follow carry their own Email,
        /// Name, Phone and Title suffixes and don't fall back to these.
        /// </summary>
        public static VALNOTEC.ProPricer.General.TextEntry Email
        {
            get { return GetEntry( "Email" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry Phone
        {
            get { return GetEntry( "Phone" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry OfferorPOCEmail
        {
            get { return GetEntry( "OfferorPOCEmail" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry OfferorPOCName
        {
            get { return GetEntry( "OfferorPOCName" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry OfferorPOCPhone
        {
            get { return GetEntry( "OfferorPOCPhone" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry OfferorPOCTitle
        {
            get { return GetEntry( "OfferorPOCTitle" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry AllocationLevel
        {
            get { return GetEntry( "AllocationLevel" ); }
        }


        /// <summary>
        /// WorkflowDueDate and WorkflowStatus are separate from DueDate and TrackingStatus
        /// elsewhere in the class; similar words don't link keys here.
        /// </summary>
        public static VALNOTEC.ProPricer.General.TextEntry WorkflowDueDate
        {
            get { return GetEntry( "WorkflowDueDate" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry WorkflowStatus
        {
            get { return GetEntry( "WorkflowStatus" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry DailyQuantity
        {
            get { return GetEntry( "DailyQuantity" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry WeeklyQuantity
        {
            get { return GetEntry( "WeeklyQuantity" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry MonthlyQuantity
        {
            get { return GetEntry( "MonthlyQuantity" ); }
        }


        /// <summary>
        /// Action is also the name of a System delegate type. In expressions inside this class the
        /// simple name Action binds to this property, so code here that needs the delegate type in
        /// an expression must qualify it.
        /// </summary>
        public static VALNOTEC.ProPricer.General.TextEntry Action
        {
            get { return GetEntry( "Action" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry EndRefUnit
        {
            get { return GetEntry( "EndRefUnit" ); }
        }


        /// <summary>
        /// LearningCurveType, Slope, StartingUnit, StartRefUnit and EndRefUnit are scattered keys
        /// with no shared prefix. Curve, earlier, is a separate key.
        /// </summary>
        public static VALNOTEC.ProPricer.General.TextEntry LearningCurveType
        {
            get { return GetEntry( "LearningCurveType" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry Slope
        {
            get { return GetEntry( "Slope" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry StartingUnit
        {
            get { return GetEntry( "StartingUnit" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry StartRefUnit
        {
            get { return GetEntry( "StartRefUnit" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry TrackingStatus
        {
            get { return GetEntry( "TrackingStatus" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry WorkSchedule
        {
            get { return GetEntry( "WorkSchedule" ); }
        }


        /// <summary>
        /// BurdenCost and BurdenRate share a prefix with the Burden keys declared near the top of
        /// the class but are placed here. Where a property sits has no bearing on its key.
        /// </summary>
        public static VALNOTEC.ProPricer.General.TextEntry BurdenCost
        {
            get { return GetEntry( "BurdenCost" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry BurdenRate
        {
            get { return GetEntry( "BurdenRate" ); }
        }


        /// <summary>
        /// Period and PeriodUnit, further down, are separate keys. The longer literal isn't looked
        /// up by way of this one.
        /// </summary>
        public static VALNOTEC.ProPricer.General.TextEntry Period
        {
            get { return GetEntry( "Period" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry LaborCategory
        {
            get { return GetEntry( "LaborCategory" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry WorkScheduleTable
        {
            get { return GetEntry( "WorkScheduleTable" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry RateModifier
        {
            get { return GetEntry( "RateModifier" ); }
        }


        /// <summary>
        /// AvailableHours, HolidayHours, OtherHours, PtoHours, NonProductiveHours and TotalHours
        /// are six adjacent keys. Hours and HoursUnitsCost near the top are separate entries.
        /// </summary>
        public static VALNOTEC.ProPricer.General.TextEntry AvailableHours
        {
            get { return GetEntry( "AvailableHours" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry HolidayHours
        {
            get { return GetEntry( "HolidayHours" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry OtherHours
        {
            get { return GetEntry( "OtherHours" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry PtoHours
        {
            get { return GetEntry( "PtoHours" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry NonProductiveHours
        {
            get { return GetEntry( "NonProductiveHours" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry TotalHours
        {
            get { return GetEntry( "TotalHours" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry TaskSelection
        {
            get { return GetEntry( "TaskSelection" ); }
        }


        /// <summary>
        /// Password returns a TextEntry looked up by key, as every other property does. No field or
        /// stored value stands behind it in this class.
        /// </summary>
        public static VALNOTEC.ProPricer.General.TextEntry Password
        {
            get { return GetEntry( "Password" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry DaysPerWeek
        {
            get { return GetEntry( "DaysPerWeek" ); }
        }


        /// <summary>
        /// EnableMultiRentalCarQty, EnableWeeklyRentalCarRate and EnableMonthlyRentalCarRate are
        /// interleaved with DaysPerWeek and DaysPerMonth. Each of the five passes its own literal.
        /// </summary>
        public static VALNOTEC.ProPricer.General.TextEntry EnableMultiRentalCarQty
        {
            get { return GetEntry( "EnableMultiRentalCarQty" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry EnableWeeklyRentalCarRate
        {
            get { return GetEntry( "EnableWeeklyRentalCarRate" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry DaysPerMonth
        {
            get { return GetEntry( "DaysPerMonth" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry EnableMonthlyRentalCarRate
        {
            get { return GetEntry( "EnableMonthlyRentalCarRate" ); }
        }


        /// <summary>
        /// BestCaseFactor, BestCaseComment, WorstCaseFactor and WorstCaseComment form two parallel
        /// pairs, and each of the four is a separate literal.
        /// </summary>
        public static VALNOTEC.ProPricer.General.TextEntry BestCaseFactor
        {
            get { return GetEntry( "BestCaseFactor" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry BestCaseComment
        {
            get { return GetEntry( "BestCaseComment" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry WorstCaseFactor
        {
            get { return GetEntry( "WorstCaseFactor" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry WorstCaseComment
        {
            get { return GetEntry( "WorstCaseComment" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry ExtendedListPrice
        {
            get { return GetEntry( "ExtendedListPrice" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry UnitListCost
        {
            get { return GetEntry( "UnitListCost" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry ResourceSetTable
        {
            get { return GetEntry( "ResourceSetTable" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry BurdenCapPerHead
        {
            get { return GetEntry( "BurdenCapPerHead" ); }
        }


        /// <summary>
        /// BurdenRateBaseDate begins a run of RateBaseDate keys for DirectRate, EscalationRate,
        /// ExchangeRate and ScheduledRate. None of them is built from BaseDate, which is a separate
        /// key near the top.
        /// </summary>
        public static VALNOTEC.ProPricer.General.TextEntry BurdenRateBaseDate
        {
            get { return GetEntry( "BurdenRateBaseDate" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry DirectRateBaseDate
        {
            get { return GetEntry( "DirectRateBaseDate" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry EscalationRateBaseDate
        {
            get { return GetEntry( "EscalationRateBaseDate" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry ExchangeRateBaseDate
        {
            get { return GetEntry( "ExchangeRateBaseDate" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry ScheduledRateBaseDate
        {
            get { return GetEntry( "ScheduledRateBaseDate" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry BaseField
        {
            get { return GetEntry( "BaseField" ); }
        }


        /// <summary>
        /// ExistingFileAction, IncludeFolderInformation, LockProposalsInArchive,
        /// DeleteArchivedProposals and GlobalDataOptions are adjacent keys. LockDate, earlier,
        /// shares a word with one of them but nothing else.
        /// </summary>
        public static VALNOTEC.ProPricer.General.TextEntry ExistingFileAction
        {
            get { return GetEntry( "ExistingFileAction" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry IncludeFolderInformation
        {
            get { return GetEntry( "IncludeFolderInformation" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry LockProposalsInArchive
        {
            get { return GetEntry( "LockProposalsInArchive" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry DeleteArchivedProposals
        {
            get { return GetEntry( "DeleteArchivedProposals" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry GlobalDataOptions
        {
            get { return GetEntry( "GlobalDataOptions" ); }
        }


        /// <summary>
        /// JobName, JobDescription, ExecutedBy, StartTime, EndTime and HasErrors are adjacent keys.
        /// StartTime and EndTime are separate from StartDate and EndDate.
        /// </summary>
        public static VALNOTEC.ProPricer.General.TextEntry JobName
        {
            get { return GetEntry( "JobName" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry JobDescription
        {
            get { return GetEntry( "JobDescription" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry ExecutedBy
        {
            get { return GetEntry( "ExecutedBy" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry StartTime
        {
            get { return GetEntry( "StartTime" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry EndTime
        {
            get { return GetEntry( "EndTime" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry HasErrors
        {
            get { return GetEntry( "HasErrors" ); }
        }


        /// <summary>
        /// Unit differs from Units, UnitQty and the other Unit-prefixed keys above; the final s
        /// alone makes Units a different literal.
        /// </summary>
        public static VALNOTEC.ProPricer.General.TextEntry Unit
        {
            get { return GetEntry( "Unit" ); }
        }


        /// <summary>
        /// SummaryField, TaskField, ResourceField, BaseField and Field are all distinct keys, and
        /// none falls back to the plain Field entry.
        /// </summary>
        public static VALNOTEC.ProPricer.General.TextEntry SummaryField
        {
            get { return GetEntry( "SummaryField" ); }
        }


        public static VALNOTEC.ProPricer.General.TextEntry PeriodUnit
        {
            get { return GetEntry( "PeriodUnit" ); }
        }


        /// <summary>
        /// MaxMonthsSince is the last entry before GetEntry. A new entry needs only a getter with a
        /// literal of its own, since nothing else in the class lists the keys.
        /// </summary>
        public static VALNOTEC.ProPricer.General.TextEntry MaxMonthsSince
        {
            get { return GetEntry( "MaxMonthsSince" ); }
        }


        /// <summary>
        /// The new keyword hides an inherited GetEntry, and every getter above binds here because
        /// member lookup in this class finds this method before the base one. Hiding is fixed at
        /// compile time, so a call written as SRTextProvider.GetEntry still reaches the base
        /// member. Removing new would bring only a compiler warning; the hiding would stay.
        /// </summary>
        public new static VALNOTEC.ProPricer.General.TextEntry GetEntry( string key )
        {
            // The key goes on unchanged to the generic provider closed over this class; no check
            // for a null, empty or unknown key is made here. Any static fields of TextProvider<T>
            // exist once per type argument, so state kept for BOPropertyDescription is kept apart
            // from the state of other providers.
            return VALNOTEC.ProPricer.General.TextProvider<BOPropertyDescription>.GetEntry( key );
        }
    }
}
