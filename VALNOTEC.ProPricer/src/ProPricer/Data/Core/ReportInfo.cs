/*
 * Serves the display names and descriptions of reports and libraries as static TextEntry
 * properties, each fetched by a string key from the resource set embedded under
 * VALNOTEC.ProPricer.Client.Resources.ReportInfo. Reading a property passes a literal key, spelled
 * the same as the property, to the static GetEntry method, which forwards it to
 * TextProvider<ReportInfo>. That type argument names this class, whose private constructor gives
 * its base SRTextProvider a ResourceManager over the resources in this class's own assembly. No
 * value is cached in this class, so each read goes through GetEntry again. Every key prefix
 * appears twice, once ending in _Name and once in _Description, and the two keys of a pair are
 * fetched independently.
 */
using System.Reflection;
using VALNOTEC.ProPricer.General;


namespace VALNOTEC.ProPricer.Data.Core
{
    /// <summary>
    /// Derives from SRTextProvider and adds only a constructor that supplies the resource source,
    /// plus static accessors. It declares no fields of its own, so any lookup state lives outside
    /// this class's own declarations.
    /// </summary>
    internal class ReportInfo : SRTextProvider
    {
        /// <summary>
        /// Private, so no code outside this class can construct it, and nothing in this class calls
        /// it directly; the properties need no instance because they are static. The base name is
        /// an absolute manifest name, independent of this class's Data.Core namespace. Moving the
        /// class to another namespace therefore leaves lookups intact, while renaming or moving the
        /// resource file changes its manifest name, which must then be matched here. GetTypeInfo,
        /// an extension from System.Reflection, yields the assembly that defines this class, so the
        /// resources must be embedded in that same assembly.
        /// </summary>
        private ReportInfo()
            : base(new System.Resources.ResourceManager("VALNOTEC.ProPricer.Client.Resources.ReportInfo", typeof(ReportInfo).GetTypeInfo().Assembly)) { }


        /// <summary>
        /// Every property below has this shape: a static getter with no backing field that calls
        /// GetEntry with a string literal equal to its own name, so each read performs a new
        /// lookup. The key is a literal rather than nameof. A refactoring rename of the property
        /// leaves the key unchanged, whereas editing the literal requires a resource entry with the
        /// new name.
        /// </summary>
        public static TextEntry AdhocCostBreakdown_Name
        {
            // An unqualified GetEntry here resolves to the GetEntry(string) declared in this
            // class, because C# prefers an applicable method of the derived class. It therefore
            // always goes through the TextProvider<ReportInfo> forwarding at the end of the class.
            get { return GetEntry("AdhocCostBreakdown_Name"); }
        }

        /// <summary>
        /// Looked up independently of AdhocCostBreakdown_Name: the two keys share only a prefix,
        /// and nothing here derives one from the other. A missing or renamed description entry
        /// therefore has no bearing on the name lookup.
        /// </summary>
        public static TextEntry AdhocCostBreakdown_Description
        {
            get { return GetEntry("AdhocCostBreakdown_Description"); }
        }

        /// <summary>
        /// AnnualCostBreakdown and AnnualCostSummary differ only in the last word of the prefix,
        /// and each resolves its own entry. Nothing here checks that a key belongs to the property
        /// that holds it, so a literal copied from a neighbouring property would return that
        /// neighbour's text instead.
        /// </summary>
        public static TextEntry AnnualCostBreakdown_Name
        {
            get { return GetEntry("AnnualCostBreakdown_Name"); }
        }

        public static TextEntry AnnualCostBreakdown_Description
        {
            get { return GetEntry("AnnualCostBreakdown_Description"); }
        }

        public static TextEntry AnnualCostSummary_Name
        {
            get { return GetEntry("AnnualCostSummary_Name"); }
        }

        public static TextEntry AnnualCostSummary_Description
        {
            get { return GetEntry("AnnualCostSummary_Description"); }
        }

        public static TextEntry AssemblyLibrary_Name
        {
            get { return GetEntry("AssemblyLibrary_Name"); }
        }

        public static TextEntry AssemblyLibrary_Description
        {
            get { return GetEntry("AssemblyLibrary_Description"); }
        }

        public static TextEntry BidCostWorksheet_Name
        {
            get { return GetEntry("BidCostWorksheet_Name"); }
        }

        public static TextEntry BidCostWorksheet_Description
        {
            get { return GetEntry("BidCostWorksheet_Description"); }
        }
        
        public static TextEntry BillOfMaterials_Name
        {
            get { return GetEntry("BillOfMaterials_Name"); }
        }

