namespace VALNOTEC.ProPricer.Model.Core
{
    using System.Reflection;
    using VALNOTEC.ProPricer.General;

    internal class BOPropertyExceptionMessage : SRTextProvider
    {
        #region Constructors
        private BOPropertyExceptionMessage() : base(new System.Resources.ResourceManager("VALNOTEC.ProPricer.Client.Resources.BOPropertyExceptionMessage", typeof(BOPropertyExceptionMessage).GetTypeInfo().Assembly)) { }
        #endregion

        #region Message Properties
        public static TextEntry BurdenPool_NotInRateTable
        {
            get
            {
                return GetEntry("BurdenPool_NotInRateTable");
            }
        }

        public static TextEntry CannotBeRequired_SummaryField
        {
            get
            {
                return GetEntry("CannotBeRequired_SummaryField");
            }
        }

        public static TextEntry CircularReference_Assembly
        {
            get
            {
                return GetEntry("CircularReference_Assembly");
            }
        }

        public static TextEntry CircularReference_BandRate
        {
            get
            {
                return GetEntry("CircularReference_BandRate");
            }
        }

        public static TextEntry CircularReference_ResourceSetElement
        {
            get
            {
                return GetEntry("CircularReference_ResourceSetElement");
            }
        }

        public static TextEntry CircularReference_RateTable
        {
            get
            {
                return GetEntry("CircularReference_RateTable");
            }
        }

        public static TextEntry CircularReference_TitleParent
        {
            get
            {
                return GetEntry("CircularReference_TitleParent");
            }
        }

        public static TextEntry EmptySelectionCriteria
        {
            get
            {
                return GetEntry("EmptySelectionCriteria");
            }
        }

        public static TextEntry ExchangeRateTableElement_SameAsBase
        {
            get
            {
                return GetEntry("ExchangeRateTableElement_SameAsBase");
            }
        }

        public static TextEntry InvalidName
        {
            get
            {
                return GetEntry("InvalidName");
            }
        }

        public static TextEntry InvalidAutoNumber
        {
            get
            {
                return GetEntry("InvalidAutoNumber");
            }
        }

        public static TextEntry InvalidValue
        {
            get
            {
                return GetEntry("InvalidValue");
            }
        }

        public static TextEntry InvalidValue_CannotChangeToNumberDataType
        {
            get
            {
                return GetEntry("InvalidValue_CannotChangeToNumberDataType");
            }
        }

        public static TextEntry InvalidValue_MakeBuy
        {
            get
            {
                return GetEntry("InvalidValue_MakeBuy");
            }
        }

        public static TextEntry InvalidValue_NotInList
        {
            get
            {
                return GetEntry("InvalidValue_NotInList");
            }
        }

        public static TextEntry InvalidValue_NotInRateTable
        {
            get
            {
                return GetEntry("InvalidValue_NotInRateTable");
            }
        }
        
        public static TextEntry InvalidValueFor
        {
            get
            {
                return GetEntry("InvalidValueFor");
            }
        }
        
        public static TextEntry NotValidFieldName
        {
            get
            {
                return GetEntry("NotValidFieldName");
            }
        }

        public static TextEntry NotValidLeftBrackets
        {
            get
            {
                return GetEntry("NotValidLeftBrackets");
            }
        }

        public static TextEntry NotValidRightBrackets
        {
            get
            {
                return GetEntry("NotValidRightBrackets");
            }
        }
        
        public static TextEntry ResourceSet_ElementsRequired
        {
            get
            {
                return GetEntry("ResourceSet_ElementsRequired");
            }
        }
        
        public static TextEntry RateBand_NotInRateTable
		{
			get
			{
				return GetEntry("RateBand_NotInRateTable");
			}
		}

        public static TextEntry ReadOnly
        {
            get
            {
                return GetEntry("ReadOnly");
            }
        }

        public static TextEntry Resource_NotInBaseRateTable
        {
            get
            {
                return GetEntry("Resource_NotInBaseRateTable");
            }
        }

        public static TextEntry SelfReference
        {
            get
            {
                return GetEntry("SelfReference");
            }
        }

        public static TextEntry SelfReference_Assembly
        {
            get
            {
                return GetEntry("SelfReference_Assembly");
            }
        }

        public static TextEntry SelfReference_BandRate
        {
            get
            {
                return GetEntry("SelfReference_BandRate");
            }
        }

        public static TextEntry SelfReference_ResourceSetElement
        {
            get
            {
                return GetEntry("SelfReference_ResourceSetElement");
            }
        }

        public static TextEntry SelfReference_RateTable
        {
            get
            {
                return GetEntry("SelfReference_RateTable");
            }
        }

        public static TextEntry SelfReference_TitleParent
        {
            get
            {
                return GetEntry("SelfReference_TitleParent");
            }
        }

        public static TextEntry SummaryFieldDefinition_CannotBeRequired
        {
            get
            {
                return GetEntry("SummaryFieldDefinition_CannotBeRequired");
            }
        }

