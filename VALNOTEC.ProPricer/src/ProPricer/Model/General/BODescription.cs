/*
 * Exposes a fixed set of named text entries. Each one is a static property that passes its own
 * name as a string key to GetEntry, and GetEntry hands that key to
 * General.TextProvider<BODescription>. The class derives from General.SRTextProvider, and its
 * private constructor gives that base a ResourceManager bound to one resource base name in this
 * class's assembly. This class keeps no state of its own, and every property read makes a fresh
 * GetEntry call, so callers need no particular order. System.Reflection supplies the GetTypeInfo
 * extension that the constructor uses.
 */
using System.Reflection;
using System.Resources;

namespace VALNOTEC.ProPricer.Model.General
{
    using General = VALNOTEC.ProPricer.General;

    /// <summary>
    /// The private constructor builds a ResourceManager from a base name and the assembly this
    /// class is compiled into, which typeof(BODescription).GetTypeInfo().Assembly returns. The base
    /// name must equal the full manifest name of an embedded resource in that assembly, and it
    /// carries a Client.Resources namespace rather than this class's Model.General one. If the
    /// resource file is moved or renamed, that string must change with it, or ResourceManager
    /// lookups throw MissingManifestResourceException. Because the constructor is private, code
    /// outside this class cannot create an instance with new, and nothing in this class calls it.
    /// </summary>
    public class BODescription : General.SRTextProvider
    {
        //the name of the class passed to the ResourceManager should match the name of the
        //resource file which is the resource file for the current class

        private BODescription() : base(new ResourceManager(
            "VALNOTEC.ProPricer.Client.Resources.BODescription", 
            typeof(BODescription).GetTypeInfo().Assembly)) { }

