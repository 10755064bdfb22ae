/*
 * Maps fixed string keys to TextEntry values drawn from one named resource set, and exposes each
 * key as a static read-only property so that callers name a property rather than type a string.
 * Every property getter passes its literal key to GetEntry, which hands it on unchanged to the
 * generic TextProvider closed over this class. The class holds no state of its own. Its one
 * constructor is private and binds the SRTextProvider base to a ResourceManager for the resource
 * set, so the texts come from the assembly that defines this class and from that assembly's
 * culture-specific satellites.
 */
using System.Resources;
using System.Reflection;
using VALNOTEC.ProPricer.General;

namespace VALNOTEC.ProPricer.Model.Core.Security
{
	/// <summary>
	/// Derives from SRTextProvider and adds no fields. It only picks the resource set in its
	/// constructor and lists the keys, so how an entry is built from a key is decided by the base
	/// type and by TextProvider, not here. Because the class is internal, its public static members
	/// can be reached only from inside this assembly and any assembly it grants friend access to.
	/// </summary>
	internal class SecurityDescription : SRTextProvider
	{
        /// <summary>
        /// Private and the only constructor, so no other type can construct this class directly.
        /// The base name passed to ResourceManager is the root name of the embedded resources,
        /// without culture or file extension. It is matched against manifest resource names, not
        /// against this class's namespace, which is why it can differ from the namespace above. For
        /// a UI culture such as fr-FR, ResourceManager looks in fr-FR resources, then fr, then the
        /// neutral set. GetTypeInfo().Assembly selects the assembly that contains this class, so
        /// moving the class to another assembly changes where those resources are searched.
        /// </summary>
        private SecurityDescription()
            : base(new ResourceManager("VALNOTEC.ProPricer.Client.Resources.SecurityDescription", typeof(SecurityDescription).GetTypeInfo().Assembly))
        {
        }
        /// <summary>
        /// Each property is a computed getter with no backing field. Every read calls GetEntry with
        /// a literal key, so reading PermissionSet_Access twice makes two lookups, and any reuse of
        /// the result is up to the provider. Each key literal in this class is spelled the same as
        /// its property name. Only the string is used for lookup, though: renaming a property
        /// leaves lookup unchanged, while editing the literal makes it read a different resource
        /// entry.
        /// </summary>
        public static TextEntry PermissionSet_Access { get { return GetEntry("PermissionSet_Access"); } }
        public static TextEntry PermissionSet_Add{ get { return GetEntry("PermissionSet_Add"); } }
        public static TextEntry PermissionSet_Edit{ get { return GetEntry("PermissionSet_Edit"); } }
        public static TextEntry PermissionSet_Delete { get { return GetEntry("PermissionSet_Delete"); } }
        public static TextEntry PermmissionSet_Print { get { return GetEntry("PermmissionSet_Print"); } }
        /// <summary>
        /// SecurityCategoryCollection has no underscore after its prefix and is its own resource
        /// entry, separate from the SecurityCategory_ keys that follow. Changing one category's
        /// text leaves this entry as it is.
        /// </summary>
        public static TextEntry SecurityCategoryCollection { get { return GetEntry("SecurityCategoryCollection"); } }
        /// <summary>
        /// The SecurityCategory_ keys from here through SecurityCategory_System form one run, but
        /// SecurityCategory_Project is declared much further down with the project keys. Finding
        /// the full set of categories therefore means searching by prefix, not by position.
        /// </summary>
        public static TextEntry SecurityCategory_Library {get{return GetEntry("SecurityCategory_Library");}}
        public static TextEntry SecurityCategory_Material { get { return GetEntry("SecurityCategory_Material"); } }
        public static TextEntry SecurityCategory_Proposal { get { return GetEntry("SecurityCategory_Proposal"); } }
        public static TextEntry SecurityCategory_Rate { get { return GetEntry("SecurityCategory_Rate"); } }
        public static TextEntry SecurityCategory_ImportExport { get { return GetEntry("SecurityCategory_ImportExport"); } }
        public static TextEntry SecurityCategory_Report { get { return GetEntry("SecurityCategory_Report"); } }
        public static TextEntry SecurityCategory_System { get { return GetEntry("SecurityCategory_System"); } }
        /// <summary>
        /// SecurityTarget_ keys start here and continue, mixed with New_ keys, to the end of the
        /// class. Declaration order has no effect on lookup, since each getter resolves only its
        /// own literal, so new keys can be added anywhere without disturbing the others.
        /// </summary>
        public static TextEntry SecurityTarget_Algorithm { get { return GetEntry("SecurityTarget_Algorithm"); } }
        /// <summary>
        /// Several table keys come as a pair with an Element key: asset, band rate, burden rate,
        /// composite rate, direct rate, factor rate, scheduled rate and TM rate tables all do in
        /// this run. Each half of a pair is a separate resource entry, and supplying the text for
        /// one does not supply the other.
        /// </summary>
        public static TextEntry SecurityTarget_AssetTable { get { return GetEntry("SecurityTarget_AssetTable"); } }
        public static TextEntry SecurityTarget_AssetTableElement { get { return GetEntry("SecurityTarget_AssetTableElement"); } }
        public static TextEntry SecurityTarget_BandRateTable { get { return GetEntry("SecurityTarget_BandRateTable"); } }
        public static TextEntry SecurityTarget_BandRateTableElement { get { return GetEntry("SecurityTarget_BandRateTableElement"); } }
        public static TextEntry SecurityTarget_BurdenPool { get { return GetEntry("SecurityTarget_BurdenPool"); } }
        public static TextEntry SecurityTarget_BurdenRateTable { get { return GetEntry("SecurityTarget_BurdenRateTable"); } }
        public static TextEntry SecurityTarget_BurdenRateTableElement { get { return GetEntry("SecurityTarget_BurdenRateTableElement"); } }
        public static TextEntry SecurityTarget_CompanyInformation { get { return GetEntry("SecurityTarget_CompanyInformation"); } }
        public static TextEntry SecurityTarget_CompositeRateTable { get { return GetEntry("SecurityTarget_CompositeRateTable"); } }
        public static TextEntry SecurityTarget_CompositeRateTableElement { get { return GetEntry("SecurityTarget_CompositeRateTableElement"); } }
        public static TextEntry SecurityTarget_DirectRateTable { get { return GetEntry("SecurityTarget_DirectRateTable"); } }
        public static TextEntry SecurityTarget_DirectRateTableElement { get { return GetEntry("SecurityTarget_DirectRateTableElement"); } }
        public static TextEntry SecurityTarget_Factor { get { return GetEntry("SecurityTarget_Factor"); } }
        public static TextEntry SecurityTarget_FactorRateTable { get { return GetEntry("SecurityTarget_FactorRateTable"); } }
        public static TextEntry SecurityTarget_FactorRateTableElement { get { return GetEntry("SecurityTarget_FactorRateTableElement"); } }
        public static TextEntry SecurityTarget_RateBand { get { return GetEntry("SecurityTarget_RateBand"); } }
        public static TextEntry SecurityTarget_Resource { get { return GetEntry("SecurityTarget_Resource"); } }
        public static TextEntry SecurityTarget_ResourceClass { get { return GetEntry("SecurityTarget_ResourceClass"); } }
        /// <summary>
        /// SecurityTarget_Role and SecurityTarget_RolePermissionInfo further down are distinct
        /// keys. The lookup takes the whole string, so a shared beginning does not link their
        /// texts.
        /// </summary>
        public static TextEntry SecurityTarget_Role { get { return GetEntry("SecurityTarget_Role"); } }
        public static TextEntry SecurityTarget_ScheduledRateTable { get { return GetEntry("SecurityTarget_ScheduledRateTable"); } }
        public static TextEntry SecurityTarget_ScheduledRateTableElement { get { return GetEntry("SecurityTarget_ScheduledRateTableElement"); } }
        public static TextEntry SecurityTarget_SystemSettings { get { return GetEntry("SecurityTarget_SystemSettings"); } }
        public static TextEntry SecurityTarget_TMRateTable { get { return GetEntry("SecurityTarget_TMRateTable"); } }
        public static TextEntry SecurityTarget_TMRateTableElement { get { return GetEntry("SecurityTarget_TMRateTableElement"); } }
        public static TextEntry SecurityTarget_User { get { return GetEntry("SecurityTarget_User"); } }
        public static TextEntry SecurityTarget_AccountingCalendar { get { return GetEntry("SecurityTarget_AccountingCalendar"); } }
        public static TextEntry SecurityTarget_RegularReport { get { return GetEntry("SecurityTarget_RegularReport"); } }
        public static TextEntry SecurityTarget_RolePermissionInfo { get { return GetEntry("SecurityTarget_RolePermissionInfo"); } }
        public static TextEntry SecurityTarget_Vendor { get { return GetEntry("SecurityTarget_Vendor"); } }
        /// <summary>
        /// SecurityTarget_Proposal is a single key. The many SecurityTarget_Proposal_ keys declared
        /// later are separate full strings, not children of it. GetEntry does no splitting on
        /// underscores, so there is no fallback from a sub-key to this one.
        /// </summary>
        public static TextEntry SecurityTarget_Proposal { get { return GetEntry("SecurityTarget_Proposal"); } }
        public static TextEntry SecurityTarget_Task { get { return GetEntry("SecurityTarget_Task"); } }
        public static TextEntry SecurityTarget_ResourceAssignment { get { return GetEntry("SecurityTarget_ResourceAssignment"); } }
        public static TextEntry SecurityTarget_TravelAssignment { get { return GetEntry("SecurityTarget_TravelAssignment"); } }
        public static TextEntry SecurityTarget_ResourceGroupAssignment { get { return GetEntry("SecurityTarget_ResourceGroupAssignment"); } }
        public static TextEntry SecurityTarget_MaterialAssignment { get { return GetEntry("SecurityTarget_MaterialAssignment"); } }
        public static TextEntry SecurityTarget_TaskSOW { get { return GetEntry("SecurityTarget_TaskSOW"); } }
        public static TextEntry SecurityTarget_TaskBOE { get { return GetEntry("SecurityTarget_TaskBOE"); } }
        /// <summary>
        /// The export keys here are followed by the import keys.
        /// SecurityTarget_ExportInterdivisional and SecurityTarget_ImportInterdivisional are
        /// declared much later, so a complete list of import and export targets has to include
        /// those two as well.
        /// </summary>
        public static TextEntry SecurityTarget_ExportASCII { get { return GetEntry("SecurityTarget_ExportASCII"); } }
        public static TextEntry SecurityTarget_ExportXML { get { return GetEntry("SecurityTarget_ExportXML"); } }
        public static TextEntry SecurityTarget_ExportProposal { get { return GetEntry("SecurityTarget_ExportProposal"); } }
        public static TextEntry SecurityTarget_ExportExcel { get { return GetEntry("SecurityTarget_ExportExcel"); } }
        public static TextEntry SecurityTarget_ExportSubcontractor { get { return GetEntry("SecurityTarget_ExportSubcontractor"); } }
        public static TextEntry SecurityTarget_ExportMSProject { get { return GetEntry("SecurityTarget_ExportMSProject"); } }
        public static TextEntry SecurityTarget_ImportASCII { get { return GetEntry("SecurityTarget_ImportASCII"); } }
        public static TextEntry SecurityTarget_ImportXML { get { return GetEntry("SecurityTarget_ImportXML"); } }
        public static TextEntry SecurityTarget_ImportSubcontractor { get { return GetEntry("SecurityTarget_ImportSubcontractor"); } }
        public static TextEntry SecurityTarget_ImportMSProject { get { return GetEntry("SecurityTarget_ImportMSProject"); } }
        /// <summary>
        /// SecurityTarget_FieldEditing and SecurityTarget_ResourceFieldEditing are independent
        /// entries, and neither text is derived from the other.
        /// </summary>
        public static TextEntry SecurityTarget_FieldEditing { get { return GetEntry("SecurityTarget_FieldEditing"); } }
        public static TextEntry SecurityTarget_ResourceFieldEditing { get { return GetEntry("SecurityTarget_ResourceFieldEditing"); } }
        public static TextEntry SecurityTarget_FlexShift { get { return GetEntry("SecurityTarget_FlexShift"); } }
        public static TextEntry SecurityTarget_TargetPricing { get { return GetEntry("SecurityTarget_TargetPricing"); } }
        public static TextEntry SecurityTarget_TargetFee { get { return GetEntry("SecurityTarget_TargetFee"); } }
        public static TextEntry SecurityTarget_ResourceChanges { get { return GetEntry("SecurityTarget_ResourceChanges"); } }
        public static TextEntry SecurityTarget_MaterialQuantityRedistribution { get { return GetEntry("SecurityTarget_MaterialQuantityRedistribution"); } }
        public static TextEntry SecurityTarget_ResourceDistribution { get { return GetEntry("SecurityTarget_ResourceDistribution"); } }
        public static TextEntry SecurityTarget_ResourceSwitching { get { return GetEntry("SecurityTarget_ResourceSwitching"); } }
        public static TextEntry SecurityTarget_TravelSwitching { get { return GetEntry("SecurityTarget_TravelSwitching"); } }
        /// <summary>
        /// The update and selection keys here are separate from SecurityTarget_ProposalSelection
        /// and SecurityTarget_MaterialSelection, which are declared elsewhere in the class. Each
        /// needs its own resource entry.
        /// </summary>
        public static TextEntry SecurityTarget_ProposalUpdate { get { return GetEntry("SecurityTarget_ProposalUpdate"); } }
        public static TextEntry SecurityTarget_TaskSelection { get { return GetEntry("SecurityTarget_TaskSelection"); } }
        public static TextEntry SecurityTarget_ResourceSelection { get { return GetEntry("SecurityTarget_ResourceSelection"); } }
        public static TextEntry SecurityTarget_SOWTextTemplate { get { return GetEntry("SecurityTarget_SOWTextTemplate"); } }
        public static TextEntry SecurityTarget_BOETextTemplate { get { return GetEntry("SecurityTarget_BOETextTemplate"); } }
        public static TextEntry SecurityTarget_TitleTable { get { return GetEntry("SecurityTarget_TitleTable"); } }
        public static TextEntry SecurityTarget_Title { get { return GetEntry("SecurityTarget_Title"); } }
        /// <summary>
        /// SecurityTarget_ResourceSet is separate from SecurityTarget_ResourceSetAssignment,
        /// SecurityTarget_ResourceSetTable and SecurityTarget_ResourceSetTableElement, which are
        /// declared further down.
        /// </summary>
        public static TextEntry SecurityTarget_ResourceSet { get { return GetEntry("SecurityTarget_ResourceSet"); } }
        public static TextEntry SecurityTarget_ResourceField { get { return GetEntry("SecurityTarget_ResourceField"); } }
        public static TextEntry SecurityTarget_ResourceGroup { get { return GetEntry("SecurityTarget_ResourceGroup"); } }
        public static TextEntry SecurityTarget_TravelExpense { get { return GetEntry("SecurityTarget_TravelExpense"); } }
        public static TextEntry SecurityTarget_Travel { get { return GetEntry("SecurityTarget_Travel"); } }
        public static TextEntry SecurityTarget_Curve { get { return GetEntry("SecurityTarget_Curve"); } }
        public static TextEntry SecurityTarget_Product { get { return GetEntry("SecurityTarget_Product"); } }
        public static TextEntry SecurityTarget_Part { get { return GetEntry("SecurityTarget_Part"); } }
        public static TextEntry SecurityTarget_Assembly { get { return GetEntry("SecurityTarget_Assembly"); } }
        /// <summary>
        /// SecurityTarget_MaterialCostSource and SecurityTarget_MaterialCostSourceField are
        /// distinct keys, as is SecurityTarget_MaterialCostRuleSet near the end of the class.
        /// </summary>
        public static TextEntry SecurityTarget_MaterialCostSource { get { return GetEntry("SecurityTarget_MaterialCostSource"); } }
        public static TextEntry SecurityTarget_MaterialField { get { return GetEntry("SecurityTarget_MaterialField"); } }
        public static TextEntry SecurityTarget_VendorField { get { return GetEntry("SecurityTarget_VendorField"); } }
        public static TextEntry SecurityTarget_MaterialCostSourceField { get { return GetEntry("SecurityTarget_MaterialCostSourceField"); } }
        public static TextEntry SecurityTarget_MaterialSelection { get { return GetEntry("SecurityTarget_MaterialSelection"); } }
        public static TextEntry SecurityTarget_SmallBusinessCode { get { return GetEntry("SecurityTarget_SmallBusinessCode"); } }