        public static TextEntry SummaryFieldDefinition_MaxLengthExceeded
        {
            get
            {
                return GetEntry("SummaryFieldDefinition_MaxLengthExceeded");
            }
        }

        public static TextEntry SummaryFieldValue_MustBeText
        {
            get
            {
                return GetEntry("SummaryFieldValue_MustBeText");
            }
        }

        public static TextEntry SummaryFieldValue_MustBeTitle
        {
            get
            {
                return GetEntry("SummaryFieldValue_MustBeTitle");
            }
        }

        public static TextEntry SummaryFieldValue_NotInTitleTable
        {
            get
            {
                return GetEntry("SummaryFieldValue_NotInTitleTable");
            }
        }

        public static TextEntry SummaryFieldValue_Required
        {
            get
            {
                return GetEntry("SummaryFieldValue_Required");
            }
        }

        public static TextEntry SummaryFieldValue_NotInMapping
        {
            get
            {
                return GetEntry("SummaryFieldValue_NotInMapping");
            }
        }

        public static TextEntry ResourceInfoFieldValue_NotInMapping
        {
            get
            {
                return GetEntry("ResourceInfoFieldValue_NotInMapping");
            }
        }

        public static TextEntry Task_StartEndDate
        {
            get
            {
                return GetEntry("Task_StartEndDate");
            }
        }
        
        public static TextEntry TooManyLeftBrackets
        {
            get
            {
                return GetEntry("TooManyLeftBrackets");
            }
        }

        public static TextEntry TooManyRightBrackets
        {
            get
            {
                return GetEntry("TooManyRightBrackets");
            }
        }

        public static TextEntry ValueIsNotValid
        {
            get
            {
                return GetEntry("ValueIsNotValid");
            }
        }

        public static TextEntry ValueIsTooBig
        {
            get
            {
                return GetEntry("ValueIsTooBig");
            }
        }

        public static TextEntry ValueOutOfRange
        {
            get
            {
                return GetEntry("ValueOutOfRange");
            }
        }

        public static TextEntry ValueRequired
        {
            get
            {
                return GetEntry("ValueRequired");
            }
        }

        public static TextEntry ValueMaxLengthExceeded
        {
            get
            {
                return GetEntry("ValueMaxLengthExceeded");
            }
        }

        public static TextEntry BurdenPool_NotInProposalRateTable
        {
            get
            {
                return GetEntry("BurdenPool_NotInProposalRateTable");
            }
        }

        public static TextEntry RateBand_NotInProposalRateTable
        {
            get
            {
                return GetEntry("RateBand_NotInProposalRateTable");
            }
        }
        public static TextEntry Resource_NotInProposalRateTable
        {
            get
            {
                return GetEntry("Resource_NotInProposalRateTable");
            }
        }
	
		public static TextEntry InvalidMaterialTaskPeriod
		{
			get
			{
				return GetEntry("InvalidMaterialTaskPeriod");
			}
		}
	
		public static TextEntry FYFactorsSumShouldBeOne
        {
            get
            {
                return GetEntry("FYFactorsSumShouldBeOne");
            }
        }
	
		public static TextEntry FiscalYearFactorsOutsideSpreadPeriod
		{
			get
			{
				return GetEntry("FiscalYearFactorsOutsideSpreadPeriod");
			}
		}
	
        public static TextEntry CannotAssignSummaryTask
        {
            get
            {
                return GetEntry("CannotAssignSummaryTask");
            }
        }
		
		public static TextEntry SameMaterialAsParent
		{
			get
			{
				return GetEntry("SameMaterialAsParent");
			}
		}

		public static TextEntry SumOfMonthsMustEqualTotalQuantity
		{
			get
			{
				return GetEntry("SumOfMonthsMustEqualTotalQuantity");
			}
		}
		
		public static TextEntry MaterialMustBeAssembly
		{
			get
			{
				return GetEntry("MaterialMustBeAssembly");
			}
		}

        public static TextEntry ItemsNotEquivalent
        {
            get
            {
                return GetEntry("ItemsNotEquivalent");
            }
        }

        public static TextEntry InvalidValue_CannotChangeSummaryFieldDataType
        {
            get
            {
                return GetEntry("InvalidValue_CannotChangeSummaryFieldDataType");
            }
        }

        public static TextEntry InvalidValue_CannotChangeCorrelatedSummaryFieldDataType
        {
            get
            {
                return GetEntry("InvalidValue_CannotChangeCorrelatedSummaryFieldDataType");
            }
        }

        public static TextEntry InvalidValue_CannotRemoveCorrelatedSummaryFieldTitleTable
        {
            get
            {
                return GetEntry("InvalidValue_CannotRemoveCorrelatedSummaryFieldTitleTable");
            }
        }

        public static TextEntry InvalidValue_CannotChangeValueListDataType
        {
            get
            {
                return GetEntry("InvalidValue_CannotChangeValueListDataType");
            }
        }

        public static TextEntry CannotChangeTaskIdType
        {
            get
            {
                return GetEntry("CannotChangeTaskIdType");
            }
        }