        public static TextEntry BillOfMaterials_Description
        {
            get { return GetEntry("BillOfMaterials_Description"); }
        }

        public static TextEntry BurdenPoolLibrary_Name
        {
            get { return GetEntry("BurdenPoolLibrary_Name"); }
        }

        public static TextEntry BurdenPoolLibrary_Description
        {
            get { return GetEntry("BurdenPoolLibrary_Description"); }
        }

        public static TextEntry BurdenRate_Name
        {
            get { return GetEntry("BurdenRate_Name"); }
        }

        public static TextEntry BurdenRate_Description
        {
            get { return GetEntry("BurdenRate_Description"); }
        }

        /// <summary>
        /// The digits are part of the key, so DDForm1861_Name must match the resource entry
        /// character for character, number included. The same holds for DDForm1547 and DOEForm4620
        /// further down.
        /// </summary>
        public static TextEntry DDForm1861_Name
        {
            get { return GetEntry("DDForm1861_Name"); }
        }

        public static TextEntry DDForm1861_Description
        {
            get { return GetEntry("DDForm1861_Description"); }
        }

        public static TextEntry DetailCostBreakdown_Name
        {
            get { return GetEntry("DetailCostBreakdown_Name"); }
        }

        public static TextEntry DetailCostBreakdown_Description
        {
            get { return GetEntry("DetailCostBreakdown_Description"); }
        }

        /// <summary>
        /// DetailGroupTravel and DetailTravel share their start and suffix but are separate keys.
        /// Removing the word Group from this literal would point the property at the DetailTravel
        /// entry.
        /// </summary>
        public static TextEntry DetailGroupTravel_Name
        {
            get { return GetEntry("DetailGroupTravel_Name"); }
        }

        public static TextEntry DetailGroupTravel_Description
        {
            get { return GetEntry("DetailGroupTravel_Description"); }
        }

        public static TextEntry DetailTravel_Name
        {
            get { return GetEntry("DetailTravel_Name"); }
        }

        public static TextEntry DetailTravel_Description
        {
            get { return GetEntry("DetailTravel_Description"); }
        }
        
        /// <summary>
        /// DirectRate has relatives further down, DirectRateBuildUp and ComparisonDirectRate, each
        /// with its own entries. A change to the DirectRate text affects neither of them.
        /// </summary>
        public static TextEntry DirectRate_Name
        {
            get { return GetEntry("DirectRate_Name"); }
        }

        public static TextEntry DirectRate_Description
        {
            get { return GetEntry("DirectRate_Description"); }
        }

        /// <summary>
        /// The key is passed as written, with no prefix, suffix or marker added in this class, so
        /// the resource entry must be named exactly ElementMatrix_Name.
        /// </summary>
        public static TextEntry ElementMatrix_Name
        {
            get { return GetEntry("ElementMatrix_Name"); }
        }

        public static TextEntry ElementMatrix_Description
        {
            get { return GetEntry("ElementMatrix_Description"); }
        }
        
        public static TextEntry ElementsOfCost_Name
        {
            get { return GetEntry("ElementsOfCost_Name"); }
        }

        public static TextEntry ElementsOfCost_Description
        {
            get { return GetEntry("ElementsOfCost_Description"); }
        }

        public static TextEntry FiscalYearSummary_Name
        {
            get { return GetEntry("FiscalYearSummary_Name"); }
        }

        public static TextEntry FiscalYearSummary_Description
        {
            get { return GetEntry("FiscalYearSummary_Description"); }
        }
        
        /// <summary>
        /// MaterialAdhoc, MaterialCostAdhoc and, later, SummaryAdhoc and AdhocCostBreakdown are
        /// four separate keys. They overlap in wording but not in name, so each needs its own pair
        /// of resource entries.
        /// </summary>
        public static TextEntry MaterialAdhoc_Name
        {
            get { return GetEntry("MaterialAdhoc_Name"); }
        }

        public static TextEntry MaterialAdhoc_Description
        {
            get { return GetEntry("MaterialAdhoc_Description"); }
        }

        public static TextEntry MaterialCostAdhoc_Name
        {
            get { return GetEntry("MaterialCostAdhoc_Name"); }
        }

        public static TextEntry MaterialCostAdhoc_Description
        {
            get { return GetEntry("MaterialCostAdhoc_Description"); }
        }

        public static TextEntry MaterialCosts_Name
        {
            get { return GetEntry("MaterialCosts_Name"); }
        }

        public static TextEntry MaterialCosts_Description
        {
            get { return GetEntry("MaterialCosts_Description"); }
        }

