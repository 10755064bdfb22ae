/*
 * Serves a fixed set of localized message texts, each as a static property whose resource key is
 * that property's own name. A private constructor gives the base SRTextProvider a ResourceManager
 * bound to the BOExceptionMessage resources in this class's own assembly. Every property calls
 * this class's static GetEntry, which hides the inherited one and passes the key to
 * TextProvider<BOExceptionMessage>.GetEntry. Lookup is therefore routed by the class type, not by
 * an instance the caller holds. The properties share no fields and need no call order, and each
 * read calls GetEntry again.
 */
using VALNOTEC.ProPricer.General;
using System.Reflection;
using System.Resources;

#pragma warning disable IDE1006 // Naming Styles

namespace VALNOTEC.ProPricer.Model.Core
{
    /// <summary>
    /// Internal, so only code in this assembly can reach these entries. The IDE1006 suppression
    /// above the namespace is never restored. It covers every underscore-separated member name down
    /// to the end of the file.
    /// </summary>
    internal class BOExceptionMessage : SRTextProvider
    {
        /// <summary>
        /// Because the constructor is private, code outside this class cannot create an instance
        /// with new. The base name is a full dotted name under the Client.Resources namespace, not
        /// under this class's namespace. The assembly searched is the one that contains
        /// BOExceptionMessage, found through GetTypeInfo(). ResourceManager looks for a manifest
        /// resource named after this base name, so moving or renaming the resource file means
        /// changing this string to match.
        /// </summary>
        private BOExceptionMessage() : base(new ResourceManager("VALNOTEC.ProPricer.Client.Resources.BOExceptionMessage", typeof(BOExceptionMessage).GetTypeInfo().Assembly)) { }

        /// <summary>
        /// This is the pattern for every property below. The expression body stores nothing, and
        /// nameof makes the key exactly the property name, checked by the compiler. Renaming a
        /// property therefore renames its key, and the matching resource entry must be renamed too.
        /// Example: reading AssetBurdenPoolOverride_LBE calls
        /// GetEntry("AssetBurdenPoolOverride_LBE"), which reaches
        /// TextProvider&lt;BOExceptionMessage&gt;.GetEntry with that same string.
        /// </summary>
        public static TextEntry AssetBurdenPoolOverride_LBE => GetEntry(nameof(AssetBurdenPoolOverride_LBE));

        public static TextEntry AssetDistribution_LBE => GetEntry(nameof(AssetDistribution_LBE));

        /// <summary>
        /// BandRate_BasesRequired, CompositeRate_BasesRequired and ResourceGroup_BasesRequired
        /// share a suffix but are three independent keys. Each needs its own entry in the
        /// resources, and nothing here falls back from one to another.
        /// </summary>
        public static TextEntry BandRate_BasesRequired => GetEntry(nameof(BandRate_BasesRequired));

        public static TextEntry BaseDateExtend => GetEntry(nameof(BaseDateExtend));

        public static TextEntry CompositeRate_BasesRequired => GetEntry(nameof(CompositeRate_BasesRequired));

        /// <summary>
        /// FieldValueOutOfRange and the later RateOutOfRange are separate keys. Which one applies
        /// is decided by the code that reads the property, not by this class.
        /// </summary>
        public static TextEntry FieldValueOutOfRange => GetEntry(nameof(FieldValueOutOfRange));

        public static TextEntry InvalidSpread => GetEntry(nameof(InvalidSpread));

        /// <summary>
        /// The text before the underscore is part of the key. This entry is looked up as
        /// "MaterialAssignment_CannotApplyMaterialCostRule", not as "CannotApplyMaterialCostRule",
        /// so resource entries must keep the full prefixed name.
        /// </summary>
        public static TextEntry MaterialAssignment_CannotApplyMaterialCostRule => GetEntry(nameof(MaterialAssignment_CannotApplyMaterialCostRule));

        public static TextEntry MaterialAssignment_CannotApplyMaterialCostSource => GetEntry(nameof(MaterialAssignment_CannotApplyMaterialCostSource));

        public static TextEntry MaxItemsLimit => GetEntry(nameof(MaxItemsLimit));