        public static TextEntry CannotChangeResourceIdType
        {
            get
            {
                return GetEntry("CannotChangeResourceIdType");
            }
        }

        public static TextEntry BurdenRateTableUsedInProposal
        {
            get
            {
                return GetEntry("BurdenRateTableUsedInProposal");
            }
        }

        public static TextEntry BurdenRateTableAlgorithmsNotEquivalent
        {
            get
            {
                return GetEntry("BurdenRateTableAlgorithmsNotEquivalent");
            }
        }

        public static TextEntry BurdenRateTableAlgorithmNotEquivalentToDirectRateTableAlgorithm
        {
            get
            {
                return GetEntry("BurdenRateTableAlgorithmNotEquivalentToDirectRateTableAlgorithm");
            }
        }

        public static TextEntry BurdenRateTableOverrideAndNoDirectRateTable
        {
            get
            {
                return GetEntry("BurdenRateTableOverrideAndNoDirectRateTable");
            }
        }

        public static TextEntry BandRateTableNotEquivalent
        {
            get
            {
                return GetEntry("BandRateTableNotEquivalent");
            }
        }

        public static TextEntry BTLPositionBeingSetToTotalPrice
        {
            get
            {
                return GetEntry("BTLPositionBeingSetToTotalPrice");
            }
        }

        public static TextEntry CannotChangeAlgorithm_UsedInProposals
        {
            get
            {
                return GetEntry("CannotChangeAlgorithm_UsedInProposals");
            }
        }

        public static TextEntry CannotChangeAlgorithm_UsedInProject
        {
            get
            {
                return GetEntry("CannotChangeAlgorithm_UsedInProject");
            }
        }

        public static TextEntry DirectRateTableUsedInProposal
        {
            get
            {
                return GetEntry("DirectRateTableUsedInProposal");
            }
        }

        public static TextEntry BaseRateTableNotEquivalent
        {
            get
            {
                return GetEntry("BaseRateTableNotEquivalent");
            }
        }

        public static TextEntry CannotClearBandRateTable
        {
            get
            {
                return GetEntry("CannotClearBandRateTable");
            }
        }

        public static TextEntry Factor_NotInProposalRateTable
        {
            get
            {
                return GetEntry("Factor_NotInProposalRateTable");
            }
        }

        public static TextEntry Group_InvalidBurdenElement
        {
            get
            {
                return GetEntry("Group_InvalidBurdenElement");
            }
        }

        public static TextEntry Task_TypeCannotBeChanged
        {
            get
            {
                return GetEntry("Task_TypeCannotBeChanged");
            }
        }

        public static TextEntry BaseResource_NotInProposalRateTable
        {
            get
            {
                return GetEntry("BaseResource_NotInProposalRateTable");
            }
        }

        public static TextEntry DerivativeResource_NotInProposalRateTable
        {
            get
            {
                return GetEntry("DerivativeResource_NotInProposalRateTable");
            }
        }

        public static TextEntry FactorRateTableNotEquivalent
        {
            get
            {
                return GetEntry("FactorRateTableNotEquivalent");
            }
        }

        public static TextEntry FactorRateTableNotEmpty
        {
            get
            {
                return GetEntry("FactorRateTableNotEmpty");
            }
        }

        public static TextEntry Factor_ProposalRateTableEmpty
        {
            get
            {
                return GetEntry("Factor_ProposalRateTableEmpty");
            }
        }

        public static TextEntry CannotClearEscalationRateTable
        {
            get
            {
                return GetEntry("CannotClearEscalationRateTable");
            }
        }
        public static TextEntry EscalationRateTableInUse
        {
            get
            {
                return GetEntry("EscalationRateTableInUse");
            }
        }

        public static TextEntry EscalationRateTableNonExistingElement
        {
            get
            {
                return GetEntry("EscalationRateTableNonExistingElement");
            }
        }

        public static TextEntry InvalidValue_InvalidCharacters
        {
            get
            {
                return GetEntry("InvalidValue_InvalidCharacters");
            }
        }

        public static TextEntry InvalidStringEntry
        {
            get
            {
                return GetEntry("InvalidStringEntry");
            }
        }

        public static TextEntry ValueGreaterThan
        {
            get
            {
                return GetEntry("ValueGreaterThan");
            }
        }
        
        public static TextEntry ValueGreaterThanOrEqual
        {
            get
            {
                return GetEntry("ValueGreaterThanOrEqual");
            }
        }

        public static TextEntry ValueLessThan
        {
            get
            {
                return GetEntry("ValueLessThan");
            }
        }

        public static TextEntry ValueLessThanOrEqual
        {
            get
            {
                return GetEntry("ValueLessThanOrEqual");
            }
        }

        public static TextEntry CircularReference_FolderParent
		{
            get
            {
                return GetEntry("CircularReference_FolderParent");
            }
        }

        public static TextEntry SelfReference_FolderParent
        {
            get
            {
                return GetEntry("SelfReference_FolderParent");
            }
        }

        public static TextEntry Folder_IncorrectCategory
		{
			get
			{
                return GetEntry("Folder_IncorrectCategory");
			}
		}

