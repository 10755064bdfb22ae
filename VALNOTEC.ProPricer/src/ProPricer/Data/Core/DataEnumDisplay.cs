/*
 * Maps display keys for enumeration members and a few named items to text entries, with one static
 * read-only property per key. Every getter passes its fixed key literal to the static GetEntry.
 * GetEntry forwards the key unchanged to TextProvider<DataEnumDisplay>.GetEntry, so all lookups
 * share one path and the class declares no fields or cached values of its own. The private
 * constructor gives the SRTextProvider base a ResourceManager for the resource base name written
 * in it, read from the assembly that defines this class. Keys follow the pattern TypeName_Member,
 * sometimes with a further suffix such as _Description, _Abbreviated or _PO for a variant text.
 */
namespace VALNOTEC.ProPricer.Data.Core {
    /// <summary>
    /// Being internal, it is reachable only from its own assembly, or from assemblies granted
    /// access to its internals. It derives from SRTextProvider, whose constructor takes the
    /// ResourceManager built below. Any behaviour beyond that comes from the base class and from
    /// TextProvider, not from code in this class.
    /// </summary>
    internal class DataEnumDisplay : VALNOTEC.ProPricer.General.SRTextProvider {
        /// <summary>
        /// The constructor is private, so no code outside this class can create an instance with
        /// new, and callers reach text only through the static members. The resource base name is
        /// written out in full and does not follow this class's own namespace, so if the embedded
        /// resource is renamed or moved, this string must change with it. The assembly comes from
        /// typeof(DataEnumDisplay) through GetTypeInfo. That ties the lookup to whichever assembly
        /// this class is compiled into, not to the assembly of the caller.
        /// </summary>
        private DataEnumDisplay() : base(new System.Resources.ResourceManager("VALNOTEC.ProPricer.Client.Resources.DataEnumDisplay", System.Reflection.IntrospectionExtensions.GetTypeInfo(typeof(DataEnumDisplay)).Assembly)) {
        }
        /// <summary>
        /// Entries for the four AssociatedCostFlags members: LinkQty, LinkSpread, None and
        /// Protected. Each getter takes its key only from the literal in its body, so renaming the
        /// property does not rename the key, and the literal and the resource entry must be kept in
        /// step by hand. The same holds for every property in this class.
        /// </summary>
        public static VALNOTEC.ProPricer.General.TextEntry AssociatedCostFlags_LinkQty {
            get {
                // The key is a compile-time constant, and each read of the property makes a fresh
                // GetEntry call rather than returning a stored result.
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("AssociatedCostFlags_LinkQty");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry AssociatedCostFlags_LinkSpread {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("AssociatedCostFlags_LinkSpread");
            }
        }
        /// <summary>
        /// The MaterialAssociatedCostFlags keys further down have no matching None property, so
        /// this None entry has no material counterpart.
        /// </summary>
        public static VALNOTEC.ProPricer.General.TextEntry AssociatedCostFlags_None {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("AssociatedCostFlags_None");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry AssociatedCostFlags_Protected {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("AssociatedCostFlags_Protected");
            }
        }
        /// <summary>
        /// BandRateTableElementType has two keys, Composite and Direct. RateBandRateType and
        /// DirectRateTableType below also use the Composite and Direct suffixes, but each is a key
        /// of its own. The three can therefore resolve to different text, and changing one resource
        /// string leaves the others as they are.
        /// </summary>
        public static VALNOTEC.ProPricer.General.TextEntry BandRateTableElementType_Composite {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("BandRateTableElementType_Composite");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry BandRateTableElementType_Direct {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("BandRateTableElementType_Direct");
            }
        }
        /// <summary>
        /// CommonMaterialLibrary has a Name key and a Description key rather than one key per
        /// member. The curve entries that follow use the same paired layout.
        /// </summary>
        public static VALNOTEC.ProPricer.General.TextEntry CommonMaterialLibrary_Description {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CommonMaterialLibrary_Description");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CommonMaterialLibrary_Name {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CommonMaterialLibrary_Name");
            }
        }
        /// <summary>
        /// First block of ContractType keys: CPAF, CPFF, CPIF, FFP, FPIF, IDIQ, TM and None. A
        /// second block of twelve more ContractType keys, from CPIF_PI to OC, sits much later in
        /// the class, so a search for one contract type's text should cover both places.
        /// </summary>
        public static VALNOTEC.ProPricer.General.TextEntry ContractType_CPAF {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("ContractType_CPAF");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry ContractType_CPFF {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("ContractType_CPFF");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry ContractType_CPIF {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("ContractType_CPIF");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry ContractType_FFP {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("ContractType_FFP");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry ContractType_FPIF {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("ContractType_FPIF");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry ContractType_IDIQ {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("ContractType_IDIQ");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry ContractType_TM {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("ContractType_TM");
            }
        }
        /// <summary>
        /// None comes last in this block rather than first. Position in the class has no effect on
        /// lookup, since each property names its key directly.
        /// </summary>
        public static VALNOTEC.ProPricer.General.TextEntry ContractType_None {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("ContractType_None");
            }
        }
        /// <summary>
        /// Start of the curve entries: nineteen numbered pairs from Curve05_95 to Curve95_05 in
        /// steps of five, each with a _Description key followed by a _Name key. The two numbers in
        /// each name appear reversed in the pair at the other end of the list, for example
        /// Curve05_95 and Curve95_05.
        /// </summary>
        public static VALNOTEC.ProPricer.General.TextEntry Curve05_95_Description {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("Curve05_95_Description");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry Curve05_95_Name {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("Curve05_95_Name");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry Curve10_90_Description {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("Curve10_90_Description");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry Curve10_90_Name {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("Curve10_90_Name");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry Curve15_85_Description {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("Curve15_85_Description");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry Curve15_85_Name {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("Curve15_85_Name");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry Curve20_80_Description {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("Curve20_80_Description");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry Curve20_80_Name {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("Curve20_80_Name");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry Curve25_75_Description {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("Curve25_75_Description");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry Curve25_75_Name {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("Curve25_75_Name");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry Curve30_70_Description {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("Curve30_70_Description");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry Curve30_70_Name {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("Curve30_70_Name");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry Curve35_65_Description {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("Curve35_65_Description");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry Curve35_65_Name {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("Curve35_65_Name");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry Curve40_60_Description {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("Curve40_60_Description");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry Curve40_60_Name {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("Curve40_60_Name");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry Curve45_55_Description {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("Curve45_55_Description");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry Curve45_55_Name {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("Curve45_55_Name");
            }
        }
        /// <summary>
        /// Curve50_50 is the midpoint of the numbered series. Its Name and Description keys are
        /// separate from the CurveEven pair further on, so the two can carry different text.
        /// </summary>
        public static VALNOTEC.ProPricer.General.TextEntry Curve50_50_Description {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("Curve50_50_Description");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry Curve50_50_Name {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("Curve50_50_Name");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry Curve55_45_Description {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("Curve55_45_Description");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry Curve55_45_Name {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("Curve55_45_Name");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry Curve60_40_Description {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("Curve60_40_Description");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry Curve60_40_Name {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("Curve60_40_Name");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry Curve65_35_Description {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("Curve65_35_Description");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry Curve65_35_Name {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("Curve65_35_Name");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry Curve70_30_Description {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("Curve70_30_Description");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry Curve70_30_Name {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("Curve70_30_Name");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry Curve75_25_Description {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("Curve75_25_Description");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry Curve75_25_Name {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("Curve75_25_Name");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry Curve80_20_Description {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("Curve80_20_Description");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry Curve80_20_Name {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("Curve80_20_Name");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry Curve85_15_Description {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("Curve85_15_Description");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry Curve85_15_Name {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("Curve85_15_Name");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry Curve90_10_Description {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("Curve90_10_Description");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry Curve90_10_Name {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("Curve90_10_Name");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry Curve95_05_Description {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("Curve95_05_Description");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry Curve95_05_Name {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("Curve95_05_Name");
            }
        }
        /// <summary>
        /// CurveEven is the only curve key without numbers, and like the others it has a
        /// Description key followed by a Name key.
        /// </summary>
        public static VALNOTEC.ProPricer.General.TextEntry CurveEven_Description {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CurveEven_Description");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CurveEven_Name {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CurveEven_Name");
            }
        }
        /// <summary>
        /// CurveType has System and User keys. SourceType and CurrencyType later reuse the same two
        /// suffixes, each under its own key.
        /// </summary>
        public static VALNOTEC.ProPricer.General.TextEntry CurveType_System {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CurveType_System");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CurveType_User {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CurveType_User");
            }
        }
        /// <summary>
        /// Three CustomFieldType keys: Material, MaterialCostSource and Vendor. MaterialFieldType
        /// further on has AssemblyPart, Cost and Vendor, so Vendor is the only suffix the two
        /// groups share.
        /// </summary>
        public static VALNOTEC.ProPricer.General.TextEntry CustomFieldType_Material {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CustomFieldType_Material");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CustomFieldType_MaterialCostSource {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CustomFieldType_MaterialCostSource");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CustomFieldType_Vendor {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CustomFieldType_Vendor");
            }
        }
        /// <summary>
        /// RateType has keys for Cost, Hours and Units, in alphabetical order.
        /// </summary>
        public static VALNOTEC.ProPricer.General.TextEntry RateType_Cost {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("RateType_Cost");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry RateType_Hours {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("RateType_Hours");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry RateType_Units {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("RateType_Units");
            }
        }
        /// <summary>
        /// FiscalYearDefinition has only the FirstMonth and LastMonth keys. No month values are
        /// handled in this class.
        /// </summary>
        public static VALNOTEC.ProPricer.General.TextEntry FiscalYearDefinition_FirstMonth {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("FiscalYearDefinition_FirstMonth");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry FiscalYearDefinition_LastMonth {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("FiscalYearDefinition_LastMonth");
            }
        }
        /// <summary>
        /// MakeBuy lists Buy before Make, which follows alphabetical order rather than the order in
        /// the type name.
        /// </summary>
        public static VALNOTEC.ProPricer.General.TextEntry MakeBuy_Buy {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("MakeBuy_Buy");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry MakeBuy_Make {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("MakeBuy_Make");
            }
        }
        /// <summary>
        /// MaterialAssociatedCostFlags has LinkQty, LinkSpread and Protected. These match
        /// AssociatedCostFlags keys but sit under a separate prefix, so editing one set of texts
        /// does not change the other.
        /// </summary>
        public static VALNOTEC.ProPricer.General.TextEntry MaterialAssociatedCostFlags_LinkQty {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("MaterialAssociatedCostFlags_LinkQty");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry MaterialAssociatedCostFlags_LinkSpread {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("MaterialAssociatedCostFlags_LinkSpread");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry MaterialAssociatedCostFlags_Protected {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("MaterialAssociatedCostFlags_Protected");
            }
        }
        /// <summary>
        /// MaterialCostSourceType has Other, PO and Quote. The MaterialCostSourceStatus keys
        /// further on add a _PO variant for Current and for Expired, giving those statuses a second
        /// text.
        /// </summary>
        public static VALNOTEC.ProPricer.General.TextEntry MaterialCostSourceType_Other {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("MaterialCostSourceType_Other");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry MaterialCostSourceType_PO {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("MaterialCostSourceType_PO");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry MaterialCostSourceType_Quote {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("MaterialCostSourceType_Quote");
            }
        }
        /// <summary>
        /// MaterialFieldType has three keys: AssemblyPart, Cost and Vendor.
        /// </summary>
        public static VALNOTEC.ProPricer.General.TextEntry MaterialFieldType_AssemblyPart {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("MaterialFieldType_AssemblyPart");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry MaterialFieldType_Cost {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("MaterialFieldType_Cost");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry MaterialFieldType_Vendor {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("MaterialFieldType_Vendor");
            }
        }
        /// <summary>
        /// MaterialType has Assembly and Part. MaterialFieldType_AssemblyPart above is a separate
        /// key and is not built from these two.
        /// </summary>
        public static VALNOTEC.ProPricer.General.TextEntry MaterialType_Assembly {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("MaterialType_Assembly");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry MaterialType_Part {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("MaterialType_Part");
            }
        }
        /// <summary>
        /// ResourceSetElementType lists ResourceSet before Resource. Order in the class has no
        /// bearing on lookup.
        /// </summary>
        public static VALNOTEC.ProPricer.General.TextEntry ResourceSetElementType_ResourceSet {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("ResourceSetElementType_ResourceSet");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry ResourceSetElementType_Resource {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("ResourceSetElementType_Resource");
            }
        }
        /// <summary>
        /// ProfitType has Cost and Sell keys.
        /// </summary>
        public static VALNOTEC.ProPricer.General.TextEntry ProfitType_Cost {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("ProfitType_Cost");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry ProfitType_Sell {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("ProfitType_Sell");
            }
        }
        /// <summary>
        /// RateBandRateType has Composite and Direct keys, separate from the
        /// BandRateTableElementType keys that use the same suffixes.
        /// </summary>
        public static VALNOTEC.ProPricer.General.TextEntry RateBandRateType_Composite {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("RateBandRateType_Composite");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry RateBandRateType_Direct {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("RateBandRateType_Direct");
            }
        }
        /// <summary>
        /// First nine ReportCategory keys: Adhoc, CostBreakdown, Travel, Task, Material, Summary,
        /// GovernmentFormats, Miscellaneous and Rate. Custom, Comparison and ComparisonProject are
        /// declared separately later, so the full set of report categories spans several places in
        /// the class.
        /// </summary>
        public static VALNOTEC.ProPricer.General.TextEntry ReportCategory_Adhoc {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("ReportCategory_Adhoc");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry ReportCategory_CostBreakdown {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("ReportCategory_CostBreakdown");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry ReportCategory_Travel {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("ReportCategory_Travel");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry ReportCategory_Task {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("ReportCategory_Task");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry ReportCategory_Material {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("ReportCategory_Material");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry ReportCategory_Summary {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("ReportCategory_Summary");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry ReportCategory_GovernmentFormats {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("ReportCategory_GovernmentFormats");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry ReportCategory_Miscellaneous {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("ReportCategory_Miscellaneous");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry ReportCategory_Rate {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("ReportCategory_Rate");
            }
        }
        /// <summary>
        /// ResourceGroupBaseFilterItemType covers Resource, ResourceClass and ResourceType.
        /// ThreePointEstimateFilterItemType near the end repeats those three suffixes under its own
        /// prefix.
        /// </summary>
        public static VALNOTEC.ProPricer.General.TextEntry ResourceGroupBaseFilterItemType_Resource {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("ResourceGroupBaseFilterItemType_Resource");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry ResourceGroupBaseFilterItemType_ResourceClass {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("ResourceGroupBaseFilterItemType_ResourceClass");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry ResourceGroupBaseFilterItemType_ResourceType {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("ResourceGroupBaseFilterItemType_ResourceType");
            }
        }
        /// <summary>
        /// ResourceType keys: Labor, Labor_4, Material, Other, Subcontractor and Travel.
        /// Interdivisional is declared later on its own.
        /// </summary>
        public static VALNOTEC.ProPricer.General.TextEntry ResourceType_Labor {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("ResourceType_Labor");
            }
        }
        /// <summary>
        /// ResourceType_Labor_4 is a separate key from ResourceType_Labor. The suffix is part of
        /// the literal and nothing here derives one key from the other, so each needs its own
        /// resource entry.
        /// </summary>
        public static VALNOTEC.ProPricer.General.TextEntry ResourceType_Labor_4 {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("ResourceType_Labor_4");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry ResourceType_Material {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("ResourceType_Material");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry ResourceType_Other {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("ResourceType_Other");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry ResourceType_Subcontractor {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("ResourceType_Subcontractor");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry ResourceType_Travel {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("ResourceType_Travel");
            }
        }
        /// <summary>
        /// SpreadMethod keys: Load, LoadingCurve, None, RepeatingAvg and WeightedAvg. Only Load and
        /// None have _Description keys, which are declared later; the other three have no
        /// description property in this class.
        /// </summary>
        public static VALNOTEC.ProPricer.General.TextEntry SpreadMethod_Load {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("SpreadMethod_Load");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry SpreadMethod_LoadingCurve {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("SpreadMethod_LoadingCurve");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry SpreadMethod_None {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("SpreadMethod_None");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry SpreadMethod_RepeatingAvg {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("SpreadMethod_RepeatingAvg");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry SpreadMethod_WeightedAvg {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("SpreadMethod_WeightedAvg");
            }
        }
        /// <summary>
        /// TaskType has Regular and Summary. AutogroupTaskType later adds Any alongside the same
        /// two suffixes.
        /// </summary>
        public static VALNOTEC.ProPricer.General.TextEntry TaskType_Regular {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("TaskType_Regular");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry TaskType_Summary {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("TaskType_Summary");
            }
        }
        /// <summary>
        /// TaskTextCategory has two keys, BOE and SOW.
        /// </summary>
        public static VALNOTEC.ProPricer.General.TextEntry TaskTextCategory_BOE {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("TaskTextCategory_BOE");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry TaskTextCategory_SOW {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("TaskTextCategory_SOW");
            }
        }
        /// <summary>
        /// TimeUnit has keys for Day, Month, Quarter and Year, while TimeUnit_Undefined is declared
        /// apart from these, further down. PeriodUnit near the end is a separate set and includes
        /// FiscalYear.
        /// </summary>
        public static VALNOTEC.ProPricer.General.TextEntry TimeUnit_Day {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("TimeUnit_Day");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry TimeUnit_Month {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("TimeUnit_Month");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry TimeUnit_Quarter {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("TimeUnit_Quarter");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry TimeUnit_Year {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("TimeUnit_Year");
            }
        }
        /// <summary>
        /// Six TravelExpenseType keys: Airfare, Hotel, Mileage, Miscellaneous, PerDiem and
        /// RentalCar.
        /// </summary>
        public static VALNOTEC.ProPricer.General.TextEntry TravelExpenseType_Airfare {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("TravelExpenseType_Airfare");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry TravelExpenseType_Hotel {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("TravelExpenseType_Hotel");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry TravelExpenseType_Mileage {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("TravelExpenseType_Mileage");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry TravelExpenseType_Miscellaneous {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("TravelExpenseType_Miscellaneous");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry TravelExpenseType_PerDiem {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("TravelExpenseType_PerDiem");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry TravelExpenseType_RentalCar {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("TravelExpenseType_RentalCar");
            }
        }
        /// <summary>
        /// Ten TravelMiscQtyFormula keys, most of which share suffixes with the
        /// TravelExpenseQtyFormula keys that follow. PeopleMultiplyDays appears only here, while
        /// TravelExpenseQtyFormula has PeopleDays and RentalCar instead. The two sets are separate
        /// keys and may carry different text for the same suffix.
        /// </summary>
        public static VALNOTEC.ProPricer.General.TextEntry TravelMiscQtyFormula_Days {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("TravelMiscQtyFormula_Days");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry TravelMiscQtyFormula_One {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("TravelMiscQtyFormula_One");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry TravelMiscQtyFormula_People {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("TravelMiscQtyFormula_People");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry TravelMiscQtyFormula_PeopleMultiplyDays {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("TravelMiscQtyFormula_PeopleMultiplyDays");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry TravelMiscQtyFormula_Zero {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("TravelMiscQtyFormula_Zero");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry TravelMiscQtyFormula_PeopleDaysExceptLast {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("TravelMiscQtyFormula_PeopleDaysExceptLast");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry TravelMiscQtyFormula_FirstAndLastDays {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("TravelMiscQtyFormula_FirstAndLastDays");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry TravelMiscQtyFormula_DaysExceptFirstAndLast {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("TravelMiscQtyFormula_DaysExceptFirstAndLast");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry TravelMiscQtyFormula_PeopleFirstAndLastDays {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("TravelMiscQtyFormula_PeopleFirstAndLastDays");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry TravelMiscQtyFormula_PeopleDaysExceptFirstAndLast {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("TravelMiscQtyFormula_PeopleDaysExceptFirstAndLast");
            }
        }
        /// <summary>
        /// Eleven TravelExpenseQtyFormula keys, starting with Zero and ending with
        /// PeopleDaysExceptFirstAndLast.
        /// </summary>
        public static VALNOTEC.ProPricer.General.TextEntry TravelExpenseQtyFormula_Zero {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("TravelExpenseQtyFormula_Zero");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry TravelExpenseQtyFormula_PeopleDays {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("TravelExpenseQtyFormula_PeopleDays");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry TravelExpenseQtyFormula_One {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("TravelExpenseQtyFormula_One");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry TravelExpenseQtyFormula_People {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("TravelExpenseQtyFormula_People");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry TravelExpenseQtyFormula_Days {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("TravelExpenseQtyFormula_Days");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry TravelExpenseQtyFormula_RentalCar {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("TravelExpenseQtyFormula_RentalCar");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry TravelExpenseQtyFormula_PeopleDaysExceptLast {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("TravelExpenseQtyFormula_PeopleDaysExceptLast");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry TravelExpenseQtyFormula_FirstAndLastDays {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("TravelExpenseQtyFormula_FirstAndLastDays");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry TravelExpenseQtyFormula_DaysExceptFirstAndLast {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("TravelExpenseQtyFormula_DaysExceptFirstAndLast");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry TravelExpenseQtyFormula_PeopleFirstAndLastDays {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("TravelExpenseQtyFormula_PeopleFirstAndLastDays");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry TravelExpenseQtyFormula_PeopleDaysExceptFirstAndLast {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("TravelExpenseQtyFormula_PeopleDaysExceptFirstAndLast");
            }
        }
        /// <summary>
        /// VendorStatus has Approved, Disapproved and Unknown.
        /// </summary>
        public static VALNOTEC.ProPricer.General.TextEntry VendorStatus_Approved {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("VendorStatus_Approved");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry VendorStatus_Disapproved {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("VendorStatus_Disapproved");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry VendorStatus_Unknown {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("VendorStatus_Unknown");
            }
        }
        /// <summary>
        /// MaterialCostSourceStatus has four keys: Current and Expired, each with a _PO variant.
        /// The variant is a key of its own, so the same status shown with and without the _PO
        /// suffix can read differently.
        /// </summary>
        public static VALNOTEC.ProPricer.General.TextEntry MaterialCostSourceStatus_Current {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("MaterialCostSourceStatus_Current");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry MaterialCostSourceStatus_Current_PO {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("MaterialCostSourceStatus_Current_PO");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry MaterialCostSourceStatus_Expired {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("MaterialCostSourceStatus_Expired");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry MaterialCostSourceStatus_Expired_PO {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("MaterialCostSourceStatus_Expired_PO");
            }
        }
        /// <summary>
        /// Seven MaterialCostSourceQuantityMatch keys: None, Exact, ExactGreaterThan, ExactLessThan
        /// and Range. ExactGreaterThan and ExactLessThan also each have an _Abbreviated variant.
        /// </summary>
        public static VALNOTEC.ProPricer.General.TextEntry MaterialCostSourceQuantityMatch_None {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("MaterialCostSourceQuantityMatch_None");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry MaterialCostSourceQuantityMatch_Exact {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("MaterialCostSourceQuantityMatch_Exact");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry MaterialCostSourceQuantityMatch_ExactGreaterThan {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("MaterialCostSourceQuantityMatch_ExactGreaterThan");
            }
        }
        /// <summary>
        /// The _Abbreviated key is a second text for the same member. The two getters are
        /// independent, so choosing between the full and the abbreviated form is left to the
        /// caller.
        /// </summary>
        public static VALNOTEC.ProPricer.General.TextEntry MaterialCostSourceQuantityMatch_ExactGreaterThan_Abbreviated {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("MaterialCostSourceQuantityMatch_ExactGreaterThan_Abbreviated");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry MaterialCostSourceQuantityMatch_ExactLessThan {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("MaterialCostSourceQuantityMatch_ExactLessThan");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry MaterialCostSourceQuantityMatch_ExactLessThan_Abbreviated {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("MaterialCostSourceQuantityMatch_ExactLessThan_Abbreviated");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry MaterialCostSourceQuantityMatch_Range {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("MaterialCostSourceQuantityMatch_Range");
            }
        }
        /// <summary>
        /// MaterialCostSourcePriority has MostRecent, LeadTime, LeadTime_Abbreviated and
        /// LowestCost. Only LeadTime has an abbreviated form in this group.
        /// </summary>
        public static VALNOTEC.ProPricer.General.TextEntry MaterialCostSourcePriority_MostRecent {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("MaterialCostSourcePriority_MostRecent");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry MaterialCostSourcePriority_LeadTime {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("MaterialCostSourcePriority_LeadTime");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry MaterialCostSourcePriority_LeadTime_Abbreviated {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("MaterialCostSourcePriority_LeadTime_Abbreviated");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry MaterialCostSourcePriority_LowestCost {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("MaterialCostSourcePriority_LowestCost");
            }
        }
        /// <summary>
        /// LocationType has Domestic and Foreign.
        /// </summary>
        public static VALNOTEC.ProPricer.General.TextEntry LocationType_Domestic {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("LocationType_Domestic");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry LocationType_Foreign {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("LocationType_Foreign");
            }
        }
        /// <summary>
        /// AutogroupPosition has AfterExistingGroups and BeforeExistingGroups.
        /// ResourceAllocationPosition later has AfterGroups and BeforeGroups under its own keys.
        /// </summary>
        public static VALNOTEC.ProPricer.General.TextEntry AutogroupPosition_AfterExistingGroups {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("AutogroupPosition_AfterExistingGroups");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry AutogroupPosition_BeforeExistingGroups {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("AutogroupPosition_BeforeExistingGroups");
            }
        }
        /// <summary>
        /// BurdenCostElementType keys: Composite, Regular, RegularCapped and Subtotal. CostLevel
        /// and RateModifier share this prefix but are declared much later.
        /// </summary>
        public static VALNOTEC.ProPricer.General.TextEntry BurdenCostElementType_Composite {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("BurdenCostElementType_Composite");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry BurdenCostElementType_Regular {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("BurdenCostElementType_Regular");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry BurdenCostElementType_RegularCapped {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("BurdenCostElementType_RegularCapped");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry BurdenCostElementType_Subtotal {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("BurdenCostElementType_Subtotal");
            }
        }
        /// <summary>
        /// CustomFieldDataType has Number, Text, Date and List. SummaryFieldDataType uses the same
        /// four suffixes in a different order, and ResourceFieldDataType uses only Number and Text.
        /// All three groups are separate keys.
        /// </summary>
        public static VALNOTEC.ProPricer.General.TextEntry CustomFieldDataType_Number {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CustomFieldDataType_Number");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CustomFieldDataType_Text {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CustomFieldDataType_Text");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CustomFieldDataType_Date {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CustomFieldDataType_Date");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CustomFieldDataType_List {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CustomFieldDataType_List");
            }
        }
        /// <summary>
        /// DirectRateTableType adds TimeAndMaterial to Composite and Direct.
        /// </summary>
        public static VALNOTEC.ProPricer.General.TextEntry DirectRateTableType_Composite {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("DirectRateTableType_Composite");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry DirectRateTableType_Direct {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("DirectRateTableType_Direct");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry DirectRateTableType_TimeAndMaterial {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("DirectRateTableType_TimeAndMaterial");
            }
        }
        /// <summary>
        /// LaborResDisplay has Default, EquivHeads and Hours. ResourceAmountType later spells its
        /// similar suffix EquivalentHeads, so the two keys cannot be swapped for one another.
        /// </summary>
        public static VALNOTEC.ProPricer.General.TextEntry LaborResDisplay_Default {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("LaborResDisplay_Default");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry LaborResDisplay_EquivHeads {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("LaborResDisplay_EquivHeads");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry LaborResDisplay_Hours {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("LaborResDisplay_Hours");
            }
        }
        /// <summary>
        /// SummaryFieldSortType has Alphabetic and Numeric.
        /// </summary>
        public static VALNOTEC.ProPricer.General.TextEntry SummaryFieldSortType_Alphabetic {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("SummaryFieldSortType_Alphabetic");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry SummaryFieldSortType_Numeric {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("SummaryFieldSortType_Numeric");
            }
        }
        /// <summary>
        /// NameType has None, Text and AutoNumber.
        /// </summary>
        public static VALNOTEC.ProPricer.General.TextEntry NameType_None {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("NameType_None");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry NameType_Text {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("NameType_Text");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry NameType_AutoNumber {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("NameType_AutoNumber");
            }
        }
        /// <summary>
        /// MaterialCostRuleNameType has None, Autogenerate and Manual. It is separate from NameType
        /// above even though both groups start with None.
        /// </summary>
        public static VALNOTEC.ProPricer.General.TextEntry MaterialCostRuleNameType_None {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("MaterialCostRuleNameType_None");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry MaterialCostRuleNameType_Autogenerate {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("MaterialCostRuleNameType_Autogenerate");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry MaterialCostRuleNameType_Manual {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("MaterialCostRuleNameType_Manual");
            }
        }
        /// <summary>
        /// TextCase has Lower, None and Upper, in alphabetical order.
        /// </summary>
        public static VALNOTEC.ProPricer.General.TextEntry TextCase_Lower {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("TextCase_Lower");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry TextCase_None {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("TextCase_None");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry TextCase_Upper {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("TextCase_Upper");
            }
        }
        /// <summary>
        /// TextFormatType has Plain and Rich.
        /// </summary>
        public static VALNOTEC.ProPricer.General.TextEntry TextFormatType_Plain {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("TextFormatType_Plain");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry TextFormatType_Rich {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("TextFormatType_Rich");
            }
        }
        /// <summary>
        /// TextTrimming has Both, End, None and Start.
        /// </summary>
        public static VALNOTEC.ProPricer.General.TextEntry TextTrimming_Both {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("TextTrimming_Both");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry TextTrimming_End {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("TextTrimming_End");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry TextTrimming_None {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("TextTrimming_None");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry TextTrimming_Start {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("TextTrimming_Start");
            }
        }
        /// <summary>
        /// BidCurrencyLevel has DirectCost and TotalPrice.
        /// </summary>
        public static VALNOTEC.ProPricer.General.TextEntry BidCurrencyLevel_DirectCost {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("BidCurrencyLevel_DirectCost");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry BidCurrencyLevel_TotalPrice {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("BidCurrencyLevel_TotalPrice");
            }
        }
        /// <summary>
        /// AutogroupOverrideFlags has Factor, FactorTable and Both. Both has its own key, and no
        /// code in this class assembles its text from the Factor and FactorTable entries.
        /// </summary>
        public static VALNOTEC.ProPricer.General.TextEntry AutogroupOverrideFlags_Factor {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("AutogroupOverrideFlags_Factor");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry AutogroupOverrideFlags_FactorTable {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("AutogroupOverrideFlags_FactorTable");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry AutogroupOverrideFlags_Both {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("AutogroupOverrideFlags_Both");
            }
        }
        /// <summary>
        /// Ten SelectionCriteriaComparatorType keys, in alphabetical order from Contains to
        /// NotInList. SelectionCriteriaLogicalOperator and SelectionCriteriaFunctionType are
        /// separate groups, the latter near the end.
        /// </summary>
        public static VALNOTEC.ProPricer.General.TextEntry SelectionCriteriaComparatorType_Contains {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("SelectionCriteriaComparatorType_Contains");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry SelectionCriteriaComparatorType_Equal {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("SelectionCriteriaComparatorType_Equal");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry SelectionCriteriaComparatorType_GreaterOrEqual {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("SelectionCriteriaComparatorType_GreaterOrEqual");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry SelectionCriteriaComparatorType_GreaterThan {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("SelectionCriteriaComparatorType_GreaterThan");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry SelectionCriteriaComparatorType_InList {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("SelectionCriteriaComparatorType_InList");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry SelectionCriteriaComparatorType_LessOrEqual {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("SelectionCriteriaComparatorType_LessOrEqual");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry SelectionCriteriaComparatorType_LessThan {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("SelectionCriteriaComparatorType_LessThan");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry SelectionCriteriaComparatorType_MatchPattern {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("SelectionCriteriaComparatorType_MatchPattern");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry SelectionCriteriaComparatorType_NotEqual {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("SelectionCriteriaComparatorType_NotEqual");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry SelectionCriteriaComparatorType_NotInList {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("SelectionCriteriaComparatorType_NotInList");
            }
        }
        /// <summary>
        /// SelectionCriteriaLogicalOperator has And and Or.
        /// </summary>
        public static VALNOTEC.ProPricer.General.TextEntry SelectionCriteriaLogicalOperator_And {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("SelectionCriteriaLogicalOperator_And");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry SelectionCriteriaLogicalOperator_Or {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("SelectionCriteriaLogicalOperator_Or");
            }
        }
        /// <summary>
        /// SummaryFieldDataType has Text, Number, Date and List.
        /// </summary>
        public static VALNOTEC.ProPricer.General.TextEntry SummaryFieldDataType_Text {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("SummaryFieldDataType_Text");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry SummaryFieldDataType_Number {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("SummaryFieldDataType_Number");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry SummaryFieldDataType_Date {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("SummaryFieldDataType_Date");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry SummaryFieldDataType_List {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("SummaryFieldDataType_List");
            }
        }
        /// <summary>
        /// ResourceFieldDataType has only Number and Text.
        /// </summary>
        public static VALNOTEC.ProPricer.General.TextEntry ResourceFieldDataType_Number {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("ResourceFieldDataType_Number");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry ResourceFieldDataType_Text {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("ResourceFieldDataType_Text");
            }
        }
        /// <summary>
        /// ResourceAmountType has EquivalentHeads and Units.
        /// </summary>
        public static VALNOTEC.ProPricer.General.TextEntry ResourceAmountType_EquivalentHeads {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("ResourceAmountType_EquivalentHeads");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry ResourceAmountType_Units {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("ResourceAmountType_Units");
            }
        }
        /// <summary>
        /// First three ResourceAssignmentSourceType keys: Direct, Travel and Material. Group,
        /// Formula, ResourceSet, Activity and ResourceAllocation are declared in later places, for
        /// eight keys in all under this prefix.
        /// </summary>
        public static VALNOTEC.ProPricer.General.TextEntry ResourceAssignmentSourceType_Direct {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("ResourceAssignmentSourceType_Direct");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry ResourceAssignmentSourceType_Travel {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("ResourceAssignmentSourceType_Travel");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry ResourceAssignmentSourceType_Material {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("ResourceAssignmentSourceType_Material");
            }
        }
        /// <summary>
        /// Country entries, one CountryCode key per three-letter suffix, ordered alphabetically
        /// from ABW to ZWE. The list is fixed in code. A country with no property here has no typed
        /// accessor, though its key can still be passed to the public GetEntry directly.
        /// </summary>
        public static VALNOTEC.ProPricer.General.TextEntry CountryCode_ABW {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CountryCode_ABW");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CountryCode_AFG {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CountryCode_AFG");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CountryCode_AGO {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CountryCode_AGO");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CountryCode_AIA {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CountryCode_AIA");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CountryCode_ALB {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CountryCode_ALB");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CountryCode_AND {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CountryCode_AND");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CountryCode_ANT {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CountryCode_ANT");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CountryCode_ARE {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CountryCode_ARE");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CountryCode_ARG {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CountryCode_ARG");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CountryCode_ARM {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CountryCode_ARM");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CountryCode_ASM {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CountryCode_ASM");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CountryCode_ATA {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CountryCode_ATA");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CountryCode_ATF {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CountryCode_ATF");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CountryCode_ATG {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CountryCode_ATG");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CountryCode_AUS {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CountryCode_AUS");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CountryCode_AUT {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CountryCode_AUT");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CountryCode_AZE {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CountryCode_AZE");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CountryCode_BDI {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CountryCode_BDI");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CountryCode_BEL {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CountryCode_BEL");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CountryCode_BEN {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CountryCode_BEN");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CountryCode_BFA {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CountryCode_BFA");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CountryCode_BGD {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CountryCode_BGD");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CountryCode_BGR {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CountryCode_BGR");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CountryCode_BHR {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CountryCode_BHR");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CountryCode_BHS {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CountryCode_BHS");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CountryCode_BIH {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CountryCode_BIH");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CountryCode_BLR {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CountryCode_BLR");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CountryCode_BLZ {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CountryCode_BLZ");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CountryCode_BMU {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CountryCode_BMU");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CountryCode_BOL {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CountryCode_BOL");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CountryCode_BRA {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CountryCode_BRA");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CountryCode_BRB {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CountryCode_BRB");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CountryCode_BRN {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CountryCode_BRN");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CountryCode_BTN {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CountryCode_BTN");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CountryCode_BVT {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CountryCode_BVT");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CountryCode_BWA {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CountryCode_BWA");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CountryCode_CAF {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CountryCode_CAF");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CountryCode_CAN {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CountryCode_CAN");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CountryCode_CCK {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CountryCode_CCK");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CountryCode_CHE {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CountryCode_CHE");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CountryCode_CHL {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CountryCode_CHL");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CountryCode_CHN {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CountryCode_CHN");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CountryCode_CIV {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CountryCode_CIV");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CountryCode_CMR {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CountryCode_CMR");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CountryCode_COD {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CountryCode_COD");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CountryCode_COG {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CountryCode_COG");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CountryCode_COK {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CountryCode_COK");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CountryCode_COL {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CountryCode_COL");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CountryCode_COM {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CountryCode_COM");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CountryCode_CPV {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CountryCode_CPV");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CountryCode_CRI {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CountryCode_CRI");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CountryCode_CUB {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CountryCode_CUB");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CountryCode_CXR {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CountryCode_CXR");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CountryCode_CYM {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CountryCode_CYM");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CountryCode_CYP {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CountryCode_CYP");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CountryCode_CZE {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CountryCode_CZE");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CountryCode_DEU {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CountryCode_DEU");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CountryCode_DJI {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CountryCode_DJI");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CountryCode_DMA {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CountryCode_DMA");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CountryCode_DNK {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CountryCode_DNK");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CountryCode_DOM {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CountryCode_DOM");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CountryCode_DZA {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CountryCode_DZA");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CountryCode_ECU {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CountryCode_ECU");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CountryCode_EGY {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CountryCode_EGY");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CountryCode_ERI {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CountryCode_ERI");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CountryCode_ESH {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CountryCode_ESH");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CountryCode_ESP {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CountryCode_ESP");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CountryCode_EST {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CountryCode_EST");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CountryCode_ETH {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CountryCode_ETH");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CountryCode_FIN {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CountryCode_FIN");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CountryCode_FJI {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CountryCode_FJI");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CountryCode_FLK {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CountryCode_FLK");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CountryCode_FRA {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CountryCode_FRA");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CountryCode_FRO {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CountryCode_FRO");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CountryCode_FSM {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CountryCode_FSM");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CountryCode_GAB {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CountryCode_GAB");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CountryCode_GBR {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CountryCode_GBR");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CountryCode_GEO {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CountryCode_GEO");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CountryCode_GHA {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CountryCode_GHA");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CountryCode_GIB {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CountryCode_GIB");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CountryCode_GIN {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CountryCode_GIN");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CountryCode_GLP {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CountryCode_GLP");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CountryCode_GMB {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CountryCode_GMB");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CountryCode_GNB {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CountryCode_GNB");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CountryCode_GNQ {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CountryCode_GNQ");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CountryCode_GRC {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CountryCode_GRC");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CountryCode_GRD {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CountryCode_GRD");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CountryCode_GRL {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CountryCode_GRL");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CountryCode_GTM {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CountryCode_GTM");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CountryCode_GUF {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CountryCode_GUF");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CountryCode_GUM {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CountryCode_GUM");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CountryCode_GUY {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CountryCode_GUY");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CountryCode_HKG {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CountryCode_HKG");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CountryCode_HMD {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CountryCode_HMD");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CountryCode_HND {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CountryCode_HND");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CountryCode_HRV {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CountryCode_HRV");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CountryCode_HTI {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CountryCode_HTI");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CountryCode_HUN {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CountryCode_HUN");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CountryCode_IDN {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CountryCode_IDN");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CountryCode_IND {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CountryCode_IND");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CountryCode_IOT {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CountryCode_IOT");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CountryCode_IRL {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CountryCode_IRL");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CountryCode_IRN {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CountryCode_IRN");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CountryCode_IRQ {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CountryCode_IRQ");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CountryCode_ISL {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CountryCode_ISL");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CountryCode_ISR {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CountryCode_ISR");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CountryCode_ITA {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CountryCode_ITA");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CountryCode_JAM {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CountryCode_JAM");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CountryCode_JOR {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CountryCode_JOR");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CountryCode_JPN {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CountryCode_JPN");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CountryCode_KAZ {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CountryCode_KAZ");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CountryCode_KEN {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CountryCode_KEN");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CountryCode_KGZ {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CountryCode_KGZ");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CountryCode_KHM {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CountryCode_KHM");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CountryCode_KIR {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CountryCode_KIR");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CountryCode_KNA {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CountryCode_KNA");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CountryCode_KOR {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CountryCode_KOR");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CountryCode_KWT {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CountryCode_KWT");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CountryCode_LAO {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CountryCode_LAO");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CountryCode_LBN {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CountryCode_LBN");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CountryCode_LBR {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CountryCode_LBR");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CountryCode_LBY {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CountryCode_LBY");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CountryCode_LCA {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CountryCode_LCA");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CountryCode_LIE {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CountryCode_LIE");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CountryCode_LKA {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CountryCode_LKA");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CountryCode_LSO {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CountryCode_LSO");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CountryCode_LTU {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CountryCode_LTU");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CountryCode_LUX {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CountryCode_LUX");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CountryCode_LVA {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CountryCode_LVA");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CountryCode_MAC {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CountryCode_MAC");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CountryCode_MAR {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CountryCode_MAR");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CountryCode_MCO {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CountryCode_MCO");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CountryCode_MDA {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CountryCode_MDA");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CountryCode_MDG {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CountryCode_MDG");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CountryCode_MDV {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CountryCode_MDV");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CountryCode_MEX {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CountryCode_MEX");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CountryCode_MHL {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CountryCode_MHL");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CountryCode_MKD {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CountryCode_MKD");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CountryCode_MLI {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CountryCode_MLI");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CountryCode_MLT {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CountryCode_MLT");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CountryCode_MMR {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CountryCode_MMR");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CountryCode_MNG {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CountryCode_MNG");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CountryCode_MNP {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CountryCode_MNP");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CountryCode_MOZ {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CountryCode_MOZ");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CountryCode_MRT {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CountryCode_MRT");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CountryCode_MSR {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CountryCode_MSR");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CountryCode_MTQ {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CountryCode_MTQ");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CountryCode_MUS {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CountryCode_MUS");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CountryCode_MWI {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CountryCode_MWI");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CountryCode_MYS {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CountryCode_MYS");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CountryCode_MYT {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CountryCode_MYT");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CountryCode_NAM {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CountryCode_NAM");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CountryCode_NCL {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CountryCode_NCL");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CountryCode_NER {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CountryCode_NER");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CountryCode_NFK {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CountryCode_NFK");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CountryCode_NGA {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CountryCode_NGA");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CountryCode_NIC {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CountryCode_NIC");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CountryCode_NIU {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CountryCode_NIU");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CountryCode_NLD {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CountryCode_NLD");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CountryCode_NOR {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CountryCode_NOR");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CountryCode_NPL {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CountryCode_NPL");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CountryCode_NRU {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CountryCode_NRU");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CountryCode_NZL {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CountryCode_NZL");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CountryCode_OMN {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CountryCode_OMN");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CountryCode_PAK {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CountryCode_PAK");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CountryCode_PAN {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CountryCode_PAN");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CountryCode_PCN {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CountryCode_PCN");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CountryCode_PER {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CountryCode_PER");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CountryCode_PHL {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CountryCode_PHL");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CountryCode_PLW {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CountryCode_PLW");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CountryCode_PNG {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CountryCode_PNG");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CountryCode_POL {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CountryCode_POL");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CountryCode_PRI {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CountryCode_PRI");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CountryCode_PRK {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CountryCode_PRK");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CountryCode_PRT {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CountryCode_PRT");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CountryCode_PRY {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CountryCode_PRY");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CountryCode_PSE {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CountryCode_PSE");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CountryCode_PYF {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CountryCode_PYF");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CountryCode_QAT {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CountryCode_QAT");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CountryCode_REU {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CountryCode_REU");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CountryCode_ROM {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CountryCode_ROM");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CountryCode_RUS {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CountryCode_RUS");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CountryCode_RWA {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CountryCode_RWA");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CountryCode_SAU {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CountryCode_SAU");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CountryCode_SDN {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CountryCode_SDN");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CountryCode_SEN {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CountryCode_SEN");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CountryCode_SGP {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CountryCode_SGP");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CountryCode_SGS {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CountryCode_SGS");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CountryCode_SHN {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CountryCode_SHN");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CountryCode_SJM {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CountryCode_SJM");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CountryCode_SLB {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CountryCode_SLB");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CountryCode_SLE {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CountryCode_SLE");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CountryCode_SLV {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CountryCode_SLV");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CountryCode_SMR {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CountryCode_SMR");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CountryCode_SOM {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CountryCode_SOM");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CountryCode_SPM {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CountryCode_SPM");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CountryCode_STP {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CountryCode_STP");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CountryCode_SUR {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CountryCode_SUR");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CountryCode_SVK {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CountryCode_SVK");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CountryCode_SVN {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CountryCode_SVN");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CountryCode_SWE {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CountryCode_SWE");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CountryCode_SWZ {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CountryCode_SWZ");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CountryCode_SYC {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CountryCode_SYC");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CountryCode_SYR {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CountryCode_SYR");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CountryCode_TCA {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CountryCode_TCA");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CountryCode_TCD {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CountryCode_TCD");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CountryCode_TGO {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CountryCode_TGO");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CountryCode_THA {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CountryCode_THA");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CountryCode_TJK {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CountryCode_TJK");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CountryCode_TKL {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CountryCode_TKL");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CountryCode_TKM {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CountryCode_TKM");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CountryCode_TMP {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CountryCode_TMP");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CountryCode_TON {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CountryCode_TON");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CountryCode_TTO {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CountryCode_TTO");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CountryCode_TUN {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CountryCode_TUN");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CountryCode_TUR {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CountryCode_TUR");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CountryCode_TUV {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CountryCode_TUV");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CountryCode_TWN {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CountryCode_TWN");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CountryCode_TZA {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CountryCode_TZA");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CountryCode_UGA {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CountryCode_UGA");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CountryCode_UKR {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CountryCode_UKR");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CountryCode_UMI {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CountryCode_UMI");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CountryCode_URY {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CountryCode_URY");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CountryCode_USA {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CountryCode_USA");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CountryCode_UZB {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CountryCode_UZB");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CountryCode_VAT {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CountryCode_VAT");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CountryCode_VCT {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CountryCode_VCT");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CountryCode_VEN {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CountryCode_VEN");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CountryCode_VGB {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CountryCode_VGB");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CountryCode_VIR {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CountryCode_VIR");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CountryCode_VNM {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CountryCode_VNM");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CountryCode_VUT {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CountryCode_VUT");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CountryCode_WLF {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CountryCode_WLF");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CountryCode_WSM {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CountryCode_WSM");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CountryCode_YEM {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CountryCode_YEM");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CountryCode_YUG {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CountryCode_YUG");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CountryCode_ZAF {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CountryCode_ZAF");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CountryCode_ZMB {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CountryCode_ZMB");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CountryCode_ZWE {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CountryCode_ZWE");
            }
        }
        /// <summary>
        /// ASCIIDelimeters keys use lowercase suffixes (asteriks, circ, colon, plus, smalltilde),
        /// unlike the rest of the class. GetEntry receives each literal exactly as written,
        /// spelling and case included.
        /// </summary>
        public static VALNOTEC.ProPricer.General.TextEntry ASCIIDelimeters_asteriks {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("ASCIIDelimeters_asteriks");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry ASCIIDelimeters_circ {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("ASCIIDelimeters_circ");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry ASCIIDelimeters_colon {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("ASCIIDelimeters_colon");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry ASCIIDelimeters_plus {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("ASCIIDelimeters_plus");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry ASCIIDelimeters_smalltilde {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("ASCIIDelimeters_smalltilde");
            }
        }
        /// <summary>
        /// LoginOptions has AtChoice, Regular, Integrated and Windows. LoginType, which follows,
        /// has only Regular and Windows under separate keys.
        /// </summary>
        public static VALNOTEC.ProPricer.General.TextEntry LoginOptions_AtChoice {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("LoginOptions_AtChoice");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry LoginOptions_Regular {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("LoginOptions_Regular");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry LoginOptions_Integrated {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("LoginOptions_Integrated");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry LoginOptions_Windows {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("LoginOptions_Windows");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry LoginType_Regular {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("LoginType_Regular");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry LoginType_Windows {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("LoginType_Windows");
            }
        }
        /// <summary>
        /// ResourceAssignmentSourceType_Group is the fourth key with that prefix, declared away
        /// from the first three.
        /// </summary>
        public static VALNOTEC.ProPricer.General.TextEntry ResourceAssignmentSourceType_Group {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("ResourceAssignmentSourceType_Group");
            }
        }
        /// <summary>
        /// ResourceFieldRuleType has Match and None.
        /// </summary>
        public static VALNOTEC.ProPricer.General.TextEntry ResourceFieldRuleType_Match {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("ResourceFieldRuleType_Match");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry ResourceFieldRuleType_None {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("ResourceFieldRuleType_None");
            }
        }
        /// <summary>
        /// SourceType has System and User.
        /// </summary>
        public static VALNOTEC.ProPricer.General.TextEntry SourceType_System {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("SourceType_System");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry SourceType_User {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("SourceType_User");
            }
        }
        /// <summary>
        /// ProposalAccessLevel has Full and Limited.
        /// </summary>
        public static VALNOTEC.ProPricer.General.TextEntry ProposalAccessLevel_Full {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("ProposalAccessLevel_Full");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry ProposalAccessLevel_Limited {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("ProposalAccessLevel_Limited");
            }
        }
        /// <summary>
        /// SpreadMethod has _Description keys only for Load and None. The short labels for these
        /// two members are the SpreadMethod_Load and SpreadMethod_None keys declared earlier.
        /// </summary>
        public static VALNOTEC.ProPricer.General.TextEntry SpreadMethod_Load_Description {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("SpreadMethod_Load_Description");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry SpreadMethod_None_Description {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("SpreadMethod_None_Description");
            }
        }
        /// <summary>
        /// Second ContractType block with twelve keys, several with an extra underscore segment
        /// such as CPIF_PI or FFP_LOET. Each is a whole key of its own, so ContractType_CPIF_PI
        /// does not depend on ContractType_CPIF.
        /// </summary>
        public static VALNOTEC.ProPricer.General.TextEntry ContractType_CPIF_PI {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("ContractType_CPIF_PI");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry ContractType_CS {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("ContractType_CS");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry ContractType_FCP_RPR {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("ContractType_FCP_RPR");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry ContractType_FFP_LOET {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("ContractType_FFP_LOET");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry ContractType_FPAF {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("ContractType_FPAF");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry ContractType_FPIST {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("ContractType_FPIST");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry ContractType_FPIST_PI {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("ContractType_FPIST_PI");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry ContractType_FP_EPA {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("ContractType_FP_EPA");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry ContractType_FP_PPR {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("ContractType_FP_PPR");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry ContractType_LC {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("ContractType_LC");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry ContractType_MC {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("ContractType_MC");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry ContractType_OC {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("ContractType_OC");
            }
        }
        /// <summary>
        /// ReportCategory_Custom is declared apart from the first nine ReportCategory keys.
        /// </summary>
        public static VALNOTEC.ProPricer.General.TextEntry ReportCategory_Custom {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("ReportCategory_Custom");
            }
        }
        /// <summary>
        /// FormulaDifferenceValidation has None, Prohibit and Prompt.
        /// </summary>
        public static VALNOTEC.ProPricer.General.TextEntry FormulaDifferenceValidation_None {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("FormulaDifferenceValidation_None");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry FormulaDifferenceValidation_Prohibit {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("FormulaDifferenceValidation_Prohibit");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry FormulaDifferenceValidation_Prompt {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("FormulaDifferenceValidation_Prompt");
            }
        }
        /// <summary>
        /// The Formula and ResourceSet keys for ResourceAssignmentSourceType.
        /// </summary>
        public static VALNOTEC.ProPricer.General.TextEntry ResourceAssignmentSourceType_Formula {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("ResourceAssignmentSourceType_Formula");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry ResourceAssignmentSourceType_ResourceSet {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("ResourceAssignmentSourceType_ResourceSet");
            }
        }
        /// <summary>
        /// ReportCategory_ComparisonProject, further on, is a separate key from this one despite
        /// the shared start.
        /// </summary>
        public static VALNOTEC.ProPricer.General.TextEntry ReportCategory_Comparison {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("ReportCategory_Comparison");
            }
        }
        /// <summary>
        /// CurrencyType has System and User.
        /// </summary>
        public static VALNOTEC.ProPricer.General.TextEntry CurrencyType_System {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CurrencyType_System");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry CurrencyType_User {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("CurrencyType_User");
            }
        }
        /// <summary>
        /// TimeUnit_Undefined belongs with the TimeUnit keys for Day through Year that are declared
        /// earlier.
        /// </summary>
        public static VALNOTEC.ProPricer.General.TextEntry TimeUnit_Undefined {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("TimeUnit_Undefined");
            }
        }
        /// <summary>
        /// ReportType has Batch and Regular.
        /// </summary>
        public static VALNOTEC.ProPricer.General.TextEntry ReportType_Batch {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("ReportType_Batch");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry ReportType_Regular {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("ReportType_Regular");
            }
        }
        /// <summary>
        /// ResourceAssignmentSourceType_Activity, another key in that scattered group.
        /// </summary>
        public static VALNOTEC.ProPricer.General.TextEntry ResourceAssignmentSourceType_Activity {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("ResourceAssignmentSourceType_Activity");
            }
        }
        /// <summary>
        /// ResourceType_Interdivisional is the seventh ResourceType key, declared apart from the
        /// first six.
        /// </summary>
        public static VALNOTEC.ProPricer.General.TextEntry ResourceType_Interdivisional {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("ResourceType_Interdivisional");
            }
        }
        /// <summary>
        /// BurdenCostElementType_CostLevel joins the four BurdenCostElementType keys declared
        /// earlier.
        /// </summary>
        public static VALNOTEC.ProPricer.General.TextEntry BurdenCostElementType_CostLevel {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("BurdenCostElementType_CostLevel");
            }
        }
        /// <summary>
        /// ReportCategory_ComparisonProject is the last ReportCategory key in the class.
        /// </summary>
        public static VALNOTEC.ProPricer.General.TextEntry ReportCategory_ComparisonProject {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("ReportCategory_ComparisonProject");
            }
        }
        /// <summary>
        /// Six ContractActionType keys in alphabetical order: ChangeOrder, LetterContract,
        /// NewContract, Other, PriceRevision and UnpricedOrder.
        /// </summary>
        public static VALNOTEC.ProPricer.General.TextEntry ContractActionType_ChangeOrder {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("ContractActionType_ChangeOrder");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry ContractActionType_LetterContract {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("ContractActionType_LetterContract");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry ContractActionType_NewContract {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("ContractActionType_NewContract");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry ContractActionType_Other {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("ContractActionType_Other");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry ContractActionType_PriceRevision {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("ContractActionType_PriceRevision");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry ContractActionType_UnpricedOrder {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("ContractActionType_UnpricedOrder");
            }
        }
        /// <summary>
        /// ResourceAllocation is the last ResourceAssignmentSourceType key in the class.
        /// </summary>
        public static VALNOTEC.ProPricer.General.TextEntry ResourceAssignmentSourceType_ResourceAllocation {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("ResourceAssignmentSourceType_ResourceAllocation");
            }
        }
        /// <summary>
        /// ResourceAllocationPosition has AfterGroups and BeforeGroups.
        /// </summary>
        public static VALNOTEC.ProPricer.General.TextEntry ResourceAllocationPosition_AfterGroups {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("ResourceAllocationPosition_AfterGroups");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry ResourceAllocationPosition_BeforeGroups {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("ResourceAllocationPosition_BeforeGroups");
            }
        }
        /// <summary>
        /// ResourceAllocationMethod has MonthToMonth and MonthToTotal.
        /// </summary>
        public static VALNOTEC.ProPricer.General.TextEntry ResourceAllocationMethod_MonthToMonth {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("ResourceAllocationMethod_MonthToMonth");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry ResourceAllocationMethod_MonthToTotal {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("ResourceAllocationMethod_MonthToTotal");
            }
        }
        /// <summary>
        /// NotificationAddressBarType has BCC, CC and To.
        /// </summary>
        public static VALNOTEC.ProPricer.General.TextEntry NotificationAddressBarType_BCC {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("NotificationAddressBarType_BCC");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry NotificationAddressBarType_CC {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("NotificationAddressBarType_CC");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry NotificationAddressBarType_To {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("NotificationAddressBarType_To");
            }
        }
        /// <summary>
        /// Seven WorkflowAction members (Advance, Reject, ActionRequest, ActionDone, Lock, Unlock
        /// and Override), each with a label key followed by a _Description key. Here the label
        /// comes first, the reverse of the curve pairs; the order only affects reading.
        /// </summary>
        public static VALNOTEC.ProPricer.General.TextEntry WorkflowAction_Advance {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("WorkflowAction_Advance");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry WorkflowAction_Advance_Description {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("WorkflowAction_Advance_Description");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry WorkflowAction_Reject {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("WorkflowAction_Reject");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry WorkflowAction_Reject_Description {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("WorkflowAction_Reject_Description");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry WorkflowAction_ActionRequest {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("WorkflowAction_ActionRequest");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry WorkflowAction_ActionRequest_Description {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("WorkflowAction_ActionRequest_Description");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry WorkflowAction_ActionDone {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("WorkflowAction_ActionDone");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry WorkflowAction_ActionDone_Description {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("WorkflowAction_ActionDone_Description");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry WorkflowAction_Lock {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("WorkflowAction_Lock");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry WorkflowAction_Lock_Description {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("WorkflowAction_Lock_Description");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry WorkflowAction_Unlock {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("WorkflowAction_Unlock");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry WorkflowAction_Unlock_Description {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("WorkflowAction_Unlock_Description");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry WorkflowAction_Override {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("WorkflowAction_Override");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry WorkflowAction_Override_Description {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("WorkflowAction_Override_Description");
            }
        }
        /// <summary>
        /// WorkflowAllowedActions has None plus the seven WorkflowAction suffixes, eight keys in
        /// all. These are separate from the WorkflowAction keys, so an action and an allowed action
        /// can have different text.
        /// </summary>
        public static VALNOTEC.ProPricer.General.TextEntry WorkflowAllowedActions_None {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("WorkflowAllowedActions_None");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry WorkflowAllowedActions_Advance {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("WorkflowAllowedActions_Advance");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry WorkflowAllowedActions_Reject {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("WorkflowAllowedActions_Reject");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry WorkflowAllowedActions_ActionRequest {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("WorkflowAllowedActions_ActionRequest");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry WorkflowAllowedActions_ActionDone {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("WorkflowAllowedActions_ActionDone");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry WorkflowAllowedActions_Lock {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("WorkflowAllowedActions_Lock");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry WorkflowAllowedActions_Unlock {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("WorkflowAllowedActions_Unlock");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry WorkflowAllowedActions_Override {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("WorkflowAllowedActions_Override");
            }
        }
        /// <summary>
        /// WorkflowBreakStatus has None, ActionRequested and Locked.
        /// </summary>
        public static VALNOTEC.ProPricer.General.TextEntry WorkflowBreakStatus_None {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("WorkflowBreakStatus_None");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry WorkflowBreakStatus_ActionRequested {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("WorkflowBreakStatus_ActionRequested");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry WorkflowBreakStatus_Locked {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("WorkflowBreakStatus_Locked");
            }
        }
        /// <summary>
        /// FolderSubcategory has RatesTables and Material.
        /// </summary>
        public static VALNOTEC.ProPricer.General.TextEntry FolderSubcategory_RatesTables {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("FolderSubcategory_RatesTables");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry FolderSubcategory_Material {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("FolderSubcategory_Material");
            }
        }
        /// <summary>
        /// Sixteen FolderCategory keys, from Algorithm to TravelRateTable. CerTable,
        /// WorkScheduleTable and ResourceSetTable share this prefix but are declared near the end.
        /// </summary>
        public static VALNOTEC.ProPricer.General.TextEntry FolderCategory_Algorithm {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("FolderCategory_Algorithm");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry FolderCategory_AssetTable {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("FolderCategory_AssetTable");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry FolderCategory_BandRateTable {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("FolderCategory_BandRateTable");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry FolderCategory_BurdenRateTable {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("FolderCategory_BurdenRateTable");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry FolderCategory_CompositeRateTable {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("FolderCategory_CompositeRateTable");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry FolderCategory_DirectRateTable {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("FolderCategory_DirectRateTable");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry FolderCategory_EscalationRateTable {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("FolderCategory_EscalationRateTable");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry FolderCategory_ExchangeRateTable {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("FolderCategory_ExchangeRateTable");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry FolderCategory_FactorRateTable {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("FolderCategory_FactorRateTable");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry FolderCategory_Product {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("FolderCategory_Product");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry FolderCategory_Project {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("FolderCategory_Project");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry FolderCategory_Proposal {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("FolderCategory_Proposal");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry FolderCategory_ScheduledRateTable {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("FolderCategory_ScheduledRateTable");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry FolderCategory_TitleTable {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("FolderCategory_TitleTable");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry FolderCategory_TMRateTable {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("FolderCategory_TMRateTable");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry FolderCategory_TravelRateTable {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("FolderCategory_TravelRateTable");
            }
        }
        /// <summary>
        /// ResourceGroupBaseFilterAction has Include and Exclude.
        /// </summary>
        public static VALNOTEC.ProPricer.General.TextEntry ResourceGroupBaseFilterAction_Include {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("ResourceGroupBaseFilterAction_Include");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry ResourceGroupBaseFilterAction_Exclude {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("ResourceGroupBaseFilterAction_Exclude");
            }
        }
        /// <summary>
        /// TaskLinkType has four keys pairing Finish and Start: FinishToFinish, FinishToStart,
        /// StartToFinish and StartToStart.
        /// </summary>
        public static VALNOTEC.ProPricer.General.TextEntry TaskLinkType_FinishToFinish {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("TaskLinkType_FinishToFinish");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry TaskLinkType_FinishToStart {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("TaskLinkType_FinishToStart");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry TaskLinkType_StartToFinish {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("TaskLinkType_StartToFinish");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry TaskLinkType_StartToStart {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("TaskLinkType_StartToStart");
            }
        }
        /// <summary>
        /// Eleven TrackingStatus keys, in alphabetical order from Cancelled to Win, with Submitted
        /// added after Win.
        /// </summary>
        public static VALNOTEC.ProPricer.General.TextEntry TrackingStatus_Cancelled {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("TrackingStatus_Cancelled");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry TrackingStatus_InProcess {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("TrackingStatus_InProcess");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry TrackingStatus_Loss {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("TrackingStatus_Loss");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry TrackingStatus_NoBid {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("TrackingStatus_NoBid");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry TrackingStatus_Other {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("TrackingStatus_Other");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry TrackingStatus_Pending {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("TrackingStatus_Pending");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry TrackingStatus_Planned {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("TrackingStatus_Planned");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry TrackingStatus_Study {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("TrackingStatus_Study");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry TrackingStatus_Superceded {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("TrackingStatus_Superceded");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry TrackingStatus_Win {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("TrackingStatus_Win");
            }
        }
        /// <summary>
        /// Submitted is the one TrackingStatus key placed out of alphabetical order; its position
        /// does not affect its lookup.
        /// </summary>
        public static VALNOTEC.ProPricer.General.TextEntry TrackingStatus_Submitted {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("TrackingStatus_Submitted");
            }
        }
        /// <summary>
        /// BurdenCostElementType_RateModifier is the last key with that prefix. The
        /// RateModifierAction keys that follow form a separate group.
        /// </summary>
        public static VALNOTEC.ProPricer.General.TextEntry BurdenCostElementType_RateModifier {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("BurdenCostElementType_RateModifier");
            }
        }
        /// <summary>
        /// RateModifierAction has Add and Multiply.
        /// </summary>
        public static VALNOTEC.ProPricer.General.TextEntry RateModifierAction_Add {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("RateModifierAction_Add");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry RateModifierAction_Multiply {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("RateModifierAction_Multiply");
            }
        }
        /// <summary>
        /// RateCardElementType has LaborCategory and Resource.
        /// </summary>
        public static VALNOTEC.ProPricer.General.TextEntry RateCardElementType_LaborCategory {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("RateCardElementType_LaborCategory");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry RateCardElementType_Resource {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("RateCardElementType_Resource");
            }
        }
        /// <summary>
        /// AutogroupTaskType has Any, Regular and Summary. It is separate from TaskType, which has
        /// no Any key.
        /// </summary>
        public static VALNOTEC.ProPricer.General.TextEntry AutogroupTaskType_Any {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("AutogroupTaskType_Any");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry AutogroupTaskType_Regular {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("AutogroupTaskType_Regular");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry AutogroupTaskType_Summary {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("AutogroupTaskType_Summary");
            }
        }
        /// <summary>
        /// ThreePointEstimateFilterItemType has Resource, ResourceClass and ResourceType, the same
        /// suffixes as ResourceGroupBaseFilterItemType but under its own keys.
        /// </summary>
        public static VALNOTEC.ProPricer.General.TextEntry ThreePointEstimateFilterItemType_Resource {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("ThreePointEstimateFilterItemType_Resource");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry ThreePointEstimateFilterItemType_ResourceClass {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("ThreePointEstimateFilterItemType_ResourceClass");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry ThreePointEstimateFilterItemType_ResourceType {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("ThreePointEstimateFilterItemType_ResourceType");
            }
        }
        /// <summary>
        /// EstimateType has BestCase, Expected, MostLikely and WorstCase, in alphabetical order.
        /// </summary>
        public static VALNOTEC.ProPricer.General.TextEntry EstimateType_BestCase {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("EstimateType_BestCase");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry EstimateType_Expected {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("EstimateType_Expected");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry EstimateType_MostLikely {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("EstimateType_MostLikely");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry EstimateType_WorstCase {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("EstimateType_WorstCase");
            }
        }
        /// <summary>
        /// The last three FolderCategory keys: CerTable, WorkScheduleTable and ResourceSetTable.
        /// </summary>
        public static VALNOTEC.ProPricer.General.TextEntry FolderCategory_CerTable {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("FolderCategory_CerTable");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry FolderCategory_WorkScheduleTable {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("FolderCategory_WorkScheduleTable");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry FolderCategory_ResourceSetTable {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("FolderCategory_ResourceSetTable");
            }
        }
        /// <summary>
        /// PasswordType has PlainText and Rfc2898 keys. Like every property here, these return
        /// display entries only, and no password data passes through this class.
        /// </summary>
        public static VALNOTEC.ProPricer.General.TextEntry PasswordType_PlainText {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("PasswordType_PlainText");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry PasswordType_Rfc2898 {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("PasswordType_Rfc2898");
            }
        }
        /// <summary>
        /// PeriodType has Calendar and Fiscal.
        /// </summary>
        public static VALNOTEC.ProPricer.General.TextEntry PeriodType_Calendar {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("PeriodType_Calendar");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry PeriodType_Fiscal {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("PeriodType_Fiscal");
            }
        }
        /// <summary>
        /// PeriodUnit has Year, FiscalYear, Quarter and Month. These are distinct from the TimeUnit
        /// keys even where the suffix is the same.
        /// </summary>
        public static VALNOTEC.ProPricer.General.TextEntry PeriodUnit_Year {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("PeriodUnit_Year");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry PeriodUnit_FiscalYear {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("PeriodUnit_FiscalYear");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry PeriodUnit_Quarter {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("PeriodUnit_Quarter");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry PeriodUnit_Month {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("PeriodUnit_Month");
            }
        }
        /// <summary>
        /// ExistingFileAction has CreateNewName, Overwrite and Skip.
        /// </summary>
        public static VALNOTEC.ProPricer.General.TextEntry ExistingFileAction_CreateNewName {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("ExistingFileAction_CreateNewName");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry ExistingFileAction_Overwrite {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("ExistingFileAction_Overwrite");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry ExistingFileAction_Skip {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("ExistingFileAction_Skip");
            }
        }
        /// <summary>
        /// LibraryDataArchiveOptions has UsedOnly and FullTablesAndLibraries.
        /// </summary>
        public static VALNOTEC.ProPricer.General.TextEntry LibraryDataArchiveOptions_UsedOnly {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("LibraryDataArchiveOptions_UsedOnly");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry LibraryDataArchiveOptions_FullTablesAndLibraries {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("LibraryDataArchiveOptions_FullTablesAndLibraries");
            }
        }
        /// <summary>
        /// SelectionCriteriaFunctionType has five keys: Value, DaysSince, MonthsSince, YearsSince
        /// and Year.
        /// </summary>
        public static VALNOTEC.ProPricer.General.TextEntry SelectionCriteriaFunctionType_Value {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("SelectionCriteriaFunctionType_Value");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry SelectionCriteriaFunctionType_DaysSince {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("SelectionCriteriaFunctionType_DaysSince");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry SelectionCriteriaFunctionType_MonthsSince {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("SelectionCriteriaFunctionType_MonthsSince");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry SelectionCriteriaFunctionType_YearsSince {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("SelectionCriteriaFunctionType_YearsSince");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry SelectionCriteriaFunctionType_Year {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("SelectionCriteriaFunctionType_Year");
            }
        }
        /// <summary>
        /// SectionBInfoContractType has Cost, CPFF and FFP. CPFF and FFP also end ContractType
        /// keys, but these are separate entries.
        /// </summary>
        public static VALNOTEC.ProPricer.General.TextEntry SectionBInfoContractType_Cost {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("SectionBInfoContractType_Cost");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry SectionBInfoContractType_CPFF {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("SectionBInfoContractType_CPFF");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry SectionBInfoContractType_FFP {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("SectionBInfoContractType_FFP");
            }
        }
        /// <summary>
        /// Twenty-seven DOEForm4620LineItemType keys, ordered by a leading segment such as A1 or
        /// G6, followed by one or more words. The D, E and K segments have no digit, and E has
        /// Domestic and Foreign variants. A6 ends in Others and B7 in OtherList.
        /// </summary>
        public static VALNOTEC.ProPricer.General.TextEntry DOEForm4620LineItemType_A1_SeniorPersonnel {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("DOEForm4620LineItemType_A1_SeniorPersonnel");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry DOEForm4620LineItemType_A2_SeniorPersonnel {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("DOEForm4620LineItemType_A2_SeniorPersonnel");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry DOEForm4620LineItemType_A3_SeniorPersonnel {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("DOEForm4620LineItemType_A3_SeniorPersonnel");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry DOEForm4620LineItemType_A4_SeniorPersonnel {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("DOEForm4620LineItemType_A4_SeniorPersonnel");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry DOEForm4620LineItemType_A5_SeniorPersonnel {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("DOEForm4620LineItemType_A5_SeniorPersonnel");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry DOEForm4620LineItemType_A6_SeniorPersonnel_Others {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("DOEForm4620LineItemType_A6_SeniorPersonnel_Others");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry DOEForm4620LineItemType_B1_OtherPersonnel_PostDoctoral {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("DOEForm4620LineItemType_B1_OtherPersonnel_PostDoctoral");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry DOEForm4620LineItemType_B2_OtherPersonnel_OtherProfessional {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("DOEForm4620LineItemType_B2_OtherPersonnel_OtherProfessional");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry DOEForm4620LineItemType_B3_OtherPersonnel_GraduateStudents {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("DOEForm4620LineItemType_B3_OtherPersonnel_GraduateStudents");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry DOEForm4620LineItemType_B4_OtherPersonnel_UndergraduateStudents {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("DOEForm4620LineItemType_B4_OtherPersonnel_UndergraduateStudents");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry DOEForm4620LineItemType_B5_OtherPersonnel_SecretarialClerical {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("DOEForm4620LineItemType_B5_OtherPersonnel_SecretarialClerical");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry DOEForm4620LineItemType_B6_OtherPersonnel_Other {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("DOEForm4620LineItemType_B6_OtherPersonnel_Other");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry DOEForm4620LineItemType_B7_OtherPersonnel_OtherList {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("DOEForm4620LineItemType_B7_OtherPersonnel_OtherList");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry DOEForm4620LineItemType_D_Equipment {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("DOEForm4620LineItemType_D_Equipment");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry DOEForm4620LineItemType_E_Travel_Domestic {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("DOEForm4620LineItemType_E_Travel_Domestic");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry DOEForm4620LineItemType_E_Travel_Foreign {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("DOEForm4620LineItemType_E_Travel_Foreign");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry DOEForm4620LineItemType_F1_TraineeCosts_Stipends {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("DOEForm4620LineItemType_F1_TraineeCosts_Stipends");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry DOEForm4620LineItemType_F2_TraineeCosts_Tuition {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("DOEForm4620LineItemType_F2_TraineeCosts_Tuition");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry DOEForm4620LineItemType_F3_TraineeCosts_Travel {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("DOEForm4620LineItemType_F3_TraineeCosts_Travel");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry DOEForm4620LineItemType_F4_TraineeCosts_Workshops {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("DOEForm4620LineItemType_F4_TraineeCosts_Workshops");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry DOEForm4620LineItemType_G1_OtherDirectCosts_Materials {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("DOEForm4620LineItemType_G1_OtherDirectCosts_Materials");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry DOEForm4620LineItemType_G2_OtherDirectCosts_Publication {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("DOEForm4620LineItemType_G2_OtherDirectCosts_Publication");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry DOEForm4620LineItemType_G3_OtherDirectCosts_Consultant {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("DOEForm4620LineItemType_G3_OtherDirectCosts_Consultant");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry DOEForm4620LineItemType_G4_OtherDirectCosts_ScientificComputing {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("DOEForm4620LineItemType_G4_OtherDirectCosts_ScientificComputing");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry DOEForm4620LineItemType_G5_OtherDirectCosts_Subcontracts {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("DOEForm4620LineItemType_G5_OtherDirectCosts_Subcontracts");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry DOEForm4620LineItemType_G6_OtherDirectCosts_Other {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("DOEForm4620LineItemType_G6_OtherDirectCosts_Other");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry DOEForm4620LineItemType_K_CostSharing {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("DOEForm4620LineItemType_K_CostSharing");
            }
        }
        /// <summary>
        /// FWPFormLineItemType has EquipmentObligations, OperatingExpenseObligations, OtherDirect
        /// and Scientific.
        /// </summary>
        public static VALNOTEC.ProPricer.General.TextEntry FWPFormLineItemType_EquipmentObligations {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("FWPFormLineItemType_EquipmentObligations");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry FWPFormLineItemType_OperatingExpenseObligations {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("FWPFormLineItemType_OperatingExpenseObligations");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry FWPFormLineItemType_OtherDirect {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("FWPFormLineItemType_OtherDirect");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry FWPFormLineItemType_Scientific {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("FWPFormLineItemType_Scientific");
            }
        }
        /// <summary>
        /// Eight FWPFormProposalFieldType keys, in alphabetical order from BusinessUnit to Version.
        /// </summary>
        public static VALNOTEC.ProPricer.General.TextEntry FWPFormProposalFieldType_BusinessUnit {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("FWPFormProposalFieldType_BusinessUnit");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry FWPFormProposalFieldType_CustomerRFQ {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("FWPFormProposalFieldType_CustomerRFQ");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry FWPFormProposalFieldType_Description {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("FWPFormProposalFieldType_Description");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry FWPFormProposalFieldType_FullName {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("FWPFormProposalFieldType_FullName");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry FWPFormProposalFieldType_Manager {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("FWPFormProposalFieldType_Manager");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry FWPFormProposalFieldType_Name {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("FWPFormProposalFieldType_Name");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry FWPFormProposalFieldType_Number {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("FWPFormProposalFieldType_Number");
            }
        }
        public static VALNOTEC.ProPricer.General.TextEntry FWPFormProposalFieldType_Version {
            get {
                return VALNOTEC.ProPricer.Data.Core.DataEnumDisplay.GetEntry("FWPFormProposalFieldType_Version");
            }
        }
        /// <summary>
        /// Every property above goes through this single lookup point. It is public, so callers can
        /// also pass a key that has no property here, such as one built at run time from a type
        /// name and a member name. The key goes unchanged to
        /// TextProvider&lt;DataEnumDisplay&gt;.GetEntry, whose type argument selects this class's
        /// provider. What comes back for an unknown, empty or null key is decided there, not here.
        /// </summary>
        public static VALNOTEC.ProPricer.General.TextEntry GetEntry(string key) {
            return VALNOTEC.ProPricer.General.TextProvider<DataEnumDisplay>.GetEntry(key);
        }
    }
}