        /// <summary>
        /// New_ keys form a second prefix. All of them except New_ResourceSummaryDefinition share
        /// their suffix with a SecurityTarget_ key in this class; for example, New_Algorithm pairs
        /// with SecurityTarget_Algorithm. The two keys of such a pair are still separate resource
        /// entries, so nothing here keeps their texts in step.
        /// </summary>
        public static TextEntry New_Algorithm { get { return GetEntry("New_Algorithm"); } }
        public static TextEntry New_BurdenPool { get { return GetEntry("New_BurdenPool"); } }
        public static TextEntry New_ResourceClass { get { return GetEntry("New_ResourceClass"); } }
        public static TextEntry New_Resource { get { return GetEntry("New_Resource"); } }
        public static TextEntry New_RateBand { get { return GetEntry("New_RateBand"); } }
        public static TextEntry New_Factor { get { return GetEntry("New_Factor"); } }
        public static TextEntry New_AssetTable { get { return GetEntry("New_AssetTable"); } }
        public static TextEntry New_BurdenRateTable { get { return GetEntry("New_BurdenRateTable"); } }
        public static TextEntry New_DirectRateTable { get { return GetEntry("New_DirectRateTable"); } }
        public static TextEntry New_CompositeRateTable { get { return GetEntry("New_CompositeRateTable"); } }
        public static TextEntry New_TMRateTable { get { return GetEntry("New_TMRateTable"); } }
        public static TextEntry New_BandRateTable { get { return GetEntry("New_BandRateTable"); } }
        public static TextEntry New_ScheduledRateTable { get { return GetEntry("New_ScheduledRateTable"); } }
        public static TextEntry New_FactorRateTable { get { return GetEntry("New_FactorRateTable"); } }
        public static TextEntry New_RegularReport { get { return GetEntry("New_RegularReport"); } }