        public static TextEntry BurdenCostActualsAboveBTLPosition
        {
            get
            {
                return GetEntry("BurdenCostActualsAboveBTLPosition");
            }
        }

        public static TextEntry InvalidCharacterName
        {
            get
            {
                return GetEntry("InvalidCharacterName");
            }
        }

		public static TextEntry ScheduledRate_NotInRateTable
		{
			get
			{
				return GetEntry("ScheduledRate_NotInRateTable");
			}
		}

        public static TextEntry BurdenRateTableDifferentTimescale
        {
            get
            {
                return GetEntry("BurdenRateTableDifferentTimescale");
            }
        }

        public static TextEntry DirectRateTableBurdenRateTableAlgorithmNotEquivalentToDirectRateTableAlgorithm
        {
            get
            {
                return GetEntry("DirectRateTableBurdenRateTableAlgorithmNotEquivalentToDirectRateTableAlgorithm");
            }
        }

        public static TextEntry DirectRateTableBurdenRateTableNotEquivalent
        {
            get
            {
                return GetEntry("DirectRateTableBurdenRateTableNotEquivalent");
            }
        }

        public static TextEntry Currency_NotEnabled
        {
            get
            {
                return GetEntry("Currency_NotEnabled");
            }
        }

        public static TextEntry Currency_NotInProposalExchangeRateTable
        {
            get
            {
                return GetEntry("Currency_NotInProposalExchangeRateTable");
            }
        }

        public static TextEntry BandRateTableElement_CurrencyNotValidForCompositeBase
        {
            get
            {
                return GetEntry("BandRateTableElement_CurrencyNotValidForCompositeBase");
            }
        }

        public static TextEntry InvalidCompositeBaseElementCurrency
        {
            get
            {
                return GetEntry("InvalidCompositeBaseElementCurrency");
            }
        }

        public static TextEntry CannotDisableMultiCurrency_RateTable
        {
            get
            {
                return GetEntry("CannotDisableMultiCurrency_RateTable");
            }
        }

        public static TextEntry CannotDisableMultiCurrency_Material
        {
            get
            {
                return GetEntry("CannotDisableMultiCurrency_Material");
            }
        }

        public static TextEntry CannotDisableMultiCurrency_Travel
        {
            get
            {
                return GetEntry("CannotDisableMultiCurrency_Travel");
            }
        }

        public static TextEntry Resource_RateCurrencyNotValidForProposal
        {
            get
            {
                return GetEntry("Resource_RateCurrencyNotValidForProposal");
            }
        }

        public static TextEntry RateBand_RateCurrencyNotValidForProposal
        {
            get
            {
                return GetEntry("RateBand_RateCurrencyNotValidForProposal");
            }
        }

        public static TextEntry ExchangeRateTableHasNotProposalCurrency
        {
            get
            {
                return GetEntry("ExchangeRateTableHasNotProposalCurrency");
            }
        }

        public static TextEntry ExchangeRateTableNotEquivalent
        {
            get
            {
                return GetEntry("ExchangeRateTableNotEquivalent");
            }
        }

        public static TextEntry ExchangeRateTableNeeded
        {
            get
            {
                return GetEntry("ExchangeRateTableNeeded");
            }
        }

        public static TextEntry Proposal_DisableMulticurrencyAutogroup
        {
            get
            {
                return GetEntry("Proposal_DisableMulticurrencyAutogroup");
            }
        }

        public static TextEntry Proposal_DisableMulticurrencyFormula
        {
            get
            {
                return GetEntry("Proposal_DisableMulticurrencyFormula");
            }
        }

        public static TextEntry Proposal_DisableMulticurrencyMaterial
        {
            get
            {
                return GetEntry("Proposal_DisableMulticurrencyMaterial");
            }
        }

        public static TextEntry Proposal_DisableMulticurrencyMaterialAssociatedCost
        {
            get
            {
                return GetEntry("Proposal_DisableMulticurrencyMaterialAssociatedCost");
            }
        }

        public static TextEntry Proposal_DisableMulticurrencyResource
        {
            get
            {
                return GetEntry("Proposal_DisableMulticurrencyResource");
            }
        }

        public static TextEntry Proposal_DisableMulticurrencyResourceGroup
        {
            get
            {
                return GetEntry("Proposal_DisableMulticurrencyResourceGroup");
            }
        }

        public static TextEntry Proposal_DisableMulticurrencyResourceSet
        {
            get
            {
                return GetEntry("Proposal_DisableMulticurrencyResourceSet");
            }
        }

        public static TextEntry Proposal_DisableMulticurrencyTravel
        {
            get
            {
                return GetEntry("Proposal_DisableMulticurrencyTravel");
            }
        }

        public static TextEntry Proposal_DisableMulticurrencyTravelExpense
        {
            get
            {
                return GetEntry("Proposal_DisableMulticurrencyTravelExpense");
            }
        }

        public static TextEntry ExchangeRateTableHasNotBidCurrency
        {
            get
            {
                return GetEntry("ExchangeRateTableHasNotBidCurrency");
            }
        }