        /// <summary>
        /// Each General.TextEntry here names VALNOTEC.ProPricer.General through the alias declared
        /// above. Without that alias, a bare General inside this namespace would resolve to the
        /// enclosing VALNOTEC.ProPricer.Model.General namespace, and these type names would be
        /// looked up there instead. Each property returns GetEntry with a key spelled exactly like
        /// the property. For example, reading AccountingCalendar calls
        /// GetEntry("AccountingCalendar").
        /// </summary>
        public static General.TextEntry AccountingCalendar { get { return GetEntry("AccountingCalendar"); } }
        /// <summary>
        /// These are computed getters, not fields, so nothing is cached in this class and each read
        /// calls GetEntry again. No static initializer touches the keys, so any failure GetEntry
        /// reports for a key surfaces at the read that asks for it, not when the class is loaded.
        /// </summary>
        public static General.TextEntry Algorithm { get { return GetEntry("Algorithm"); } }
        /// <summary>
        /// This static property is named Assembly, so a bare Assembly inside this class means this
        /// property rather than the System.Reflection.Assembly type. The constructor avoids the
        /// clash by reaching the assembly through member access on TypeInfo. Any new code here that
        /// needs the reflection type must qualify it.
        /// </summary>
        public static General.TextEntry Assembly { get { return GetEntry("Assembly"); } }
        public static General.TextEntry AssemblyElement { get { return GetEntry("AssemblyElement"); } }
        public static General.TextEntry AssetTable { get { return GetEntry("AssetTable"); } }
        public static General.TextEntry AssetDistribution { get { return GetEntry("AssetDistribution"); } }
        public static General.TextEntry AssetBurdenPoolOverride { get { return GetEntry("AssetBurdenPoolOverride"); } }
        public static General.TextEntry BandRateTable { get { return GetEntry("BandRateTable"); } }
        public static General.TextEntry BandRateTableElement { get { return GetEntry("BandRateTableElement"); } }
        /// <summary>
        /// Keys may contain underscores and several words joined together. The string must match
        /// the resource entry name character for character, because ResourceManager compares names
        /// case-sensitively by default.
        /// </summary>
        public static General.TextEntry BandRateTableElement_CompositeRateDefinition_BaseElement { get { return GetEntry("BandRateTableElement_CompositeRateDefinition_BaseElement"); } }
        public static General.TextEntry BOETextTemplate { get { return GetEntry("BOETextTemplate"); } }
        public static General.TextEntry BurdenPool { get { return GetEntry("BurdenPool"); } }
        public static General.TextEntry BurdenRateTable { get { return GetEntry("BurdenRateTable"); } }
        public static General.TextEntry BurdenRateTableElement { get { return GetEntry("BurdenRateTableElement"); } }
        public static General.TextEntry CompositeRateTable { get { return GetEntry("CompositeRateTable"); } }
        public static General.TextEntry CompositeRateTableElement { get { return GetEntry("CompositeRateTableElement"); } }
        public static General.TextEntry CompositeRateTableElement_BaseElement { get { return GetEntry("CompositeRateTableElement_BaseElement"); } }
        public static General.TextEntry CostDetail { get { return GetEntry("CostDetail"); } }
        public static General.TextEntry CostField { get { return GetEntry("CostField"); } }
        public static General.TextEntry Curve { get { return GetEntry("Curve"); } }
        public static General.TextEntry Destination { get { return GetEntry("Destination"); } }
        public static General.TextEntry DirectRateTable { get { return GetEntry("DirectRateTable"); } }
        public static General.TextEntry DirectRateTableElement { get { return GetEntry("DirectRateTableElement"); } }
        public static General.TextEntry ExchangeRateTable { get { return GetEntry("ExchangeRateTable"); } }
        public static General.TextEntry FactorRateTable { get { return GetEntry("FactorRateTable"); } }
        public static General.TextEntry Material { get { return GetEntry("Material"); } }
        public static General.TextEntry MaterialAssignment { get { return GetEntry("MaterialAssignment"); } }
        public static General.TextEntry MaterialAssignmentAssociatedCost { get { return GetEntry("MaterialAssignmentAssociatedCost"); } }
        public static General.TextEntry MaterialAssociatedCost { get { return GetEntry("MaterialAssociatedCost"); } }
        public static General.TextEntry MaterialCostSourceDetail { get { return GetEntry("MaterialCostSourceDetail"); } }
        public static General.TextEntry MaterialCostSourceFieldDefinition { get { return GetEntry("MaterialCostSourceFieldDefinition"); } }
        public static General.TextEntry MaterialFieldDefinition { get { return GetEntry("MaterialFieldDefinition"); } }
        /// <summary>
        /// The entries are in neither alphabetical nor grouped order, so finding or adding a key
        /// means searching the whole list. The order has no effect on lookups, because each
        /// property resolves its key on its own.
        /// </summary>
        public static General.TextEntry CustomFieldStandardValue { get { return GetEntry("CustomFieldStandardValue"); } }
        public static General.TextEntry OtherCost { get { return GetEntry("OtherCost"); } }
        public static General.TextEntry ResourceSet { get { return GetEntry("ResourceSet"); } }
        public static General.TextEntry ResourceSetElement { get { return GetEntry("ResourceSetElement"); } }
        public static General.TextEntry Part { get { return GetEntry("Part"); } }
        public static General.TextEntry Product { get { return GetEntry("Product"); } }
        public static General.TextEntry Proposal { get { return GetEntry("Proposal"); } }
        public static General.TextEntry PrpParametricFactor { get { return GetEntry("PrpParametricFactor"); } }
        public static General.TextEntry ResourceAssignment { get { return GetEntry("ResourceAssignment"); } }
        public static General.TextEntry PSARate { get { return GetEntry("PSARate"); } }
        public static General.TextEntry PurchaseOrder { get { return GetEntry("PurchaseOrder"); } }
        public static General.TextEntry Quote { get { return GetEntry("Quote"); } }
        public static General.TextEntry RateBand { get { return GetEntry("RateBand"); } }
        public static General.TextEntry RateEscalation { get { return GetEntry("RateEscalation"); } }
        public static General.TextEntry Resource { get { return GetEntry("Resource"); } }
        public static General.TextEntry ResourceClass { get { return GetEntry("ResourceClass"); } }
        public static General.TextEntry ResourceFieldDefinition { get { return GetEntry("ResourceFieldDefinition"); } }
        public static General.TextEntry ResourceFieldStandardValue { get { return GetEntry("ResourceFieldStandardValue"); } }
        public static General.TextEntry ResourceGroup { get { return GetEntry("ResourceGroup"); } }
        public static General.TextEntry ResourceInfoMapField { get { return GetEntry("ResourceInfoMapField"); } }
        public static General.TextEntry CerTableElementDerivativeElement { get { return GetEntry("CerTableElementDerivativeElement"); } }
        public static General.TextEntry CerTableElementBaseFilterItem { get { return GetEntry("CerTableElementBaseFilterItem"); } }
        public static General.TextEntry ScheduledRateTable { get { return GetEntry("ScheduledRateTable"); } }
        public static General.TextEntry ScheduledRateTableElement { get { return GetEntry("ScheduledRateTableElement"); } }
        public static General.TextEntry SmallBusinessCode { get { return GetEntry("SmallBusinessCode"); } }
        public static General.TextEntry SOWTextTemplate { get { return GetEntry("SOWTextTemplate"); } }
        public static General.TextEntry SummaryFieldDefinition { get { return GetEntry("SummaryFieldDefinition"); } }
        public static General.TextEntry SystemSettings { get { return GetEntry("SystemSettings"); } }
        public static General.TextEntry ProposalDefaults { get { return GetEntry("ProposalDefaults"); } }
        public static General.TextEntry ReportDefaults { get { return GetEntry("ReportDefaults"); } } 
        public static General.TextEntry Task { get { return GetEntry("Task"); } }
        public static General.TextEntry Title { get { return GetEntry("Title"); } }
        public static General.TextEntry TitleTable { get { return GetEntry("TitleTable"); } }
        public static General.TextEntry TMRateTable { get { return GetEntry("TMRateTable"); } }
        public static General.TextEntry TMRateTableElement { get { return GetEntry("TMRateTableElement"); } }
        public static General.TextEntry Vendor { get { return GetEntry("Vendor"); } }
        public static General.TextEntry TravelAssignment { get { return GetEntry("TravelAssignment"); } }
        public static General.TextEntry VendorFieldDefinition { get { return GetEntry("VendorFieldDefinition"); } }
        public static General.TextEntry MaterialSelection { get { return GetEntry("MaterialSelection"); } }
        public static General.TextEntry SelectionCriteriaItem { get { return GetEntry("SelectionCriteriaItem"); } }
        public static General.TextEntry FactorRateTableElement { get { return GetEntry("FactorRateTableElement"); } }
        public static General.TextEntry User { get { return GetEntry("User"); } }
        public static General.TextEntry Factor { get { return GetEntry("Factor"); } }
        public static General.TextEntry ProductAssignment { get { return GetEntry("ProductAssignment"); } }
        public static General.TextEntry SummaryFieldStandardValue { get { return GetEntry("SummaryFieldStandardValue"); } }
        public static General.TextEntry Travel { get { return GetEntry("Travel"); } }
        public static General.TextEntry CompanyInfo { get { return GetEntry("CompanyInfo"); } }
        public static General.TextEntry Role { get { return GetEntry("Role"); } }
        public static General.TextEntry DefaultSummaryFieldDefinition { get { return GetEntry("DefaultSummaryFieldDefinition"); } }
        public static General.TextEntry ResourceGroupAssignment { get { return GetEntry("ResourceGroupAssignment"); } }
        /// <summary>
        /// Related keys share a prefix, such as ResourceGroupAssignment followed by its
        /// sub-entries. The prefix is part of a flat key string, not a hierarchy, so each sub-entry
        /// is found only by its full name.
        /// </summary>
        public static General.TextEntry ResourceGroupAssignmentBaseFilterItem { get { return GetEntry("ResourceGroupAssignmentBaseFilterItem"); } }
        public static General.TextEntry ResourceGroupAssignmentBaseResource { get { return GetEntry("ResourceGroupAssignmentBaseResource"); } }
        public static General.TextEntry ResourceGroupAssignmentDerivativeResource { get { return GetEntry("ResourceGroupAssignmentDerivativeResource"); } }
        public static General.TextEntry TaskBOE { get { return GetEntry("TaskBOE"); } }
        public static General.TextEntry TaskSOW { get { return GetEntry("TaskSOW"); } }
        public static General.TextEntry Autogroup { get { return GetEntry("Autogroup"); } }
        public static General.TextEntry AutogroupBaseResource { get { return GetEntry("AutogroupBaseResource"); } }
        public static General.TextEntry AutogroupDerivativeResource { get { return GetEntry("AutogroupDerivativeResource"); } }
        public static General.TextEntry DefaultAutogroup { get { return GetEntry("DefaultAutogroup"); } }
        public static General.TextEntry TaskSelection { get { return GetEntry("TaskSelection"); } }
        public static General.TextEntry MaterialLibrary { get { return GetEntry("MaterialLibrary"); } }
        public static General.TextEntry EscalationRateTable { get { return GetEntry("EscalationRateTable"); } }
        public static General.TextEntry EscalationRateTableElement { get { return GetEntry("EscalationRateTableElement"); } }
        public static General.TextEntry PrpResourceFieldDefinition { get { return GetEntry("PrpResourceFieldDefinition"); } }
        public static General.TextEntry PrpResourceFieldStandardValue { get { return GetEntry("PrpResourceFieldStandardValue"); } }
        public static General.TextEntry ReportCategory { get { return GetEntry("ReportCategory"); } }
        public static General.TextEntry BandRateOverride { get { return GetEntry("BandRateOverride"); } }
        public static General.TextEntry BurdenRateOverride { get { return GetEntry("BurdenRateOverride"); } }
        public static General.TextEntry Folder { get { return GetEntry("Folder"); } }
        public static General.TextEntry DirectRateOverride { get { return GetEntry("DirectRateOverride"); } }
        public static General.TextEntry ScheduledRateOverride { get { return GetEntry("ScheduledRateOverride"); } }
        public static General.TextEntry RateEscalationOverride { get { return GetEntry("RateEscalationOverride"); } }
        public static General.TextEntry DefaultSummaryFieldStandardValue { get { return GetEntry("DefaultSummaryFieldStandardValue"); } }
        public static General.TextEntry FormulaAssignment { get { return GetEntry("FormulaAssignment"); } }
        public static General.TextEntry FormulaAssignmentJustification { get { return GetEntry("FormulaAssignmentJustification"); } }
        public static General.TextEntry FormulaAssignmentResource { get { return GetEntry("FormulaAssignmentResource"); } }
        public static General.TextEntry ResourceSetAssignment { get { return GetEntry("ResourceSetAssignment"); } }
        public static General.TextEntry ResourceSetAssignmentResource { get { return GetEntry("ResourceSetAssignmentResource"); } }
        public static General.TextEntry Currency { get { return GetEntry("Currency"); } }
        public static General.TextEntry ExchangeRateTableElement { get { return GetEntry("ExchangeRateTableElement"); } }
        public static General.TextEntry RegularReport { get { return GetEntry("RegularReport"); } }
        public static General.TextEntry ExchangeRateOverride { get { return GetEntry("ExchangeRateOverride"); } }
        public static General.TextEntry TravelRateTable { get { return GetEntry("TravelRateTable"); } }
        public static General.TextEntry TravelRateTableElement { get { return GetEntry("TravelRateTableElement"); } }
        public static General.TextEntry TravelRateOverride { get { return GetEntry("TravelRateOverride"); } }
        public static General.TextEntry Activity { get { return GetEntry("Activity"); } }
        public static General.TextEntry ActivityResource { get { return GetEntry("ActivityResource"); } }
        public static General.TextEntry ResourceSummaryDefinition { get { return GetEntry("ResourceSummaryDefinition"); } }
        public static General.TextEntry Project { get { return GetEntry("Project"); } }
        public static General.TextEntry ProjectCostElement { get { return GetEntry("ProjectCostElement"); } }
        public static General.TextEntry ProjectItem { get { return GetEntry("ProjectItem"); } }
        public static General.TextEntry ProjectResource { get { return GetEntry("ProjectResource"); } }
        public static General.TextEntry ProjectSummaryField { get { return GetEntry("ProjectSummaryField"); } }
        public static General.TextEntry FactorRateOverride { get { return GetEntry("FactorRateOverride"); } }
        public static General.TextEntry TaskNotes { get { return GetEntry("TaskNotes"); } }
        public static General.TextEntry Expense { get { return GetEntry("Expense"); } }
        public static General.TextEntry Workspace { get { return GetEntry("Workspace"); } }
        public static General.TextEntry ResourceAllocation { get { return GetEntry("ResourceAllocation"); } }
        public static General.TextEntry ResourceAllocationAssignment { get { return GetEntry("ResourceAllocationAssignment"); } }
        public static General.TextEntry ResourceAllocationItem { get { return GetEntry("ResourceAllocationItem"); } }
        public static General.TextEntry Phase { get { return GetEntry("Phase"); } }
        public static General.TextEntry AdhocReportLayout { get { return GetEntry("AdhocReportLayout"); } }
        public static General.TextEntry BatchReport { get { return GetEntry("BatchReport"); } }
        public static General.TextEntry MaterialCostRule { get { return GetEntry("MaterialCostRule"); } }
        public static General.TextEntry MaterialCostRuleSet { get { return GetEntry("MaterialCostRuleSet"); } }
        public static General.TextEntry ResourceSelection { get { return GetEntry("ResourceSelection"); } }
        public static General.TextEntry TaskLink { get { return GetEntry("TaskLink"); } }
        public static General.TextEntry WorkSchedule { get { return GetEntry("WorkSchedule"); } }
        public static General.TextEntry WorkScheduleRateModifier { get { return GetEntry("WorkScheduleRateModifier"); } }
        public static General.TextEntry WorkScheduleTable { get { return GetEntry("WorkScheduleTable"); } }
        public static General.TextEntry WorkScheduleTableElement { get { return GetEntry("WorkScheduleTableElement"); } }
        public static General.TextEntry LaborCategory { get { return GetEntry("LaborCategory"); } }
        public static General.TextEntry RateCardPeriod { get { return GetEntry("RateCardPeriod"); } }
        public static General.TextEntry RateCardPeriodBase { get { return GetEntry("RateCardPeriodBase"); } }
        public static General.TextEntry RateCardElement { get { return GetEntry("RateCardElement"); } }
        public static General.TextEntry DefaultThreePointEstimate { get { return GetEntry("DefaultThreePointEstimate"); } }
        public static General.TextEntry ThreePointEstimate { get { return GetEntry("ThreePointEstimate"); } }
        public static General.TextEntry WorkflowRole { get { return GetEntry("WorkflowRole"); } }
        public static General.TextEntry WorkflowRoleUser { get { return GetEntry("WorkflowRoleUser"); } }
        public static General.TextEntry WorkflowStep { get { return GetEntry("WorkflowStep"); } }
        public static General.TextEntry WorkflowStepNotification { get { return GetEntry("WorkflowStepNotification"); } }
        public static General.TextEntry WorkflowStepRole { get { return GetEntry("WorkflowStepRole"); } }
        public static General.TextEntry CerTable { get { return GetEntry("CerTable"); } }
        public static General.TextEntry CerTableElement { get { return GetEntry("CerTableElement"); } }
        public static General.TextEntry TravelExpenseDefinition { get { return GetEntry("TravelExpenseDefinition"); } }
        public static General.TextEntry MaterialCostSourceNotes { get { return GetEntry("MaterialCostSourceNotes"); } }
        public static General.TextEntry ResourceSetTable { get { return GetEntry("ResourceSetTable"); } }
        public static General.TextEntry ResourceSetTableElement { get { return GetEntry("ResourceSetTableElement"); } }
        public static General.TextEntry ResourceSetTableElementDetail { get { return GetEntry("ResourceSetTableElementDetail"); } }
        public static General.TextEntry ArchiveJob { get { return GetEntry("ArchiveJob"); } }
        public static General.TextEntry ArchiveJobLog { get { return GetEntry("ArchiveJobLog"); } }
        public static General.TextEntry SectionBInfo { get { return GetEntry("SectionBInfo"); } }
        public static General.TextEntry SectionBElement { get { return GetEntry("SectionBElement"); } }
        public static General.TextEntry SummaryFieldTextInfo { get { return GetEntry("SummaryFieldTextInfo"); } }
        public static General.TextEntry SummaryFieldTextElement { get { return GetEntry("SummaryFieldTextElement"); } }
        public static General.TextEntry ProposalTextFieldDefinition { get { return GetEntry("ProposalTextFieldDefinition"); } }
        public static General.TextEntry ProposalSelection { get { return GetEntry("ProposalSelection"); } }
        /// <summary>
        /// Adding an entry takes two steps that must be kept in step by hand: a property here, and
        /// a resource entry of the same name under the base name given in the constructor. The
        /// compiler cannot check the string literal, and renaming a property does not rename its
        /// key.
        /// </summary>
        public static General.TextEntry AccessTag { get { return GetEntry("AccessTag"); } }
        
        /// <summary>
        /// This method is public and static, so callers can also look up keys that have no property
        /// here. It does no lookup of its own and forwards the key unchanged. Whatever
        /// General.TextProvider does for a missing, empty or null key is therefore what callers of
        /// this method and of every property above receive.
        /// </summary>
        public static General.TextEntry GetEntry(string key)
        {
            // Each closed type General.TextProvider<T> has its own static members, so passing
            // BODescription as the type argument keeps whatever static state this call uses
            // separate from instantiations with other type arguments. A class copied from this one
            // must change this type argument to its own type as well as the ResourceManager base
            // name.
            return General.TextProvider<BODescription>.GetEntry(key);
        }
    }
}