        /// <summary>
        /// MonthlyCostBreakdown, QuarterlyCostBreakdown, AnnualCostBreakdown and their three
        /// Comparison counterparts are six separate prefixes. Revising wording shared by all of
        /// them therefore means editing twelve resource entries, two per prefix.
        /// </summary>
        public static TextEntry MonthlyCostBreakdown_Name
        {
            get { return GetEntry("MonthlyCostBreakdown_Name"); }
        }

        public static TextEntry MonthlyCostBreakdown_Description
        {
            get { return GetEntry("MonthlyCostBreakdown_Description"); }
        }

        public static TextEntry PartLibrary_Name
        {
            get { return GetEntry("PartLibrary_Name"); }
        }

        
        /// <summary>
        /// The extra blank line above has no effect; member spacing never influences which entry a
        /// key finds.
        /// </summary>
        public static TextEntry PartLibrary_Description
        {
            get { return GetEntry("PartLibrary_Description"); }
        }

        public static TextEntry ProposalLog_Name
        {
            get { return GetEntry("ProposalLog_Name"); }
        }

        public static TextEntry ProposalLog_Description
        {
            get { return GetEntry("ProposalLog_Description"); }
        }

        public static TextEntry QuarterlyCostBreakdown_Name
        {
            get { return GetEntry("QuarterlyCostBreakdown_Name"); }
        }

        public static TextEntry QuarterlyCostBreakdown_Description
        {
            get { return GetEntry("QuarterlyCostBreakdown_Description"); }
        }

        /// <summary>
        /// ResourceCostBreakdown, ResourceElementMatrix, ResourceLibrary and ResourceSummary sit
        /// together here, while ResourceSet, ResourceSetLibrary, ResourceAllocation and
        /// ResourceCurrencyMatrix are scattered further down. Finding every Resource key takes a
        /// search of the whole class.
        /// </summary>
        public static TextEntry ResourceCostBreakdown_Name
        {
            get { return GetEntry("ResourceCostBreakdown_Name"); }
        }

        public static TextEntry ResourceCostBreakdown_Description
        {
            get { return GetEntry("ResourceCostBreakdown_Description"); }
        }

        public static TextEntry ResourceElementMatrix_Name
        {
            get { return GetEntry("ResourceElementMatrix_Name"); }
        }

        public static TextEntry ResourceElementMatrix_Description
        {
            get { return GetEntry("ResourceElementMatrix_Description"); }
        }
        
        public static TextEntry ResourceLibrary_Name
        {
            get { return GetEntry("ResourceLibrary_Name"); }
        }

        public static TextEntry ResourceLibrary_Description
        {
            get { return GetEntry("ResourceLibrary_Description"); }
        }

        public static TextEntry ResourceSummary_Name
        {
            get { return GetEntry("ResourceSummary_Name"); }
        }

        public static TextEntry ResourceSummary_Description
        {
            get { return GetEntry("ResourceSummary_Description"); }
        }

        public static TextEntry SummaryAdhoc_Name
        {
            get { return GetEntry("SummaryAdhoc_Name"); }
        }

        public static TextEntry SummaryAdhoc_Description
        {
            get { return GetEntry("SummaryAdhoc_Description"); }
        }

        public static TextEntry SummaryCostBreakdown_Name
        {
            get { return GetEntry("SummaryCostBreakdown_Name"); }
        }

        public static TextEntry SummaryCostBreakdown_Description
        {
            get { return GetEntry("SummaryCostBreakdown_Description"); }
        }

        public static TextEntry SummaryElementDetail_Name
        {
            get { return GetEntry("SummaryElementDetail_Name"); }
        }

        public static TextEntry SummaryElementDetail_Description
        {
            get { return GetEntry("SummaryElementDetail_Description"); }
        }

        public static TextEntry SummaryTravel_Name
        {
            get { return GetEntry("SummaryTravel_Name"); }
        }

        public static TextEntry SummaryTravel_Description
        {
            get { return GetEntry("SummaryTravel_Description"); }
        }

        public static TextEntry TaskCostSummary_Name
        {
            get { return GetEntry("TaskCostSummary_Name"); }
        }

        public static TextEntry TaskCostSummary_Description
        {
            get { return GetEntry("TaskCostSummary_Description"); }
        }

        /// <summary>
        /// The literal goes to the lookup exactly as written, lowercase p in Timephased included;
        /// nothing in this class normalizes case first.
        /// </summary>
        public static TextEntry TimephasedTask_Name
        {
            get { return GetEntry("TimephasedTask_Name"); }
        }

        public static TextEntry TimephasedTask_Description
        {
            get { return GetEntry("TimephasedTask_Description"); }
        }