        /// <summary>
        /// SecurityTarget_BuildTitleTable stands apart from SecurityTarget_TitleTable and
        /// New_TitleTable. All three are looked up by their own literals.
        /// </summary>
        public static TextEntry SecurityTarget_BuildTitleTable { get { return GetEntry("SecurityTarget_BuildTitleTable"); } }

        /// <summary>
        /// The escalation rate table group keeps its table, element and New_ keys together in one
        /// run, unlike the earlier rate tables, whose New_ keys were gathered into one block.
        /// </summary>
        public static TextEntry SecurityTarget_EscalationRateTable { get { return GetEntry("SecurityTarget_EscalationRateTable"); } }
        public static TextEntry SecurityTarget_EscalationRateTableElement { get { return GetEntry("SecurityTarget_EscalationRateTableElement"); } }
        public static TextEntry New_EscalationRateTable { get { return GetEntry("New_EscalationRateTable"); } }

        /// <summary>
        /// The cost and override keys in this run each resolve a single resource entry. The rate
        /// override keys that follow use a different suffix, RateOverrides, and are also separate
        /// entries.
        /// </summary>
        public static TextEntry SecurityTarget_BurdenCost { get { return GetEntry("SecurityTarget_BurdenCost"); } }
        public static TextEntry SecurityTarget_DirectCost { get { return GetEntry("SecurityTarget_DirectCost"); } }
        public static TextEntry SecurityTarget_OverrideRateBand { get { return GetEntry("SecurityTarget_OverrideRateBand"); } }
        public static TextEntry SecurityTarget_OverrideBurdenPool { get { return GetEntry("SecurityTarget_OverrideBurdenPool"); } }
        public static TextEntry SecurityTarget_OverrideFee { get { return GetEntry("SecurityTarget_OverrideFee"); } }
        public static TextEntry SecurityTarget_OverrideCalendar { get { return GetEntry("SecurityTarget_OverrideCalendar"); } }