        public static TextEntry OneRequired_AssociatedCost => GetEntry(nameof(OneRequired_AssociatedCost));

        public static TextEntry OverlappedIntervals => GetEntry(nameof(OverlappedIntervals));

        public static TextEntry ResourceSet_ElementsRequired => GetEntry(nameof(ResourceSet_ElementsRequired));

        /// <summary>
        /// Lookup is by name only, so a property's position among the others has no effect.
        /// PSARate_MaskRequired can sit between ResourceSet_ElementsRequired and RateOutOfRange
        /// without changing any result, and new entries can be added anywhere in the class.
        /// </summary>
        public static TextEntry PSARate_MaskRequired => GetEntry(nameof(PSARate_MaskRequired));

        public static TextEntry RateOutOfRange => GetEntry(nameof(RateOutOfRange));

        public static TextEntry RequiredTogether => GetEntry(nameof(RequiredTogether));

        public static TextEntry ResourceGroup_BasesRequired => GetEntry(nameof(ResourceGroup_BasesRequired));

        public static TextEntry ResourceGroup_DerivativesRequired => GetEntry(nameof(ResourceGroup_DerivativesRequired));

        public static TextEntry ResourceGroupBaseFilterItem_ElementRequired => GetEntry(nameof(ResourceGroupBaseFilterItem_ElementRequired));

        public static TextEntry ResourceIsNotInRateTable => GetEntry(nameof(ResourceIsNotInRateTable));

        public static TextEntry ResourceRequired => GetEntry(nameof(ResourceRequired));

        /// <summary>
        /// StartEnd, PeriodStartEnd and RefUnitStartEnd are three distinct keys. A caller that
        /// switches from one to another gets whatever text the resources hold under the new name.
        /// </summary>
        public static TextEntry StartEnd => GetEntry(nameof(StartEnd));

        /// <summary>
        /// UniquenessViolated and its suffixed variants, such as UniquenessViolated_AssetBurdenPool
        /// and UniquenessViolated_Name, each read their own key. This class does no fallback to the
        /// plain UniquenessViolated text when a suffixed entry is absent.
        /// </summary>
        public static TextEntry UniquenessViolated => GetEntry(nameof(UniquenessViolated));

        public static TextEntry UniquenessViolated_AssetBurdenPool => GetEntry(nameof(UniquenessViolated_AssetBurdenPool));

        public static TextEntry UniquenessViolated_AssetBurdenPoolAndPeriod => GetEntry(nameof(UniquenessViolated_AssetBurdenPoolAndPeriod));

        public static TextEntry UniquenessViolated_AssetPeriod => GetEntry(nameof(UniquenessViolated_AssetPeriod));

        public static TextEntry UniquenessViolated_PartAssembly => GetEntry(nameof(UniquenessViolated_PartAssembly));

        public static TextEntry UniquenessViolated_RateTable => GetEntry(nameof(UniquenessViolated_RateTable));

        /// <summary>
        /// The Selection_ entries are matched by their exact names. The ResourceManager built in
        /// the constructor leaves IgnoreCase at its default of false, so casing matters for any
        /// lookup that goes through it: a resource named "selection_EmptyCriteria" would not match.
        /// </summary>
        public static TextEntry Selection_EmptyCriteria => GetEntry(nameof(Selection_EmptyCriteria));

        public static TextEntry Selection_ManyLeftBrackets => GetEntry(nameof(Selection_ManyLeftBrackets));

        public static TextEntry Selection_ManyRightBrackets => GetEntry(nameof(Selection_ManyRightBrackets));

        public static TextEntry Selection_ComparatorNotFound => GetEntry(nameof(Selection_ComparatorNotFound));

        public static TextEntry Selection_FieldNotFound => GetEntry(nameof(Selection_FieldNotFound));

        public static TextEntry Selection_InvalidComparator => GetEntry(nameof(Selection_InvalidComparator));

        public static TextEntry Selection_InvalidField => GetEntry(nameof(Selection_InvalidField));

        public static TextEntry Selection_InvalidValue => GetEntry(nameof(Selection_InvalidValue));