        public static TextEntry TravelDistributionMatrix_Name
        {
            get { return GetEntry("TravelDistributionMatrix_Name"); }
        }

        public static TextEntry TravelDistributionMatrix_Description
        {
            get { return GetEntry("TravelDistributionMatrix_Description"); }
        }

        public static TextEntry TravelLibrary_Name
        {
            get { return GetEntry("TravelLibrary_Name"); }
        }

        public static TextEntry TravelLibrary_Description
        {
            get { return GetEntry("TravelLibrary_Description"); }
        }

        public static TextEntry UnitCostBreakdown_Name
        {
            get { return GetEntry("UnitCostBreakdown_Name"); }
        }

        public static TextEntry UnitCostBreakdown_Description
        {
            get { return GetEntry("UnitCostBreakdown_Description"); }
        }


        /// <summary>
        /// From here on the properties are no longer in alphabetical order, and in many pairs the
        /// Description accessor comes first. Declaration order has no effect on lookups, and the
        /// getters do not depend on each other, so new pairs can be added anywhere in the class.
        /// </summary>
        public static TextEntry SpreadCurveLibrary_Description
        {
            get { return GetEntry("SpreadCurveLibrary_Description"); }
        }

        public static TextEntry SpreadCurveLibrary_Name
        {
            get { return GetEntry("SpreadCurveLibrary_Name"); }
        }

        /// <summary>
        /// ScheduledRate_Description is a different key from ScheduledRateSummary_Description a few
        /// members below, even though one prefix begins the other. The whole string is the key, so
        /// no prefix matching links them.
        /// </summary>
        public static TextEntry ScheduledRate_Description
        {
            get { return GetEntry("ScheduledRate_Description"); }
        }

        public static TextEntry ScheduledRate_Name
        {
            get { return GetEntry("ScheduledRate_Name"); }
        }

        public static TextEntry ScheduledRateSummary_Description
        {
            get { return GetEntry("ScheduledRateSummary_Description"); }
        }

        public static TextEntry ScheduledRateSummary_Name
        {
            get { return GetEntry("ScheduledRateSummary_Name"); }
        }


        /// <summary>
        /// A short prefix such as Audit is still used only with its two suffixes, like every other
        /// prefix in this class.
        /// </summary>
        public static TextEntry Audit_Description
        {
            get { return GetEntry("Audit_Description"); }
        }

        public static TextEntry Audit_Name
        {
            get { return GetEntry("Audit_Name"); }
        }

        public static TextEntry ResourceSetLibrary_Description
        {
            get { return GetEntry("ResourceSetLibrary_Description"); }
        }

        public static TextEntry ResourceSetLibrary_Name
        {
            get { return GetEntry("ResourceSetLibrary_Name"); }
        }

        public static TextEntry CERLibrary_Description
        {
            get { return GetEntry("CERLibrary_Description"); }
        }

        public static TextEntry CERLibrary_Name
        {
            get { return GetEntry("CERLibrary_Name"); }
        }

        /// <summary>
        /// RoleRights, UserProfile, LockedProposalRights and FolderRights keys sit in the same
        /// resource set as the cost keys. The class makes no distinction between them; any grouping
        /// by kind exists only in the names.
        /// </summary>
        public static TextEntry RoleRights_Description
        {
            get { return GetEntry("RoleRights_Description"); }
        }

        public static TextEntry RoleRights_Name
        {
            get { return GetEntry("RoleRights_Name"); }
        }

        public static TextEntry UserProfile_Description
        {
            get { return GetEntry("UserProfile_Description"); }
        }

        public static TextEntry UserProfile_Name
        {
            get { return GetEntry("UserProfile_Name"); }
        }

        /// <summary>
        /// Each Comparison key is an entry of its own, separate from the key without the Comparison
        /// prefix. This code has no fallback from ComparisonAnnualCostBreakdown_Description to
        /// AnnualCostBreakdown_Description, so a new comparison pair needs both of its resource
        /// entries added.
        /// </summary>
        public static TextEntry ComparisonAnnualCostBreakdown_Description
        {
            get { return GetEntry("ComparisonAnnualCostBreakdown_Description"); }
        }

        public static TextEntry ComparisonAnnualCostBreakdown_Name
        {
            get { return GetEntry("ComparisonAnnualCostBreakdown_Name"); }
        }

        public static TextEntry ComparisonAnnualCostSummary_Description
        {
            get { return GetEntry("ComparisonAnnualCostSummary_Description"); }
        }