        public static TextEntry New_TitleTable { get { return GetEntry("New_TitleTable"); } }
        public static TextEntry SecurityTarget_PrepareForGovernment { get { return GetEntry("SecurityTarget_PrepareForGovernment"); } }
        public static TextEntry SecurityTarget_ResourceTable { get { return GetEntry("SecurityTarget_ResourceTable"); } }


        /// <summary>
        /// The RateOverrides keys are spread over the class. Band, burden, exchange, direct and
        /// scheduled are here, SecurityTarget_TravelRateOverrides is with the travel rate group,
        /// and SecurityTarget_FactorRateOverrides is with the adjust keys, so a search by suffix
        /// finds all seven.
        /// </summary>
        public static TextEntry SecurityTarget_BandRateOverrides { get { return GetEntry("SecurityTarget_BandRateOverrides"); } }
        public static TextEntry SecurityTarget_BurdenRateOverrides { get { return GetEntry("SecurityTarget_BurdenRateOverrides"); } }
        public static TextEntry SecurityTarget_ExchangeRateOverrides { get { return GetEntry("SecurityTarget_ExchangeRateOverrides"); } }
        public static TextEntry SecurityTarget_DirectRateOverrides { get { return GetEntry("SecurityTarget_DirectRateOverrides"); } }
        public static TextEntry SecurityTarget_ScheduledRateOverrides { get { return GetEntry("SecurityTarget_ScheduledRateOverrides"); } }