        public static TextEntry Proposal_TravelRatesNotInProposalCurrency
        {
            get
            {
                return GetEntry("Proposal_TravelRatesNotInProposalCurrency");
            }
        }

        public static TextEntry Proposal_ResourceRatesNotInProposalCurrency
        {
            get
            {
                return GetEntry("Proposal_ResourceRatesNotInProposalCurrency");
            }
        }

        public static TextEntry Proposal_ScheduledRatesNotInProposalCurrency
        {
            get
            {
                return GetEntry("Proposal_ScheduledRatesNotInProposalCurrency");
            }
        }

        public static TextEntry Destination_RateCurrencyNotValidForProposal
        {
            get
            {
                return GetEntry("Destination_RateCurrencyNotValidForProposal");
            }
        }

        public static TextEntry Material_RateCurrencyNotValidForProposal
        {
            get
            {
                return GetEntry("Material_RateCurrencyNotValidForProposal");
            }
        }

        public static TextEntry CompositeElement_CannotSwitchToCostRateType
        {
            get
            {
                return GetEntry("CompositeElement_CannotSwitchToCostRateType");
            }
        }

        public static TextEntry CompositeElement_CurrencyNotValidForBases
        {
            get
            {
                return GetEntry("CompositeElement_CurrencyNotValidForBases");
            }
        }

        public static TextEntry Resource_SchedRateCurrencyNotValidForProposal
        {
            get
            {
                return GetEntry("Resource_SchedRateCurrencyNotValidForProposal");
            }
        }

        public static TextEntry RateBand_HasCurrencyInDirectTableWithDisabledMulticurrency
        {
            get
            {
                return GetEntry("RateBand_HasCurrencyInDirectTableWithDisabledMulticurrency");
            }
        }

        public static TextEntry CannotDisableMultiCurrency_DerivedRateTable
        {
            get
            {
                return GetEntry("CannotDisableMultiCurrency_DerivedRateTable");
            }
        }

        public static TextEntry CompositeBaseElementsCurrencyNotMatch
        {
            get
            {
                return GetEntry("CompositeBaseElementsCurrencyNotMatch");
            }
        }

        public static TextEntry Proposal_CurrencyCausingDuplicateResource
        {
            get
            {
                return GetEntry("Proposal_CurrencyCausingDuplicateResource");
            }
        }

        public static TextEntry TravelRateTableNotEmpty
        {
            get
            {
                return GetEntry("TravelRateTableNotEmpty");
            }
        }

        public static TextEntry TravelRateTableNotEquivalent
        {
            get
            {
                return GetEntry("TravelRateTableNotEquivalent");
            }
        }

        public static TextEntry TravelRateTableNotEquivalent_UnsupportedCurrency
        {
            get
            {
                return GetEntry("TravelRateTableNotEquivalent_UnsupportedCurrency");
            }
        }

        public static TextEntry TravelRateTableNotEquivalent_UnsupportedItemCurrency
        {
            get
            {
                return GetEntry("TravelRateTableNotEquivalent_UnsupportedItemCurrency");
            }
        }

        public static TextEntry Travel_NotInProposalRateTable
        {
            get
            {
                return GetEntry("Travel_NotInProposalRateTable");
            }
        }

        public static TextEntry Proposal_DisableMulticurrencyActivityResource
        {
            get
            {
                return GetEntry("Proposal_DisableMulticurrencyActivityResource");
            }
        }

        public static TextEntry Resource_OnlyLaborAllowed
        {
            get
            {
                return GetEntry("Resource_OnlyLaborAllowed");
            }
        }

        public static TextEntry Proposal_CannotDisableActivities
        {
            get
            {
                return GetEntry("Proposal_CannotDisableActivities");
            }
        }

        public static TextEntry Proposal_CannotLimitActivitiesToLabor
        {
            get
            {
                return GetEntry("Proposal_CannotLimitActivitiesToLabor");
            }
        }

        public static TextEntry Algorithm_InvalidTotalElementType
        {
            get
            {
                return GetEntry("Algorithm_InvalidTotalElementType");
            }
        }

        public static TextEntry Algorithm_NoElements
        {
            get
            {
                return GetEntry("Algorithm_NoElements");
            }
        }

        public static TextEntry Algorithm_NoFormula
        {
            get
            {
                return GetEntry("Algorithm_NoFormula");
            }
        }

        public static TextEntry BurdenCostElement_MaxCount
        {
            get
            {
                return GetEntry("BurdenCostElement_MaxCount");
            }
        }

        public static TextEntry COMDefinition_BaseRequired
        {
            get
            {
                return GetEntry("COMDefinition_BaseRequired");
            }
        }

        public static TextEntry COMDefinition_FactorRequired
        {
            get
            {
                return GetEntry("COMDefinition_FactorRequired");
            }
        }

        public static TextEntry COMDefinition_MaxCount
        {
            get
            {
                return GetEntry("COMDefinition_MaxCount");
            }
        }