        public static TextEntry ComparisonAnnualCostSummary_Name
        {
            get { return GetEntry("ComparisonAnnualCostSummary_Name"); }
        }

        public static TextEntry ComparisonDetailCostBreakdown_Description
        {
            get { return GetEntry("ComparisonDetailCostBreakdown_Description"); }
        }

        public static TextEntry ComparisonDetailCostBreakdown_Name
        {
            get { return GetEntry("ComparisonDetailCostBreakdown_Name"); }
        }

        public static TextEntry ComparisonElementMatrix_Description
        {
            get { return GetEntry("ComparisonElementMatrix_Description"); }
        }

        public static TextEntry ComparisonElementMatrix_Name
        {
            get { return GetEntry("ComparisonElementMatrix_Name"); }
        }

        public static TextEntry ComparisonMonthlyCostBreakdown_Description
        {
            get { return GetEntry("ComparisonMonthlyCostBreakdown_Description"); }
        }

        public static TextEntry ComparisonMonthlyCostBreakdown_Name
        {
            get { return GetEntry("ComparisonMonthlyCostBreakdown_Name"); }
        }

        public static TextEntry ComparisonQuarterlyCostBreakdown_Description
        {
            get { return GetEntry("ComparisonQuarterlyCostBreakdown_Description"); }
        }

        public static TextEntry ComparisonQuarterlyCostBreakdown_Name
        {
            get { return GetEntry("ComparisonQuarterlyCostBreakdown_Name"); }
        }

        public static TextEntry ComparisonResourceElementMatrix_Description
        {
            get { return GetEntry("ComparisonResourceElementMatrix_Description"); }
        }

        public static TextEntry ComparisonResourceElementMatrix_Name
        {
            get { return GetEntry("ComparisonResourceElementMatrix_Name"); }
        }

        public static TextEntry ComparisonSummaryCostBreakdown_Description
        {
            get { return GetEntry("ComparisonSummaryCostBreakdown_Description"); }
        }

        public static TextEntry ComparisonSummaryCostBreakdown_Name
        {
            get { return GetEntry("ComparisonSummaryCostBreakdown_Name"); }
        }

        public static TextEntry LockedProposalRights_Description
        {
            get { return GetEntry("LockedProposalRights_Description"); }
        }

        public static TextEntry LockedProposalRights_Name
        {
            get { return GetEntry("LockedProposalRights_Name"); }
        }

        /// <summary>
        /// Both accessors return whatever GetEntry yields; no formatting, substitution or trimming
        /// happens in this class.
        /// </summary>
        public static TextEntry ExchangeRate_Description
        {
            get { return GetEntry("ExchangeRate_Description"); }
        }

        public static TextEntry ExchangeRate_Name
        {
            get { return GetEntry("ExchangeRate_Name"); }
        }

        public static TextEntry ResourceCurrencyMatrix_Description
        {
            get { return GetEntry("ResourceCurrencyMatrix_Description"); }
        }

        public static TextEntry ResourceCurrencyMatrix_Name
        {
            get { return GetEntry("ResourceCurrencyMatrix_Name"); }
        }

        public static TextEntry TravelRate_Description
        {
            get { return GetEntry("TravelRate_Description"); }
        }

        public static TextEntry TravelRate_Name
        {
            get { return GetEntry("TravelRate_Name"); }
        }

        public static TextEntry ActivityDetail_Description
        {
            get { return GetEntry("ActivityDetail_Description"); }
        }

        public static TextEntry ActivityDetail_Name
        {
            get { return GetEntry("ActivityDetail_Name"); }
        }

        /// <summary>
        /// CERData_Description and the later DetailCERDataSummary_Description both contain the text
        /// CERData but are unrelated keys. A text search for one also finds the other, so renaming
        /// by search and replace must check each match.
        /// </summary>
        public static TextEntry CERData_Description
        {
            get { return GetEntry("CERData_Description"); }
        }

        public static TextEntry CERData_Name
        {
            get { return GetEntry("CERData_Name"); }
        }

        public static TextEntry Algorithm_Description
        {
            get { return GetEntry("Algorithm_Description"); }
        }

        public static TextEntry Algorithm_Name
        {
            get { return GetEntry("Algorithm_Name"); }
        }

        public static TextEntry SummaryEquivalentHeadDistribution_Description
        {
            get { return GetEntry("SummaryEquivalentHeadDistribution_Description"); }
        }

        public static TextEntry SummaryEquivalentHeadDistribution_Name
        {
            get { return GetEntry("SummaryEquivalentHeadDistribution_Name"); }
        }

        public static TextEntry ProposalRate_Description
        {
            get { return GetEntry("ProposalRate_Description"); }
        }