        public static TextEntry SecurityTarget_FormulaAssignment { get { return GetEntry("SecurityTarget_FormulaAssignment"); } }
        public static TextEntry SecurityTarget_ResourceSetAssignment { get { return GetEntry("SecurityTarget_ResourceSetAssignment"); } }

        /// <summary>
        /// This key is independent of SecurityTarget_Proposal_PermissionInfo and
        /// SecurityTarget_RolePermissionInfo. The lookup treats each full string separately.
        /// </summary>
        public static TextEntry SecurityTarget_DefaultLockedProposalPermissionInfo { get { return GetEntry("SecurityTarget_DefaultLockedProposalPermissionInfo"); } }

        /// <summary>
        /// The archive and restore keys here pair global with proposal. SecurityTarget_ArchiveJob
        /// and SecurityTarget_ArchiveJobLog are declared later and are further separate entries.
        /// </summary>
        public static TextEntry SecurityTarget_ArchiveGlobal { get { return GetEntry("SecurityTarget_ArchiveGlobal"); } }
        public static TextEntry SecurityTarget_ArchiveProposal { get { return GetEntry("SecurityTarget_ArchiveProposal"); } }
        public static TextEntry SecurityTarget_RestoreGlobal { get { return GetEntry("SecurityTarget_RestoreGlobal"); } }
        public static TextEntry SecurityTarget_RestoreProposal { get { return GetEntry("SecurityTarget_RestoreProposal"); } }

        /// <summary>
        /// The Current keys are distinct from the plain table keys.
        /// SecurityTarget_CurrentDirectRateTable, for example, does not fall back to
        /// SecurityTarget_DirectRateTable. SecurityTarget_CurrentTravelRateTable and
        /// SecurityTarget_CurrentAlgorithm are declared further down.
        /// </summary>
        public static TextEntry SecurityTarget_CurrentDirectRateTable { get { return GetEntry("SecurityTarget_CurrentDirectRateTable"); } }
        public static TextEntry SecurityTarget_CurrentFactorRateTable { get { return GetEntry("SecurityTarget_CurrentFactorRateTable"); } }
        public static TextEntry SecurityTarget_CurrentScheduledRateTable { get { return GetEntry("SecurityTarget_CurrentScheduledRateTable"); } }
        public static TextEntry SecurityTarget_CurrentExchangeRateTable { get { return GetEntry("SecurityTarget_CurrentExchangeRateTable"); } }

        /// <summary>
        /// The exchange rate table and element keys are here, and New_ExchangeRateTable follows a
        /// few lines below, after the batch report keys.
        /// </summary>
        public static TextEntry SecurityTarget_ExchangeRateTable { get { return GetEntry("SecurityTarget_ExchangeRateTable"); } }
        public static TextEntry SecurityTarget_ExchangeRateTableElement { get { return GetEntry("SecurityTarget_ExchangeRateTableElement"); } }

        public static TextEntry New_BatchReport { get { return GetEntry("New_BatchReport"); } }
        public static TextEntry SecurityTarget_BatchReport { get { return GetEntry("SecurityTarget_BatchReport"); } }
        public static TextEntry New_ExchangeRateTable { get { return GetEntry("New_ExchangeRateTable"); } }

        /// <summary>
        /// The travel rate group declares its table, element, Current, RateOverrides and New_ keys
        /// together. SecurityTarget_Activity sits inside this run but is its own entry.
        /// </summary>
        public static TextEntry SecurityTarget_TravelRateTable { get { return GetEntry("SecurityTarget_TravelRateTable"); } }
        public static TextEntry SecurityTarget_TravelRateTableElement { get { return GetEntry("SecurityTarget_TravelRateTableElement"); } }
        public static TextEntry SecurityTarget_CurrentTravelRateTable { get { return GetEntry("SecurityTarget_CurrentTravelRateTable"); } }
        public static TextEntry SecurityTarget_TravelRateOverrides { get { return GetEntry("SecurityTarget_TravelRateOverrides"); } }
        public static TextEntry SecurityTarget_Activity { get { return GetEntry("SecurityTarget_Activity"); } }
        public static TextEntry New_TravelRateTable { get { return GetEntry("New_TravelRateTable"); } }