        public static TextEntry DuplicateCode
        {
            get
            {
                return GetEntry("DuplicateCode");
            }
        }

        public static TextEntry DuplicateDescription
        {
            get
            {
                return GetEntry("DuplicateDescription");
            }
        }

        public static TextEntry DuplicateName
        {
            get
            {
                return GetEntry("DuplicateName");
            }
        }

        public static TextEntry NameRequired
        {
            get
            {
                return GetEntry("NameRequired");
            }
        }

        public static TextEntry PropertyRequired
        {
            get
            {
                return GetEntry("PropertyRequired");
            }
        }

        public static TextEntry COMDefinition_SameFactorAndBase
        {
            get
            {
                return GetEntry("COMDefinition_SameFactorAndBase");
            }
        }

        public static TextEntry Algorithm_TotalElementNotValid
        {
            get
            {
                return GetEntry("Algorithm_TotalElementNotValid");
            }
        }

        public static TextEntry COMDefinition_BaseNotValid
        {
            get
            {
                return GetEntry("COMDefinition_BaseNotValid");
            }
        }

        public static TextEntry COMDefinition_FactorNotValid
        {
            get
            {
                return GetEntry("COMDefinition_FactorNotValid");
            }
        }

        public static TextEntry DirectRateTableUsedInProject
        {
            get
            {
                return GetEntry("DirectRateTableUsedInProject");
            }
        }

        public static TextEntry Factor_NotInFactorTable
        {
            get
            {
                return GetEntry("Factor_NotInFactorTable");
            }
        }

        public static TextEntry FactorOverride_CannotCopyDifferentTimescale
        {
            get
            {
                return GetEntry("FactorOverride_CannotCopyDifferentTimescale");
            }
        }

        public static TextEntry FactorOverrideCollection_CannotCopyDifferentTimescale
        {
            get
            {
                return GetEntry("FactorOverrideCollection_CannotCopyDifferentTimescale");
            }
        }

        public static TextEntry RiskAssessments_InvalidWeightingsSum
        {
            get
            {
                return GetEntry("RiskAssessments_InvalidWeightingsSum");
            }
        }

        public static TextEntry BurdenRateTableNotEquivalent_AlgorithmNotEquivalent
        {
            get
            {
                return GetEntry("BurdenRateTableNotEquivalent_AlgorithmNotEquivalent");
            }
        }

        public static TextEntry BurdenRateTableNotEquivalent_MissingBurdenPool
        {
            get
            {
                return GetEntry("BurdenRateTableNotEquivalent_MissingBurdenPool");
            }
        }

        public static TextEntry DirectRateTableNotEquivalent_MissingBurdenPool
        {
            get
            {
                return GetEntry("DirectRateTableNotEquivalent_MissingBurdenPool");
            }
        }

        public static TextEntry DirectRateTableNotEquivalent_MissingRateBand
        {
            get
            {
                return GetEntry("DirectRateTableNotEquivalent_MissingRateBand");
            }
        }

        public static TextEntry DirectRateTableNotEquivalent_MissingResource
        {
            get
            {
                return GetEntry("DirectRateTableNotEquivalent_MissingResource");
            }
        }

        public static TextEntry DirectRateTableNotEquivalent_NoRateBandTable
        {
            get
            {
                return GetEntry("DirectRateTableNotEquivalent_NoRateBandTable");
            }
        }

        public static TextEntry DirectRateTableNotEquivalent_RateBandRateTypeIncompatible
        {
            get
            {
                return GetEntry("DirectRateTableNotEquivalent_RateBandRateTypeIncompatible");
            }
        }

        public static TextEntry DirectRateTableNotEquivalent_RateBandUnsupportedCurrency
        {
            get
            {
                return GetEntry("DirectRateTableNotEquivalent_RateBandUnsupportedCurrency");
            }
        }

        public static TextEntry DirectRateTableNotEquivalent_RateTypeIncompatible
        {
            get
            {
                return GetEntry("DirectRateTableNotEquivalent_RateTypeIncompatible");
            }
        }

        public static TextEntry DirectRateTableNotEquivalent_UnsupportedCurrency
        {
            get
            {
                return GetEntry("DirectRateTableNotEquivalent_UnsupportedCurrency");
            }
        }  

        public static TextEntry CannotClearBurdenRateTable_MissingBurdenPool
        {
            get
            {
                return GetEntry("CannotClearBurdenRateTable_MissingBurdenPool");
            }
        }

        public static TextEntry CannotSetBurdenRateTable_MissingBurdenPool
        {
            get
            {
                return GetEntry("CannotSetBurdenRateTable_MissingBurdenPool");
            }
        }

        public static TextEntry DirectRateTableNotEquivalent_ProjectResourceNormalized
        {
            get
            {
                return GetEntry("DirectRateTableNotEquivalent_ProjectResourceNormalized");
            }
        }

        public static TextEntry BurdenRateTableOverriddenNotEquivalent_MissingBurdenPool
        {
            get
            {
                return GetEntry("BurdenRateTableOverriddenNotEquivalent_MissingBurdenPool");
            }
        }