        public static TextEntry ProposalRate_Name
        {
            get { return GetEntry("ProposalRate_Name"); }
        }

        /// <summary>
        /// ComparisonProjectLog, ComparisonProjectDetail, ComparisonProjectRate,
        /// ComparisonProjectSummary and ComparisonProjectCostBreakdown have no counterparts without
        /// the Comparison prefix in this class. Unlike most Comparison keys, they cannot be reached
        /// by dropping the prefix from a key that exists here.
        /// </summary>
        public static TextEntry ComparisonProjectLog_Description
        {
            get { return GetEntry("ComparisonProjectLog_Description"); }
        }

        public static TextEntry ComparisonProjectLog_Name
        {
            get { return GetEntry("ComparisonProjectLog_Name"); }
        }

        public static TextEntry ComparisonProjectDetail_Description
        {
            get { return GetEntry("ComparisonProjectDetail_Description"); }
        }

        public static TextEntry ComparisonProjectDetail_Name
        {
            get { return GetEntry("ComparisonProjectDetail_Name"); }
        }

        public static TextEntry ComparisonProjectRate_Description
        {
            get { return GetEntry("ComparisonProjectRate_Description"); }
        }

        public static TextEntry ComparisonProjectRate_Name
        {
            get { return GetEntry("ComparisonProjectRate_Name"); }
        }

        public static TextEntry ComparisonProjectSummary_Description
        {
            get { return GetEntry("ComparisonProjectSummary_Description"); }
        }

        public static TextEntry ComparisonProjectSummary_Name
        {
            get { return GetEntry("ComparisonProjectSummary_Name"); }
        }

        /// <summary>
        /// CERFactorLibrary_Description and CERFactor_Description are distinct entries, as are
        /// RateBandLibrary and RateBand below. A library key and its item key each need their own
        /// text.
        /// </summary>
        public static TextEntry CERFactorLibrary_Description
        {
            get { return GetEntry("CERFactorLibrary_Description"); }
        }

        public static TextEntry CERFactorLibrary_Name
        {
            get { return GetEntry("CERFactorLibrary_Name"); }
        }

        public static TextEntry CERFactor_Description
        {
            get { return GetEntry("CERFactor_Description"); }
        }

        public static TextEntry CERFactor_Name
        {
            get { return GetEntry("CERFactor_Name"); }
        }

        public static TextEntry RateBandLibrary_Description
        {
            get { return GetEntry("RateBandLibrary_Description"); }
        }

        public static TextEntry RateBandLibrary_Name
        {
            get { return GetEntry("RateBandLibrary_Name"); }
        }

        public static TextEntry RateBand_Description
        {
            get { return GetEntry("RateBand_Description"); }
        }

        public static TextEntry RateBand_Name
        {
            get { return GetEntry("RateBand_Name"); }
        }

        public static TextEntry ProposalCoverSheet_Description
        {
            get { return GetEntry("ProposalCoverSheet_Description"); }
        }

        public static TextEntry ProposalCoverSheet_Name
        {
            get { return GetEntry("ProposalCoverSheet_Name"); }
        }

        public static TextEntry DDForm1547_Description
        {
            get { return GetEntry("DDForm1547_Description"); }
        }

        public static TextEntry DDForm1547_Name
        {
            get { return GetEntry("DDForm1547_Name"); }
        }

        public static TextEntry TaskText_Description
        {
            get { return GetEntry("TaskText_Description"); }
        }

        public static TextEntry TaskText_Name
        {
            get { return GetEntry("TaskText_Name"); }
        }

        public static TextEntry RateBuildUp_Description
        {
            get { return GetEntry("RateBuildUp_Description"); }
        }

        public static TextEntry RateBuildUp_Name
        {
            get { return GetEntry("RateBuildUp_Name"); }
        }

        public static TextEntry LineItemSummary_Description
        {
            get { return GetEntry("LineItemSummary_Description"); }
        }

        public static TextEntry LineItemSummary_Name
        {
            get { return GetEntry("LineItemSummary_Name"); }
        }

        public static TextEntry DetailPhaseCostBreakdown_Description
        {
            get { return GetEntry("DetailPhaseCostBreakdown_Description"); }
        }

        public static TextEntry DetailPhaseCostBreakdown_Name
        {
            get { return GetEntry("DetailPhaseCostBreakdown_Name"); }
        }

        public static TextEntry ComparisonDetailPhaseCostBreakdown_Description
        {
            get { return GetEntry("ComparisonDetailPhaseCostBreakdown_Description"); }
        }