        /// <summary>
        /// SecurityTarget_CurrentAlgorithm and SecurityTarget_AlgorithmEditor are separate from
        /// SecurityTarget_Algorithm and New_Algorithm, and each resolves only its own text.
        /// </summary>
        public static TextEntry SecurityTarget_CurrentAlgorithm { get { return GetEntry("SecurityTarget_CurrentAlgorithm"); } }
        public static TextEntry SecurityTarget_AlgorithmEditor { get { return GetEntry("SecurityTarget_AlgorithmEditor"); } }

        /// <summary>
        /// The project keys include a SecurityCategory_ key. It belongs to the category prefix even
        /// though it is declared here, away from the other categories.
        /// </summary>
        public static TextEntry SecurityTarget_Project { get { return GetEntry("SecurityTarget_Project"); } }
        public static TextEntry SecurityCategory_Project { get { return GetEntry("SecurityCategory_Project"); } }
        public static TextEntry SecurityTarget_ProjectPermissionInfo { get { return GetEntry("SecurityTarget_ProjectPermissionInfo"); } }

        /// <summary>
        /// Each adjust key resolves its own entry. SecurityTarget_AdjustRateCard, declared later,
        /// completes this set.
        /// </summary>
        public static TextEntry SecurityTarget_AdjustBandRateEscalationSet { get { return GetEntry("SecurityTarget_AdjustBandRateEscalationSet"); } }
        public static TextEntry SecurityTarget_AdjustBurdenRate { get { return GetEntry("SecurityTarget_AdjustBurdenRate"); } }
        public static TextEntry SecurityTarget_AdjustResourceRateEscalationSet { get { return GetEntry("SecurityTarget_AdjustResourceRateEscalationSet"); } }
        public static TextEntry SecurityTarget_FactorRateOverrides { get { return GetEntry("SecurityTarget_FactorRateOverrides"); } }

        /// <summary>
        /// SecurityTarget_TaskNotes is separate from SecurityTarget_Proposal_Notes further down,
        /// and the two texts are not shared.
        /// </summary>
        public static TextEntry SecurityTarget_TaskNotes { get { return GetEntry("SecurityTarget_TaskNotes"); } }

        public static TextEntry SecurityTarget_MergeProposals { get { return GetEntry("SecurityTarget_MergeProposals"); } }

        public static TextEntry SecurityTarget_ProposalDefaults { get { return GetEntry("SecurityTarget_ProposalDefaults"); } }
        public static TextEntry SecurityTarget_ReportDefaults { get { return GetEntry("SecurityTarget_ReportDefaults"); } }

        public static TextEntry SecurityTarget_Folder { get { return GetEntry("SecurityTarget_Folder"); } }
        public static TextEntry SecurityTarget_FolderPermissionInfo { get { return GetEntry("SecurityTarget_FolderPermissionInfo"); } }

        /// <summary>
        /// The work schedule group keeps its table, element, single schedule and both New_ keys
        /// together. SecurityTarget_LaborCategory and SecurityTarget_RateCardElement sit in the
        /// same run as separate entries.
        /// </summary>
        public static TextEntry SecurityTarget_WorkScheduleTable { get { return GetEntry("SecurityTarget_WorkScheduleTable"); } }
        public static TextEntry SecurityTarget_WorkScheduleTableElement { get { return GetEntry("SecurityTarget_WorkScheduleTableElement"); } }
        public static TextEntry SecurityTarget_WorkSchedule { get { return GetEntry("SecurityTarget_WorkSchedule"); } }
        public static TextEntry SecurityTarget_LaborCategory { get { return GetEntry("SecurityTarget_LaborCategory"); } }
        public static TextEntry SecurityTarget_RateCardElement { get { return GetEntry("SecurityTarget_RateCardElement"); } }
        public static TextEntry New_WorkSchedule { get { return GetEntry("New_WorkSchedule"); } }
        public static TextEntry New_WorkScheduleTable { get { return GetEntry("New_WorkScheduleTable"); } }

        public static TextEntry SecurityTarget_ExportInterdivisional { get { return GetEntry("SecurityTarget_ExportInterdivisional"); } }
        public static TextEntry SecurityTarget_ImportInterdivisional { get { return GetEntry("SecurityTarget_ImportInterdivisional"); } }

        /// <summary>
        /// The two log keys are independent of SecurityTarget_ArchiveJobLog, and each is looked up
        /// by its own literal.
        /// </summary>
        public static TextEntry SecurityTarget_ProcessLog { get { return GetEntry("SecurityTarget_ProcessLog"); } }

        public static TextEntry SecurityTarget_ChangeLog { get { return GetEntry("SecurityTarget_ChangeLog"); } }

        /// <summary>
        /// The Cer table follows the same three-key pattern as the other tables: table, element and
        /// New_.
        /// </summary>
        public static TextEntry SecurityTarget_CerTable { get { return GetEntry("SecurityTarget_CerTable"); } }
        public static TextEntry SecurityTarget_CerTableElement { get { return GetEntry("SecurityTarget_CerTableElement"); } }
        public static TextEntry New_CerTable { get { return GetEntry("New_CerTable"); } }