        public static TextEntry Selection_MultiValueCannotBeAppliedToThisComparator => GetEntry(nameof(Selection_MultiValueCannotBeAppliedToThisComparator));

        /// <summary>
        /// SummaryFieldStandardValue_Used, SummaryFieldDefinition_Used and the _UsedIn variants are
        /// separate keys. Code choosing among them selects the property and so selects the text.
        /// Nothing here combines or formats the entries.
        /// </summary>
        public static TextEntry SummaryFieldStandardValue_Used => GetEntry(nameof(SummaryFieldStandardValue_Used));

        public static TextEntry SummaryFieldDefinition_Used => GetEntry(nameof(SummaryFieldDefinition_Used));

        public static TextEntry SummaryFieldDefinition_UsedInCorrelations => GetEntry(nameof(SummaryFieldDefinition_UsedInCorrelations));

        public static TextEntry SummaryFieldDefinition_UsedInProject => GetEntry(nameof(SummaryFieldDefinition_UsedInProject));

        public static TextEntry Selection_MultiValueHasEmptyItem => GetEntry(nameof(Selection_MultiValueHasEmptyItem));

        public static TextEntry UniquenessViolated_MaterialCostRule => GetEntry(nameof(UniquenessViolated_MaterialCostRule));

        public static TextEntry UniquenessViolated_Name => GetEntry(nameof(UniquenessViolated_Name));

        /// <summary>
        /// BaseRateBandsMissingFromTable and NoBandRateTable follow the same nameof pattern. Adding
        /// a sibling entry needs both a property here and a resource entry with the identical name.
        /// </summary>
        public static TextEntry BaseRateBandsMissingFromTable => GetEntry(nameof(BaseRateBandsMissingFromTable));

        public static TextEntry NoBandRateTable => GetEntry(nameof(NoBandRateTable));

        public static TextEntry InconsistentParents => GetEntry(nameof(InconsistentParents));

        public static TextEntry Proposal_NoDirectRateTable => GetEntry(nameof(Proposal_NoDirectRateTable));

        public static TextEntry Role_Used => GetEntry(nameof(Role_Used));


        /// <summary>
        /// Each of these three keys has its own entry. Deleting one property leaves its resource
        /// string in place but unreachable through this class.
        /// </summary>
        public static TextEntry SystemReportCannotDelete => GetEntry(nameof(SystemReportCannotDelete));

        public static TextEntry SystemReportCannotEdit => GetEntry(nameof(SystemReportCannotEdit));

        public static TextEntry SystemCannotChangeDate => GetEntry(nameof(SystemCannotChangeDate));

        /// <summary>
        /// The Prp prefix is kept verbatim in the key, so the resource entries must also begin with
        /// "Prp".
        /// </summary>
        public static TextEntry PrpResourceFieldDefinition_Used => GetEntry(nameof(PrpResourceFieldDefinition_Used));

        public static TextEntry PrpResourceFieldDefinition_UsedInCorrelations => GetEntry(nameof(PrpResourceFieldDefinition_UsedInCorrelations));

        public static TextEntry PrpResourceFieldStandardValue_Used => GetEntry(nameof(PrpResourceFieldStandardValue_Used));

        public static TextEntry MaterialCostRule_Used => GetEntry(nameof(MaterialCostRule_Used));

        public static TextEntry UniquenessViolated_UserLoginName => GetEntry(nameof(UniquenessViolated_UserLoginName));

        public static TextEntry UniquenessViolated_UserName => GetEntry(nameof(UniquenessViolated_UserName));

        public static TextEntry PeriodStartEnd => GetEntry(nameof(PeriodStartEnd));

        public static TextEntry MaterialCostSource_DetailsRequired => GetEntry(nameof(MaterialCostSource_DetailsRequired));

        public static TextEntry Proposal_SchedTableChanged_ClearAssignments => GetEntry(nameof(Proposal_SchedTableChanged_ClearAssignments));

        public static TextEntry Proposal_SchedTableCleared_ClearAssignments => GetEntry(nameof(Proposal_SchedTableCleared_ClearAssignments));