        public static TextEntry DirectRateTableNotEquivalent_AllocationLevelIncompatible
        {
            get
            {
                return GetEntry("DirectRateTableNotEquivalent_AllocationLevelIncompatible");
            }
        }

        public static TextEntry DirectRateTableNotEquivalent_AllocationLevelIsBurden
        {
            get
            {
                return GetEntry("DirectRateTableNotEquivalent_AllocationLevelIsBurden");
            }
        }

        public static TextEntry NoFileNameExtension
        {
            get
            {
                return GetEntry("NoFileNameExtension");
            }
        }

        public static TextEntry InvalidFileName
        {
            get
            {
                return GetEntry("InvalidFileName");
            }
        }

        public static TextEntry Phase_CantSplit
        {
            get
            {
                return GetEntry("Phase_CantSplit");
            }
        }

        public static TextEntry InvalidDirectory
        {
            get
            {
                return GetEntry("InvalidDirectory");
            }
        }

        public static TextEntry Resource_OnlyHoursAllowed
        {
            get
            {
                return GetEntry("Resource_OnlyHoursAllowed");
            }
        }

        public static TextEntry WorkSchedule_NotInProposalTable
        {
            get
            {
                return GetEntry("WorkSchedule_NotInProposalTable");
            }
        }

        public static TextEntry WorkScheduleTableAlgorithmNotEqualToBurdenRateTableAlgorithm
        {
            get
            {
                return GetEntry("WorkScheduleTableAlgorithmNotEqualToBurdenRateTableAlgorithm");
            }
        }

        public static TextEntry RateModifier_NotInWorkSchedule
        {
            get
            {
                return GetEntry("RateModifier_NotInWorkSchedule");
            }
        }

        public static TextEntry CannotChangeAlgorithm_RateModifiersConflict
        {
            get
            {
                return GetEntry("CannotChangeAlgorithm_RateModifiersConflict");
            }
        }

        public static TextEntry WorkScheduleTableNotEmpty_Resource
        {
            get
            {
                return GetEntry("WorkScheduleTableNotEmpty_Resource");
            }
        }

        public static TextEntry WorkScheduleTableNotEquivalent_Resource
        {
            get
            {
                return GetEntry("WorkScheduleTableNotEquivalent_Resource");
            }
        }

        public static TextEntry WorkScheduleTableNotEquivalent_RateModifier
        {
            get
            {
                return GetEntry("WorkScheduleTableNotEquivalent_RateModifier");
            }
        }

        public static TextEntry RateModifier_IncompatibleType
        {
            get
            {
                return GetEntry("RateModifier_IncompatibleType");
            }
        }

        public static TextEntry PasswordRule_MinLength
        {
            get
            {
                return GetEntry("PasswordRule_MinLength");
            }
        }

        public static TextEntry PasswordRule_MinLower
        {
            get
            {
                return GetEntry("PasswordRule_MinLower");
            }
        }

        public static TextEntry PasswordRule_MinNumeric
        {
            get
            {
                return GetEntry("PasswordRule_MinNumeric");
            }
        }

        public static TextEntry PasswordRule_MinSpecial
        {
            get
            {
                return GetEntry("PasswordRule_MinSpecial");
            }
        }

        public static TextEntry PasswordRule_MinUpper
        {
            get
            {
                return GetEntry("PasswordRule_MinUpper");
            }
        }

        public static TextEntry ResGroup_NotInProposalCerTable
        {
            get
            {
                return GetEntry("ResGroup_NotInProposalCerTable");
            }
        }

        public static TextEntry CerTableCannotBeBlank
        {
            get
            {
                return GetEntry("CerTableCannotBeBlank");
            }
        }

        public static TextEntry CerTableNotEquivalent
        {
            get
            {
                return GetEntry("CerTableNotEquivalent");
            }
        }

        public static TextEntry DefaultCerTableCannotBeBlank
        {
            get
            {
                return GetEntry("DefaultCerTableCannotBeBlank");
            }
        }

        public static TextEntry DefaultCerTableNotEquivalent
        {
            get
            {
                return GetEntry("DefaultCerTableNotEquivalent");
            }
        }

        public static TextEntry ResGroup_NotInProposalDefaultsCerTable
        {
            get
            {
                return GetEntry("ResGroup_NotInProposalDefaultsCerTable");
            }
        }

        public static TextEntry DirectRateTable_IncompatibleTPEBestCase
        {
            get
            {
                return GetEntry("DirectRateTable_IncompatibleTPEBestCase");
            }
        }

        public static TextEntry DirectRateTable_IncompatibleTPEWorstCase
        {
            get
            {
                return GetEntry("DirectRateTable_IncompatibleTPEWorstCase");
            }
        }

        public static TextEntry TPEBestCaseBurdenRateTableAlgorithmNotEqualToBurdenRateTableAlgorithm
        {
            get
            {
                return GetEntry("TPEBestCaseBurdenRateTableAlgorithmNotEqualToBurdenRateTableAlgorithm");
            }
        }