        /// <summary>
        /// New_ResourceSetTable is declared before its SecurityTarget_ counterparts here, which
        /// does not matter, since order never affects lookup.
        /// </summary>
        public static TextEntry New_ResourceSetTable { get { return GetEntry("New_ResourceSetTable"); } }
        public static TextEntry SecurityTarget_ResourceSetTable { get { return GetEntry("SecurityTarget_ResourceSetTable"); } }
        public static TextEntry SecurityTarget_ResourceSetTableElement { get { return GetEntry("SecurityTarget_ResourceSetTableElement"); } }

        /// <summary>
        /// SecurityTarget_PrepareForContractor and SecurityTarget_PrepareForGovernment, declared
        /// earlier, are separate entries.
        /// </summary>
        public static TextEntry SecurityTarget_PrepareForContractor { get { return GetEntry("SecurityTarget_PrepareForContractor"); } }

        public static TextEntry SecurityTarget_AdjustRateCard { get { return GetEntry("SecurityTarget_AdjustRateCard"); } }

        public static TextEntry SecurityTarget_ArchiveJob { get { return GetEntry("SecurityTarget_ArchiveJob"); } }
        public static TextEntry SecurityTarget_ArchiveJobLog { get { return GetEntry("SecurityTarget_ArchiveJobLog"); } }

        /// <summary>
        /// SecurityTarget_ProposalSelection has no underscore between Proposal and Selection, so it
        /// falls outside the SecurityTarget_Proposal_ run that begins on the next line. A search by
        /// that prefix will not find it.
        /// </summary>
        public static TextEntry SecurityTarget_ProposalSelection { get { return GetEntry("SecurityTarget_ProposalSelection"); } }
        /// <summary>
        /// The SecurityTarget_Proposal_ keys are grouped by blank lines, and where a run has a
        /// RelatedInfo key, that key is declared first. The grouping is only visual: GetEntry
        /// receives the full string, so no key inherits text from its group's RelatedInfo key.
        /// </summary>
        public static TextEntry SecurityTarget_Proposal_GeneralInfo { get { return GetEntry("SecurityTarget_Proposal_GeneralInfo"); } }
        public static TextEntry SecurityTarget_Proposal_CalendarInfo { get { return GetEntry("SecurityTarget_Proposal_CalendarInfo"); } }
        public static TextEntry SecurityTarget_Proposal_PricingInfo { get { return GetEntry("SecurityTarget_Proposal_PricingInfo"); } }

        public static TextEntry SecurityTarget_Proposal_ThreePointEstimateRelatedInfo { get { return GetEntry("SecurityTarget_Proposal_ThreePointEstimateRelatedInfo"); } }
        public static TextEntry SecurityTarget_Proposal_ThreePointEstimateInfo { get { return GetEntry("SecurityTarget_Proposal_ThreePointEstimateInfo"); } }
        public static TextEntry SecurityTarget_Proposal_ThreePointEstimateRateInfo { get { return GetEntry("SecurityTarget_Proposal_ThreePointEstimateRateInfo"); } }

        public static TextEntry SecurityTarget_Proposal_SummaryFieldRelatedInfo { get { return GetEntry("SecurityTarget_Proposal_SummaryFieldRelatedInfo"); } }
        public static TextEntry SecurityTarget_Proposal_SummaryFieldInfo { get { return GetEntry("SecurityTarget_Proposal_SummaryFieldInfo"); } }
        public static TextEntry SecurityTarget_Proposal_SummaryFieldMapInfo { get { return GetEntry("SecurityTarget_Proposal_SummaryFieldMapInfo"); } }

        public static TextEntry SecurityTarget_Proposal_ResourceFieldRelatedInfo { get { return GetEntry("SecurityTarget_Proposal_ResourceFieldRelatedInfo"); } }
        public static TextEntry SecurityTarget_Proposal_ResourceFieldInfo { get { return GetEntry("SecurityTarget_Proposal_ResourceFieldInfo"); } }
        public static TextEntry SecurityTarget_Proposal_ResourceInfoMap { get { return GetEntry("SecurityTarget_Proposal_ResourceInfoMap"); } }

        public static TextEntry SecurityTarget_Proposal_TaskInputInfo { get { return GetEntry("SecurityTarget_Proposal_TaskInputInfo"); } }
        public static TextEntry SecurityTarget_Proposal_TravelInfo { get { return GetEntry("SecurityTarget_Proposal_TravelInfo"); } }

        public static TextEntry SecurityTarget_Proposal_ResourceAllocationInfo { get { return GetEntry("SecurityTarget_Proposal_ResourceAllocationInfo"); } }
        public static TextEntry SecurityTarget_Proposal_CerInfo { get { return GetEntry("SecurityTarget_Proposal_CerInfo"); } }
        public static TextEntry SecurityTarget_Proposal_CurrencyInfo { get { return GetEntry("SecurityTarget_Proposal_CurrencyInfo"); } }