        /// <summary>
        /// FormulaInvalidNumericFormatMessage and FormulaInvalidNumericFormatMessageWithPosition
        /// are two keys. The choice between the plain and positioned form belongs to the caller,
        /// since this class only returns the entry.
        /// </summary>
        public static TextEntry FormulaDifferenceValidation => GetEntry(nameof(FormulaDifferenceValidation));

        public static TextEntry FormulaIncompleteMessage => GetEntry(nameof(FormulaIncompleteMessage));

        public static TextEntry FormulaInvalidNumericFormatMessage => GetEntry(nameof(FormulaInvalidNumericFormatMessage));

        public static TextEntry FormulaInvalidNumericFormatMessageWithPosition => GetEntry(nameof(FormulaInvalidNumericFormatMessageWithPosition));

        public static TextEntry FormulaMissingBracketMessage => GetEntry(nameof(FormulaMissingBracketMessage));

        public static TextEntry FormulaResultNotFiniteNumber => GetEntry(nameof(FormulaResultNotFiniteNumber));

        public static TextEntry Proposal_BidCurrencyEqualsCurrency => GetEntry(nameof(Proposal_BidCurrencyEqualsCurrency));

        public static TextEntry UniquenessViolated_Report => GetEntry(nameof(UniquenessViolated_Report));

        /// <summary>
        /// The Currency_ entries, and CurrencyExchangeRateNotValid below, resolve one key each. The
        /// property read decides the message, and there is no parameter to vary it.
        /// </summary>
        public static TextEntry Currency_CannotDeleteSystem => GetEntry(nameof(Currency_CannotDeleteSystem));

        public static TextEntry Currency_CannotDisableSystem => GetEntry(nameof(Currency_CannotDisableSystem));

        public static TextEntry Currency_CannotCopyToMultiDisabled => GetEntry(nameof(Currency_CannotCopyToMultiDisabled));

        public static TextEntry UniquenessViolated_Position => GetEntry(nameof(UniquenessViolated_Position));

        public static TextEntry CurrencyExchangeRateNotValid => GetEntry(nameof(CurrencyExchangeRateNotValid));

        /// <summary>
        /// These six properties are written without blank lines between them but behave like every
        /// other member. The rate kind and reason in each name form the whole key, for example
        /// "CannotCopyTravelRateOverridesWithDifferentCurrency".
        /// </summary>
        public static TextEntry CannotCopyDirectRateOverridesWithIncompatibleRateTypes => GetEntry(nameof(CannotCopyDirectRateOverridesWithIncompatibleRateTypes));
        public static TextEntry CannotCopyDirectRateOverridesWithDifferentCurrency => GetEntry(nameof(CannotCopyDirectRateOverridesWithDifferentCurrency));
        public static TextEntry CannotCopyBandRateOverridesWithDifferentCurrency => GetEntry(nameof(CannotCopyBandRateOverridesWithDifferentCurrency));
        public static TextEntry CannotCopyBandRateOverridesWithIncompatibleRateTypes => GetEntry(nameof(CannotCopyBandRateOverridesWithIncompatibleRateTypes));
        public static TextEntry CannotCopyScheduledRateOverridesWithDifferentCurrency => GetEntry(nameof(CannotCopyScheduledRateOverridesWithDifferentCurrency));
        public static TextEntry CannotCopyTravelRateOverridesWithDifferentCurrency => GetEntry(nameof(CannotCopyTravelRateOverridesWithDifferentCurrency));

    /// <summary>
    /// The different indentation has no effect in C#. This is an ordinary member of the class, with
    /// its key taken from its name like the rest.
    /// </summary>
    public static TextEntry SummaryFieldValue_RequiredInTargetProposal => GetEntry(nameof(SummaryFieldValue_RequiredInTargetProposal));

        /// <summary>
        /// The key is the name exactly as written, "TaskSelection_DoenstExistInProposal", so the
        /// resource entry must carry the same spelling for the lookup to match.
        /// </summary>
        public static TextEntry TaskSelection_DoenstExistInProposal => GetEntry(nameof(TaskSelection_DoenstExistInProposal));