        public static TextEntry ComparisonDetailPhaseCostBreakdown_Name
        {
            get { return GetEntry("ComparisonDetailPhaseCostBreakdown_Name"); }
        }

        public static TextEntry ResourceAllocation_Description
        {
            get { return GetEntry("ResourceAllocation_Description"); }
        }

        public static TextEntry ResourceAllocation_Name
        {
            get { return GetEntry("ResourceAllocation_Name"); }
        }

        public static TextEntry WorkflowLog_Name
        {
            get { return GetEntry("WorkflowLog_Name"); }
        }

        public static TextEntry WorkflowLog_Description
        {
            get { return GetEntry("WorkflowLog_Description"); }
        }

        public static TextEntry TaskWorkflowStatus_Name
        {
            get { return GetEntry("TaskWorkflowStatus_Name"); }
        }

        public static TextEntry TaskWorkflowStatus_Description
        {
            get { return GetEntry("TaskWorkflowStatus_Description"); }
        }

        public static TextEntry WorkflowRole_Name
        {
            get { return GetEntry("WorkflowRole_Name"); }
        }

        public static TextEntry WorkflowRole_Description
        {
            get { return GetEntry("WorkflowRole_Description"); }
        }

        public static TextEntry FolderRights_Name
        {
            get { return GetEntry("FolderRights_Name"); }
        }

        public static TextEntry FolderRights_Description
        {
            get { return GetEntry("FolderRights_Description"); }
        }

        public static TextEntry DetailResourceRateSummary_Description
        {
            get { return GetEntry("DetailResourceRateSummary_Description"); }
        }

        public static TextEntry DetailResourceRateSummary_Name
        {
            get { return GetEntry("DetailResourceRateSummary_Name"); }
        }

        public static TextEntry WorkScheduleLibrary_Description
        {
            get { return GetEntry("WorkScheduleLibrary_Description"); }
        }

        public static TextEntry WorkScheduleLibrary_Name
        {
            get { return GetEntry("WorkScheduleLibrary_Name"); }
        }

        public static TextEntry RateCard_Name
        {
            get { return GetEntry("RateCard_Name"); }
        }

        public static TextEntry RateCard_Description
        {
            get { return GetEntry("RateCard_Description"); }
        }

        public static TextEntry WorkSchedule_Description
        {
            get { return GetEntry("WorkSchedule_Description"); }
        }

        public static TextEntry WorkSchedule_Name
        {
            get { return GetEntry("WorkSchedule_Name"); }
        }

        public static TextEntry TerminationLiability_Description
        {
            get { return GetEntry("TerminationLiability_Description"); }
        }

        public static TextEntry TerminationLiability_Name
        {
            get { return GetEntry("TerminationLiability_Name"); }
        }

        public static TextEntry MultiProposalSummary_Description
        {
            get { return GetEntry("MultiProposalSummary_Description"); }
        }

        public static TextEntry MultiProposalSummary_Name
        {
            get { return GetEntry("MultiProposalSummary_Name"); }
        }

        public static TextEntry TaskDetail_Description
        {
            get { return GetEntry("TaskDetail_Description"); }
        }

        public static TextEntry TaskDetail_Name
        {
            get { return GetEntry("TaskDetail_Name"); }
        }

        public static TextEntry MaterialDetail_Description
        {
            get { return GetEntry("MaterialDetail_Description"); }
        }

        public static TextEntry MaterialDetail_Name
        {
            get { return GetEntry("MaterialDetail_Name"); }
        }

        /// <summary>
        /// The uppercase TPE stays in the literal as written, like CER, DOE and FWP elsewhere, and
        /// the resource entry must be spelled identically.
        /// </summary>
        public static TextEntry TPEDetailCostBreakdown_Name
        {
            get { return GetEntry("TPEDetailCostBreakdown_Name"); }
        }

        public static TextEntry TPEDetailCostBreakdown_Description
        {
            get { return GetEntry("TPEDetailCostBreakdown_Description"); }
        }

        public static TextEntry DirectRateBuildUp_Description
        {
            get { return GetEntry("DirectRateBuildUp_Description"); }
        }

        public static TextEntry DirectRateBuildUp_Name
        {
            get { return GetEntry("DirectRateBuildUp_Name"); }
        }

        public static TextEntry DetailCERDataSummary_Description
        {
            get { return GetEntry("DetailCERDataSummary_Description"); }
        }

        public static TextEntry DetailCERDataSummary_Name
        {
            get { return GetEntry("DetailCERDataSummary_Name"); }
        }