        /// <summary>
        /// SecurityTarget_Proposal_PermissionInfo and SecurityTarget_Proposal_TaskPermissionInfo
        /// are each looked up whole and are distinct from
        /// SecurityTarget_DefaultLockedProposalPermissionInfo.
        /// </summary>
        public static TextEntry SecurityTarget_Proposal_PermissionInfo { get { return GetEntry("SecurityTarget_Proposal_PermissionInfo"); } }
        public static TextEntry SecurityTarget_Proposal_TaskPermissionInfo { get { return GetEntry("SecurityTarget_Proposal_TaskPermissionInfo"); } }

        public static TextEntry SecurityTarget_Proposal_Notes { get { return GetEntry("SecurityTarget_Proposal_Notes"); } }

        public static TextEntry SecurityTarget_Proposal_ReportRelatedInfo { get { return GetEntry("SecurityTarget_Proposal_ReportRelatedInfo"); } }
        public static TextEntry SecurityTarget_Proposal_ReportHeaderInfo { get { return GetEntry("SecurityTarget_Proposal_ReportHeaderInfo"); } }
        public static TextEntry SecurityTarget_Proposal_GovernmentRelatedInfo { get { return GetEntry("SecurityTarget_Proposal_GovernmentRelatedInfo"); } }
        public static TextEntry SecurityTarget_Proposal_SectionBInfo { get { return GetEntry("SecurityTarget_Proposal_SectionBInfo"); } }
        public static TextEntry SecurityTarget_Proposal_RiskAssessmentInfo { get { return GetEntry("SecurityTarget_Proposal_RiskAssessmentInfo"); } }
        public static TextEntry SecurityTarget_Proposal_CoverSheetInfo { get { return GetEntry("SecurityTarget_Proposal_CoverSheetInfo"); } }
        public static TextEntry SecurityTarget_Proposal_PhaseInfo { get { return GetEntry("SecurityTarget_Proposal_PhaseInfo"); } }
        public static TextEntry SecurityTarget_Proposal_ReportFooterInfo { get { return GetEntry("SecurityTarget_Proposal_ReportFooterInfo"); } }

        public static TextEntry SecurityTarget_Proposal_MaterialRelatedInfo { get { return GetEntry("SecurityTarget_Proposal_MaterialRelatedInfo"); } }
        public static TextEntry SecurityTarget_Proposal_ProductInfo { get { return GetEntry("SecurityTarget_Proposal_ProductInfo"); } }
        public static TextEntry SecurityTarget_Proposal_MaterialConsolidationInfo { get { return GetEntry("SecurityTarget_Proposal_MaterialConsolidationInfo"); } }

        public static TextEntry SecurityTarget_Proposal_WorkflowRelatedInfo { get { return GetEntry("SecurityTarget_Proposal_WorkflowRelatedInfo"); } }
        public static TextEntry SecurityTarget_Proposal_WorkflowInfo { get { return GetEntry("SecurityTarget_Proposal_WorkflowInfo"); } }
        public static TextEntry SecurityTarget_Proposal_WorkflowRoleInfo { get { return GetEntry("SecurityTarget_Proposal_WorkflowRoleInfo"); } }
        public static TextEntry SecurityTarget_Proposal_WorkflowStepInfo { get { return GetEntry("SecurityTarget_Proposal_WorkflowStepInfo"); } }

        /// <summary>
        /// New_ResourceSummaryDefinition is the only New_ key in this class with no SecurityTarget_
        /// key of the same suffix.
        /// </summary>
        public static TextEntry New_ResourceSummaryDefinition { get { return GetEntry("New_ResourceSummaryDefinition"); } }

        /// <summary>
        /// SecurityTarget_AccessTag and SecurityTarget_ObjectAccessTags are independent entries,
        /// since the lookup does not relate singular and plural names.
        /// </summary>
        public static TextEntry SecurityTarget_AccessTag { get { return GetEntry("SecurityTarget_AccessTag"); } }
        public static TextEntry SecurityTarget_ObjectAccessTags { get { return GetEntry("SecurityTarget_ObjectAccessTags"); } }

        public static TextEntry SecurityTarget_MaterialCostRuleSet { get { return GetEntry("SecurityTarget_MaterialCostRuleSet"); } }

        /// <summary>
        /// These two SecurityTarget_Proposal_ keys follow the same rule as the others: each literal
        /// must match a resource name exactly.
        /// </summary>
        public static TextEntry SecurityTarget_Proposal_DOEForm4620Info { get { return GetEntry("SecurityTarget_Proposal_DOEForm4620Info"); } }
        public static TextEntry SecurityTarget_Proposal_FWPFormInfo { get { return GetEntry("SecurityTarget_Proposal_FWPFormInfo"); } }

        /// <summary>
        /// Public, so code in the assembly can also fetch a key that has no property. A string
        /// passed here is not checked by the compiler, unlike the literals fixed inside the
        /// properties, so a mistyped key is not caught when building.
        /// </summary>
        public static TextEntry GetEntry(string key)
        {
            // Passes the key on unchanged to TextProvider closed over SecurityDescription. The
            // lookup is tied to this type rather than to an instance, and no instance of this
            // class is created on this line.
            return TextProvider<SecurityDescription>.GetEntry(key);
        }
    }
}