        /// <summary>
        /// The CannotCopy entries from here on map one name to one key. Because nameof is evaluated
        /// at compile time, these calls never pass a null or empty key to GetEntry.
        /// </summary>
        public static TextEntry CannotCopyTaskMaterials_DifferentFYParameters => GetEntry(nameof(CannotCopyTaskMaterials_DifferentFYParameters));

        public static TextEntry CannotCopyTasks_DifferentProposalsCurrency => GetEntry(nameof(CannotCopyTasks_DifferentProposalsCurrency));

        public static TextEntry CannotCopyTasks_TargetNoRateTable => GetEntry(nameof(CannotCopyTasks_TargetNoRateTable));

        public static TextEntry CannotCopyTaskTravels_TargetNoTravelRateTable => GetEntry(nameof(CannotCopyTaskTravels_TargetNoTravelRateTable));

        public static TextEntry CannotCopyProposal_MissingResourceField => GetEntry(nameof(CannotCopyProposal_MissingResourceField));

        public static TextEntry CannotCopyProposal_MissingSummaryField => GetEntry(nameof(CannotCopyProposal_MissingSummaryField));

        public static TextEntry CannotCopyResourceAssignment_IncompatibleAlgorithms => GetEntry(nameof(CannotCopyResourceAssignment_IncompatibleAlgorithms));

        public static TextEntry CannotCopyResourceInfo_IncompatibleRateType => GetEntry(nameof(CannotCopyResourceInfo_IncompatibleRateType));

        public static TextEntry CannotCopyTasks_IncompatibleTaskType => GetEntry(nameof(CannotCopyTasks_IncompatibleTaskType));

        public static TextEntry CannotCopyTasks_UniquenessViolated => GetEntry(nameof(CannotCopyTasks_UniquenessViolated));

        public static TextEntry CannotCopyTask_UsedAsSource => GetEntry(nameof(CannotCopyTask_UsedAsSource));

        public static TextEntry CannotCopyResourceAssignment_ActualsAboveBTL => GetEntry(nameof(CannotCopyResourceAssignment_ActualsAboveBTL));

        public static TextEntry CannotCopyResourceAssignment_IncompatibleRateTable => GetEntry(nameof(CannotCopyResourceAssignment_IncompatibleRateTable));

        public static TextEntry CannotCopyActivities_NotEnabledInTargetProposal => GetEntry(nameof(CannotCopyActivities_NotEnabledInTargetProposal));

        public static TextEntry CannotCopyScheduledAssignment_NoTable => GetEntry(nameof(CannotCopyScheduledAssignment_NoTable));

        public static TextEntry CannotCopyScheduledAssignment_NotFound => GetEntry(nameof(CannotCopyScheduledAssignment_NotFound));

        public static TextEntry CannotCopyTask_PeriodOutsideTargetProposal => GetEntry(nameof(CannotCopyTask_PeriodOutsideTargetProposal));

        public static TextEntry CannotCopy_PeriodOutsideTargetTask => GetEntry(nameof(CannotCopy_PeriodOutsideTargetTask));

        /// <summary>
        /// Currency_CannotBeSetInSingleCurrencyProposal sits among the CannotCopy entries. Position
        /// does not group entries, and only the name decides the key.
        /// </summary>
        public static TextEntry Currency_CannotBeSetInSingleCurrencyProposal => GetEntry(nameof(Currency_CannotBeSetInSingleCurrencyProposal));

        public static TextEntry CannotCopy_NoDestinationTask => GetEntry(nameof(CannotCopy_NoDestinationTask));

        public static TextEntry BurdenCostElement_CannotDeleteUsedAsCOM => GetEntry(nameof(BurdenCostElement_CannotDeleteUsedAsCOM));

        public static TextEntry CannotCopyProposal_SummaryFieldsNotCompatible => GetEntry(nameof(CannotCopyProposal_SummaryFieldsNotCompatible));


        /// <summary>
        /// The ProjectItem_ and later Merge_ prefixes follow the same rule. The whole name, prefix
        /// included, is the key looked up.
        /// </summary>
        public static TextEntry ProjectItem_InvalidProposalCurrency => GetEntry(nameof(ProjectItem_InvalidProposalCurrency));