        public static TextEntry TPEBurdenRateTable_AlgorithmDiffers
        {
            get
            {
                return GetEntry("TPEBurdenRateTable_AlgorithmDiffers");
            }
        }

        public static TextEntry TPEDirectRateTable_AlgorithmDiffers
        {
            get
            {
                return GetEntry("TPEDirectRateTable_AlgorithmDiffers");
            }
        }

        public static TextEntry TPEDirectRateTable_IncompatibleType
        {
            get
            {
                return GetEntry("TPEDirectRateTable_IncompatibleType");
            }
        }

        public static TextEntry TPEWorstCaseBurdenRateTableAlgorithmNotEqualToBurdenRateTableAlgorithm
        {
            get
            {
                return GetEntry("TPEWorstCaseBurdenRateTableAlgorithmNotEqualToBurdenRateTableAlgorithm");
            }
        }

        public static TextEntry ResourceSetTableCannotBeBlank
        {
            get
            {
                return GetEntry("ResourceSetTableCannotBeBlank");
            }
        }

        public static TextEntry ResourceSetTableNotEquivalent
        {
            get
            {
                return GetEntry("ResourceSetTableNotEquivalent");
            }
        }

        public static TextEntry ResourceSet_NotInProposalTable
        {
            get
            {
                return GetEntry("ResourceSet_NotInProposalTable");
            }
        }

        public static TextEntry ResourceSet_NotInTable
        {
            get
            {
                return GetEntry("ResourceSet_NotInTable");
            }
        }

        public static TextEntry Proposal_CapPerHeadOnNonAnnualTimescale
        {
            get
            {
                return GetEntry("Proposal_CapPerHeadOnNonAnnualTimescale");
            }
        }

        public static TextEntry Proposal_NonAnnualTimescaleOnCapPerHead
        {
            get
            {
                return GetEntry("Proposal_NonAnnualTimescaleOnCapPerHead");
            }
        }

        public static TextEntry InvalidValue_CannotChangeResourceFieldDataType
        {
            get
            {
                return GetEntry("InvalidValue_CannotChangeResourceFieldDataType");
            }
        }

        public static TextEntry InvalidValue_ResourceFieldTextPattern
        {
            get
            {
                return GetEntry("InvalidValue_ResourceFieldTextPattern");
            }
        }

        public static TextEntry SectionBInfo_InvalidField
        {
            get
            {
                return GetEntry("SectionBInfo_InvalidField");
            }
        }

        public static TextEntry InvalidValue_CannotChangeSummaryFieldDataTypeSectionB
        {
            get
            {
                return GetEntry("InvalidValue_CannotChangeSummaryFieldDataTypeSectionB");
            }
        }

        public static TextEntry SummaryFieldDefinition_CannotClearRequired
        {
            get
            {
                return GetEntry("SummaryFieldDefinition_CannotClearRequired");
            }
        }

        public static TextEntry SummaryFieldTextInfo_InvalidField
        {
            get
            {
                return GetEntry("SummaryFieldTextInfo_InvalidField");
            }
        }

        public static TextEntry InvalidValue_CannotChangeSummaryFieldDataTypeTaskText
        {
            get
            {
                return GetEntry("InvalidValue_CannotChangeSummaryFieldDataTypeTaskText");
            }
        }

        public static TextEntry InvalidValue_CannotClearSummaryFieldValidateTaskText
        {
            get
            {
                return GetEntry("InvalidValue_CannotClearSummaryFieldValidateTaskText");
            }
        }

        public static TextEntry InvalidValue_CannotRemoveSummaryFieldTitleTableTaskText
        {
            get
            {
                return GetEntry("InvalidValue_CannotRemoveSummaryFieldTitleTableTaskText");
            }
        }

        public static TextEntry Proposal_PeriodUnit_HasTasks
        {
            get
            {
                return GetEntry("Proposal_PeriodUnit_HasTasks");
            }
        }

        public static TextEntry Proposal_PeriodUnit_HasResourceAllocations
        {
            get
            {
                return GetEntry("Proposal_PeriodUnit_HasResourceAllocations");
            }
        }

        public static TextEntry CannotDisableWeeklyRentalCarRate
        {
            get
            {
                return GetEntry("CannotDisableWeeklyRentalCarRate");
            }
        }

        public static TextEntry CannotDisableMonthlyRentalCarRate
        {
            get
            {
                return GetEntry("CannotDisableMonthlyRentalCarRate");
            }
        }

        public static TextEntry BandRateTableOverrideAndNoDirectRateTable
        {
            get
            {
                return GetEntry("BandRateTableOverrideAndNoDirectRateTable");
            }
        }

        public static TextEntry DirectRateTableNotEquivalent_MissingRateBandTable
        {
            get
            {
                return GetEntry("DirectRateTableNotEquivalent_MissingRateBandTable");
            }
        }
        #endregion
        
        #region Methods
        public static TextEntry GetEntry(string key)
        {
            return TextProvider<BOPropertyExceptionMessage>.GetEntry(key);
        }
        #endregion
    }
}