        /// <summary>
        /// CER is the shortest prefix among keys containing CER, alongside CERLibrary, CERData,
        /// CERFactor, CERFactorLibrary, DetailCERDataSummary and ProposalCERFactors. Lookups use
        /// the whole key, so CER_Name does not return text from any of them.
        /// </summary>
        public static TextEntry CER_Description
        {
            get { return GetEntry("CER_Description"); }
        }

        public static TextEntry CER_Name
        {
            get { return GetEntry("CER_Name"); }
        }

        public static TextEntry CurrencyBreakdown_Description
        {
            get { return GetEntry("CurrencyBreakdown_Description"); }
        }

        public static TextEntry CurrencyBreakdown_Name
        {
            get { return GetEntry("CurrencyBreakdown_Name"); }
        }

        public static TextEntry ResourceSet_Description
        {
            get { return GetEntry("ResourceSet_Description"); }
        }

        public static TextEntry ResourceSet_Name
        {
            get { return GetEntry("ResourceSet_Name"); }
        }

        public static TextEntry TitleTable_Description
        {
            get { return GetEntry("TitleTable_Description"); }
        }

        public static TextEntry TitleTable_Name
        {
            get { return GetEntry("TitleTable_Name"); }
        }

        public static TextEntry SectionB_Description
        {
            get { return GetEntry("SectionB_Description"); }
        }

        public static TextEntry SectionB_Name
        {
            get { return GetEntry("SectionB_Name"); }
        }

        public static TextEntry ProposalCERFactors_Name
        {
            get { return GetEntry("ProposalCERFactors_Name"); }
        }

        public static TextEntry ProposalCERFactors_Description
        {
            get { return GetEntry("ProposalCERFactors_Description"); }
        }

        public static TextEntry ComparisonProposalRate_Description
        {
            get { return GetEntry("ComparisonProposalRate_Description"); }
        }

        public static TextEntry ComparisonProposalRate_Name
        {
            get { return GetEntry("ComparisonProposalRate_Name"); }
        }

        public static TextEntry ComparisonDirectRate_Description
        {
            get { return GetEntry("ComparisonDirectRate_Description"); }
        }

        public static TextEntry ComparisonDirectRate_Name
        {
            get { return GetEntry("ComparisonDirectRate_Name"); }
        }

        /// <summary>
        /// ComparisonIndirectRate also has no IndirectRate pair in this class, so only its own two
        /// entries back these accessors.
        /// </summary>
        public static TextEntry ComparisonIndirectRate_Description
        {
            get { return GetEntry("ComparisonIndirectRate_Description"); }
        }

        public static TextEntry ComparisonIndirectRate_Name
        {
            get { return GetEntry("ComparisonIndirectRate_Name"); }
        }

        public static TextEntry DOEForm4620_Description
        {
            get { return GetEntry("DOEForm4620_Description"); }
        }

        public static TextEntry DOEForm4620_Name
        {
            get { return GetEntry("DOEForm4620_Name"); }
        }

        public static TextEntry ComparisonProjectCostBreakdown_Description
        {
            get { return GetEntry("ComparisonProjectCostBreakdown_Description"); }
        }

        public static TextEntry ComparisonProjectCostBreakdown_Name
        {
            get { return GetEntry("ComparisonProjectCostBreakdown_Name"); }
        }

        public static TextEntry FWPForm_Description
        {
            get { return GetEntry("FWPForm_Description"); }
        }

        public static TextEntry FWPForm_Name
        {
            get { return GetEntry("FWPForm_Name"); }
        }

        /// <summary>
        /// A new pair is added as this last one was: two getters here, plus two entries with
        /// matching names in the ReportInfo resources.
        /// </summary>
        public static TextEntry BatchTableOfContents_Description
        {
            get { return GetEntry("BatchTableOfContents_Description"); }
        }

        public static TextEntry BatchTableOfContents_Name
        {
            get { return GetEntry("BatchTableOfContents_Name"); }
        }


        /// <summary>
        /// Every property funnels through this method. Because it is public and static, callers may
        /// also pass a key built at runtime: GetEntry("Audit" + "_Name") asks for "Audit_Name", the
        /// same key the Audit_Name property uses. Such runtime keys get no compile-time check that
        /// a matching resource entry exists.
        /// </summary>
        public static TextEntry GetEntry(string key)
        {
            // The type argument ReportInfo selects which provider answers. In C# each closed
            // generic type such as TextProvider<ReportInfo> has its own static fields, so anything
            // the provider keeps statically for this class is separate from providers for other
            // types. The result is returned unchanged.
            return TextProvider<ReportInfo>.GetEntry(key);
        }
    }
}