        public static TextEntry ProjectItem_ProposalNotLocked => GetEntry(nameof(ProjectItem_ProposalNotLocked));

        public static TextEntry CannotMergeTasks_ResFieldDataTypeDiffers => GetEntry(nameof(CannotMergeTasks_ResFieldDataTypeDiffers));

        public static TextEntry Merge_SameSourceAndDestination => GetEntry(nameof(Merge_SameSourceAndDestination));

        public static TextEntry Merge_CannotCopyProductMaterial_DifferentFYFactors => GetEntry(nameof(Merge_CannotCopyProductMaterial_DifferentFYFactors));

        /// <summary>
        /// The workflow entries below are written without blank lines. WorkflowRole_CannotDelete,
        /// WorkflowRole_CannotDelete_NotificationRef and WorkflowRole_CannotDelete_StepRef are
        /// three keys, and the shorter one is not a fallback for the longer ones.
        /// </summary>
        public static TextEntry WorkflowStepRole_CannotBeAdministrator => GetEntry(nameof(WorkflowStepRole_CannotBeAdministrator));
        public static TextEntry WorkflowSteps_CannotModify => GetEntry(nameof(WorkflowSteps_CannotModify));
        public static TextEntry WorkflowRole_CannotDelete => GetEntry(nameof(WorkflowRole_CannotDelete));
        public static TextEntry WorkflowRole_CannotDelete_NotificationRef => GetEntry(nameof(WorkflowRole_CannotDelete_NotificationRef));
        public static TextEntry WorkflowRole_CannotDelete_StepRef => GetEntry(nameof(WorkflowRole_CannotDelete_StepRef));
        public static TextEntry WorkflowRestriction => GetEntry(nameof(WorkflowRestriction));
        /// <summary>
        /// DefaultWorkflowRole_CannotDelete_StepRef differs from WorkflowRole_CannotDelete_StepRef
        /// only by its leading word. Each still needs its own resource entry.
        /// </summary>
        public static TextEntry DefaultWorkflowRole_CannotDelete_StepRef => GetEntry(nameof(DefaultWorkflowRole_CannotDelete_StepRef));

        /// <summary>
        /// Each SecurityExceptionMessage_ entry maps one operation name to one key. Supporting a
        /// new operation needs a new property and a resource string with the same name.
        /// </summary>
        public static TextEntry SecurityExceptionMessage_AccessOperation => GetEntry(nameof(SecurityExceptionMessage_AccessOperation));

        public static TextEntry SecurityExceptionMessage_AccessComponent => GetEntry(nameof(SecurityExceptionMessage_AccessComponent));

        public static TextEntry SecurityExceptionMessage_AccessFolderContent => GetEntry(nameof(SecurityExceptionMessage_AccessFolderContent));

        public static TextEntry SecurityExceptionMessage_AddComponent => GetEntry(nameof(SecurityExceptionMessage_AddComponent));

        public static TextEntry SecurityExceptionMessage_AddFolder => GetEntry(nameof(SecurityExceptionMessage_AddFolder));

        public static TextEntry SecurityExceptionMessage_AddFolderContent => GetEntry(nameof(SecurityExceptionMessage_AddFolderContent));

        public static TextEntry SecurityExceptionMessage_DeleteComponent => GetEntry(nameof(SecurityExceptionMessage_DeleteComponent));

        public static TextEntry SecurityExceptionMessage_EditComponent => GetEntry(nameof(SecurityExceptionMessage_EditComponent));

        /// <summary>
        /// The three TaskLink_ keys are independent. Whatever code checks task links picks the
        /// property matching the condition it found.
        /// </summary>
        public static TextEntry TaskLink_CircularReferenceBetweenPredecessorAndSuccessor => GetEntry(nameof(TaskLink_CircularReferenceBetweenPredecessorAndSuccessor));

        public static TextEntry TaskLink_PredecessorAndSuccessorCannotBeTheSame => GetEntry(nameof(TaskLink_PredecessorAndSuccessorCannotBeTheSame));

        public static TextEntry TaskLink_SummaryTaskCannotParticipateInLinks => GetEntry(nameof(TaskLink_SummaryTaskCannotParticipateInLinks));
        /// <summary>
        /// RefUnitStartEnd follows the TaskLink_ entries directly with no separating blank line.
        /// Its key is its own name.
        /// </summary>
        public static TextEntry RefUnitStartEnd => GetEntry(nameof(RefUnitStartEnd));

        public static TextEntry LaborCategory_Used => GetEntry(nameof(LaborCategory_Used));

        public static TextEntry CannotCopyRateCardElement_DifferentTypes => GetEntry(nameof(CannotCopyRateCardElement_DifferentTypes));

        public static TextEntry CannotCopyResourceInfo_NoTargetLaborCategory => GetEntry(nameof(CannotCopyResourceInfo_NoTargetLaborCategory));

        public static TextEntry CannotCopyTasks_DifferentProposalsTimeScale => GetEntry(nameof(CannotCopyTasks_DifferentProposalsTimeScale));

        /// <summary>
        /// ThreePointEstimate_ElementRequired and the Task_ and WorkflowRole entries that follow
        /// are each read through GetEntry on every access. Reading the same property twice makes
        /// two calls.
        /// </summary>
        public static TextEntry ThreePointEstimate_ElementRequired => GetEntry(nameof(ThreePointEstimate_ElementRequired));
        public static TextEntry Task_RoleNotFromProposal => GetEntry(nameof(Task_RoleNotFromProposal));
        public static TextEntry Task_ToAdminRoleCannotAssignUser => GetEntry(nameof(Task_ToAdminRoleCannotAssignUser));
        public static TextEntry Task_UserNotFromRole => GetEntry(nameof(Task_UserNotFromRole));
        public static TextEntry WorkflowRoleUser_Used => GetEntry(nameof(WorkflowRoleUser_Used));
        public static TextEntry WorkflowRole_Used => GetEntry(nameof(WorkflowRole_Used));

        /// <summary>
        /// The CannotCopyTaskCERs_ and CannotCopyTaskResourceSets_ keys end in "Table" names, and
        /// those suffixes are part of the lookup string.
        /// </summary>
        public static TextEntry CannotCopyTaskCERs_TargetNoCerTable => GetEntry(nameof(CannotCopyTaskCERs_TargetNoCerTable));

        public static TextEntry CannotCopyTaskResourceSets_TargetNoResourceSetTable => GetEntry(nameof(CannotCopyTaskResourceSets_TargetNoResourceSetTable));

        public static TextEntry CannotCopyTasks_DifferentProposalsFiscalOffset => GetEntry(nameof(CannotCopyTasks_DifferentProposalsFiscalOffset));

        /// <summary>
        /// SummaryFieldMap_ and the later ResourceInfoMap_ entries are parallel in naming but
        /// separate in lookup. A resource present for one family does not serve the other.
        /// </summary>
        public static TextEntry SummaryFieldMap_LinkToSelf => GetEntry(nameof(SummaryFieldMap_LinkToSelf));

        public static TextEntry SummaryFieldMap_LinkToRelated => GetEntry(nameof(SummaryFieldMap_LinkToRelated));

        public static TextEntry SummaryFieldMap_InvalidField => GetEntry(nameof(SummaryFieldMap_InvalidField));

        /// <summary>
        /// The Proposal_Period_ keys carry three segments separated by underscores. All of them,
        /// including the final word such as "Task" or "ResourceAllocationSpread", must appear in
        /// the resource name.
        /// </summary>
        public static TextEntry Proposal_Period_ResourceAllocationSpread => GetEntry(nameof(Proposal_Period_ResourceAllocationSpread));

        public static TextEntry Proposal_Period_ResourceAllocationDiscrete => GetEntry(nameof(Proposal_Period_ResourceAllocationDiscrete));

        public static TextEntry Proposal_Period_Task => GetEntry(nameof(Proposal_Period_Task));

        public static TextEntry Proposal_Period_SummaryTaskCerBasePeriodFilter => GetEntry(nameof(Proposal_Period_SummaryTaskCerBasePeriodFilter));

        public static TextEntry Proposal_Period_SummaryTaskCerDerivativeResourceSpread => GetEntry(nameof(Proposal_Period_SummaryTaskCerDerivativeResourceSpread));

        /// <summary>
        /// Proposal_Timescale_Phases and Proposal_Timescale_PhasesOutside are distinct. The
        /// "Outside" form is a different key, not a modifier applied to the first.
        /// </summary>
        public static TextEntry Proposal_Timescale_Phases => GetEntry(nameof(Proposal_Timescale_Phases));

        public static TextEntry Proposal_Timescale_PhasesOutside => GetEntry(nameof(Proposal_Timescale_PhasesOutside));

        public static TextEntry Proposal_Timescale_Input => GetEntry(nameof(Proposal_Timescale_Input));

        /// <summary>
        /// The FiscalInfo pair works like the Timescale pair above: two keys, one with the
        /// "Outside" suffix.
        /// </summary>
        public static TextEntry Proposal_FiscalInfo_Factors => GetEntry(nameof(Proposal_FiscalInfo_Factors));

        public static TextEntry Proposal_FiscalInfo_FactorsOutside => GetEntry(nameof(Proposal_FiscalInfo_FactorsOutside));

        /// <summary>
        /// These SummaryField entries ending in UsedAsSectionB or UsedTexts are separate from the
        /// earlier _Used keys. Each needs its own resource string.
        /// </summary>
        public static TextEntry SummaryFieldDefinition_UsedAsSectionB => GetEntry(nameof(SummaryFieldDefinition_UsedAsSectionB));

        public static TextEntry SummaryFieldDefinition_UsedTexts => GetEntry(nameof(SummaryFieldDefinition_UsedTexts));

        public static TextEntry SummaryFieldStandardValue_UsedTexts => GetEntry(nameof(SummaryFieldStandardValue_UsedTexts));

        public static TextEntry SummaryFieldTextInfo_Field_Used => GetEntry(nameof(SummaryFieldTextInfo_Field_Used));

        public static TextEntry ResourceInfoMap_LinkToSelf => GetEntry(nameof(ResourceInfoMap_LinkToSelf));

        public static TextEntry ResourceInfoMap_LinkToRelated => GetEntry(nameof(ResourceInfoMap_LinkToRelated));

        public static TextEntry ResourceInfoMap_FieldRuleMatchUsed => GetEntry(nameof(ResourceInfoMap_FieldRuleMatchUsed));

        public static TextEntry CannotCopyTasks_DifferentProposalsPeriodUnit => GetEntry(nameof(CannotCopyTasks_DifferentProposalsPeriodUnit));

        /// <summary>
        /// Proposal_FiscalOffset_DiscreteSpreadExplicitPeriod is a single key despite its length.
        /// GetEntry receives the whole name as one string.
        /// </summary>
        public static TextEntry Proposal_FiscalOffset_DiscreteSpreadExplicitPeriod => GetEntry(nameof(Proposal_FiscalOffset_DiscreteSpreadExplicitPeriod));


        /// <summary>
        /// CannotChangeBandRateUsedAsOverride and CannotDeleteBandRateUsedAsOverride differ in one
        /// word. Keeping their names and resources aligned is the only link between property and
        /// text.
        /// </summary>
        public static TextEntry CannotChangeBandRateUsedAsOverride => GetEntry(nameof(CannotChangeBandRateUsedAsOverride));

        public static TextEntry CannotDeleteBandRateUsedAsOverride => GetEntry(nameof(CannotDeleteBandRateUsedAsOverride));


        /// <summary>
        /// The new modifier marks this as hiding an inherited GetEntry. Unqualified GetEntry calls
        /// in the properties above bind to this method, not the base one. Passing
        /// BOExceptionMessage as the type argument ties every lookup to this class. Example:
        /// GetEntry("MaxItemsLimit") here becomes
        /// TextProvider&lt;BOExceptionMessage&gt;.GetEntry("MaxItemsLimit").
        /// </summary>
        new public static TextEntry GetEntry(string key) => TextProvider<BOExceptionMessage>.GetEntry(key);
    }
}
