/*
 * Lists the application's feature identifiers and arranges them into a tree through attributes on
 * the members. Every member except None and All carries a Feature attribute whose argument is
 * another FeatureId. The nine members valued 0 to 8 also carry FeatureGroup, and each of them
 * names All. If you follow the Feature arguments from any member, you reach All in at most four
 * steps. For example, ProposalResourceInput leads to ProposalTaskView, then ProposalViews, then
 * ProposalFeatures, then All. The numbers run without gaps from 0 to 332, with None at -1 and All
 * at 1000 set apart from that range.
 */
namespace VALNOTEC.ProPricer.Client.Model.Core.Features {

	/// <summary>
	/// The enum declares no base type, so it is backed by int. It has no Flags attribute, so its
	/// values are single identifiers and are not meant to be combined bitwise; holding several
	/// features takes a collection. Every member has an explicit value, so reordering the lines
	/// changes no number. Renaming a member does change the text that Enum.ToString produces and
	/// that Enum.Parse accepts.
	/// </summary>
	public enum FeatureId {
		/// <summary>
		/// None is outside the tree and carries no attribute. The enum's default value is 0, which
		/// is SystemFeatures, not None. A FeatureId field that is never assigned therefore reads as
		/// SystemFeatures, so code that means "no feature" has to set None explicitly.
		/// </summary>
		None = -1,

		/// <summary>
		/// All is the root of the tree. It has no Feature attribute of its own, so every chain of
		/// Feature arguments ends here. Its value of 1000 lies well above the dense range 0 to 332.
		/// New members can take values from 333 upward without running into it.
		/// </summary>
		All = 1000,

		/// <summary>
		/// This is the first of nine top-level groups, at values 0 through 8. Each one pairs
		/// Feature(FeatureId.All) with FeatureGroup. FeatureGroup appears only on these nine
		/// members. The nested parents further down, such as SystemConfiguration or ProposalViews,
		/// are used as Feature arguments but are not marked with FeatureGroup.
		/// </summary>
		[Feature( FeatureId.All )]
		[FeatureGroup]
		SystemFeatures = 0,

		[Feature( FeatureId.All )]
		[FeatureGroup]
		LibraryFeatures = 1,

		[Feature( FeatureId.All )]
		[FeatureGroup]
		MaterialFeatures = 2,

		[Feature( FeatureId.All )]
		[FeatureGroup]
		RateTableFeatures = 3,

		[Feature( FeatureId.All )]
		[FeatureGroup]
		AutoAdjustFeatures = 4,

		[Feature( FeatureId.All )]
		[FeatureGroup]
		ProposalFeatures = 5,

		[Feature( FeatureId.All )]
		[FeatureGroup]
		ImportExportFeatures = 6,

		[Feature( FeatureId.All )]
		[FeatureGroup]
		ReportsFeatures = 7,

		/// <summary>
		/// ProjectFeatures has a single child, Projects, which is the last member of the enum at
		/// value 332.
		/// </summary>
		[Feature( FeatureId.All )]
		[FeatureGroup]
		ProjectFeatures = 8,

		/// <summary>
		/// The leaf features start here at 9 and carry on from the group values. C# accepts
		/// duplicate values in an enum. If a new member reused a number, two names would share one
		/// value, and ToString could return either name. Take each new value from the unused range
		/// and do not copy a neighbour's value.
		/// </summary>
		[Feature(FeatureId.SystemFeatures)]
		UserMaintenance = 9,

		[Feature( FeatureId.SystemFeatures )]
		UserRoles = 10,

		[Feature( FeatureId.SystemFeatures )]
		LockProposalRights = 11,

		[Feature( FeatureId.SystemFeatures )]
		TaskSecurity = 12,

		[Feature( FeatureId.SystemFeatures )]
		CompanyInformation = 13,

		[Feature( FeatureId.SystemFeatures )]
		LockUnlockProposals = 14,

		[Feature( FeatureId.SystemFeatures )]
		Workflow = 15,

		[Feature( FeatureId.SystemFeatures )]
		Shortcuts = 16,

		[Feature( FeatureId.SystemFeatures )]
		Chat = 17,

		[Feature( FeatureId.SystemFeatures )]
		ChangeLog = 18,

		[Feature( FeatureId.SystemFeatures )]
		ArchiveJob = 19,
		
		[Feature( FeatureId.SystemFeatures )]
		AccessTags = 20,

		/// <summary>
		/// SystemConfiguration is a child of SystemFeatures and the parent of members 22 to 30.
		/// That gives a three-step chain, for example SysConfigGeneral to SystemConfiguration to
		/// SystemFeatures to All.
		/// </summary>
		[Feature( FeatureId.SystemFeatures )]
		SystemConfiguration = 21,
		/// <summary>
		/// Each SysConfig member names SystemConfiguration rather than SystemFeatures. Moving one
		/// of them to a different parent means editing only its attribute argument; its numeric
		/// value stays the same.
		/// </summary>
		[Feature( FeatureId.SystemConfiguration )]
		SysConfigGeneral = 22,
		[Feature( FeatureId.SystemConfiguration )]
		SysConfigSecurity = 23,
		[Feature( FeatureId.SystemConfiguration )]
		SysConfigCalendar = 24,
		[Feature( FeatureId.SystemConfiguration )]
		SysConfigTravel = 25,
		[Feature( FeatureId.SystemConfiguration )]
		SysConfigMaterial = 26,
		[Feature( FeatureId.SystemConfiguration )]
		SysConfigCurrency = 27,
		[Feature( FeatureId.SystemConfiguration )]
		SysConfigMaterialMultiCurrency = 28,
		[Feature( FeatureId.SystemConfiguration )]
		SysConfigImpExpFolders = 29,
		[Feature( FeatureId.SystemConfiguration )]
		SysConfigReportDesigner = 30,

		/// <summary>
		/// ProposalDefaults is a second nested parent under SystemFeatures. Members 32 through 39
		/// hang beneath it.
		/// </summary>
		[Feature( FeatureId.SystemFeatures )]
		ProposalDefaults = 31,
		[Feature( FeatureId.ProposalDefaults )]
		ProposalDefaultsGeneral = 32,
		[Feature( FeatureId.ProposalDefaults )]
		ProposalDefaultsTextFields = 33,
		[Feature( FeatureId.ProposalDefaults )]
		ProposalDefaultsThreePointEstimate = 34,
		[Feature( FeatureId.ProposalDefaults )]
		ProposalDefaultsSummaryFields = 35,
		[Feature( FeatureId.ProposalDefaults )]
		ProposalDefaultsTaskInput = 36,
		[Feature( FeatureId.ProposalDefaults )]
		ProposalDefaultsTravel = 37,
		[Feature( FeatureId.ProposalDefaults )]
		ProposalDefaultsProposalCERs = 38,
		[Feature( FeatureId.ProposalDefaults )]
		ProposalDefaultsMaterialConsolidation = 39,

		/// <summary>
		/// ReportDefaults has the same shape as ProposalDefaults. It is the parent of 41 through 48
		/// and is itself a child of SystemFeatures.
		/// </summary>
		[Feature( FeatureId.SystemFeatures )]
		ReportDefaults = 40,
		[Feature( FeatureId.ReportDefaults )]
		ReportDefaultsGeneral = 41,
		[Feature( FeatureId.ReportDefaults )]
		ReportDefaultsOptions = 42,
		[Feature( FeatureId.ReportDefaults )]
		ReportDefaultsWorksheetNames = 43,
		[Feature( FeatureId.ReportDefaults )]
		ReportDefaultsWorksheetNamesComparison = 44,
		[Feature( FeatureId.ReportDefaults )]
		ReportDefaultsCategories = 45,
		[Feature( FeatureId.ReportDefaults )]
		ReportDefaultsCoverSheetInfo = 46,
		[Feature( FeatureId.ReportDefaults )]
		ReportDefaultsDOEForm4620 = 47,
		[Feature( FeatureId.ReportDefaults )]
		ReportDefaultsFWPForm = 48,

		/// <summary>
		/// The library features, 49 through 63, all name LibraryFeatures directly. That gives
		/// two-step chains to All, with no nested parent in between.
		/// </summary>
		[Feature( FeatureId.LibraryFeatures )]
		LibraryResources = 49,
		[Feature( FeatureId.LibraryFeatures )]
		LibraryResourceFields = 50,
		[Feature( FeatureId.LibraryFeatures )]
		LibraryIndirectPools = 51,
		[Feature( FeatureId.LibraryFeatures )]
		LibraryResourceClasses = 52,
		[Feature( FeatureId.LibraryFeatures )]
		LibraryCERs = 53,
		[Feature( FeatureId.LibraryFeatures )]
		LibrarySpreadCurves = 54,
		[Feature( FeatureId.LibraryFeatures )]
		LibraryAccountingCalendars = 55,
		[Feature( FeatureId.LibraryFeatures )]
		LibraryTravelExpenses = 56,
		[Feature( FeatureId.LibraryFeatures )]
		LibraryTravel = 57,
		[Feature(FeatureId.LibraryFeatures)]
		LibrarySOWText = 58,
		[Feature(FeatureId.LibraryFeatures)]
		LibraryBOEText = 59,
		[Feature( FeatureId.LibraryFeatures )]
		LibraryCERFactors = 60,
		[Feature( FeatureId.LibraryFeatures )]
		LibraryRateBands = 61,
		[Feature( FeatureId.LibraryFeatures )]
		LibraryResourceSets = 62,
		[Feature( FeatureId.LibraryFeatures )]
		LibraryWorkSchedules = 63,

		/// <summary>
		/// The material features, 64 through 75, form a flat list directly under MaterialFeatures.
		/// </summary>
		[Feature( FeatureId.MaterialFeatures )]
		MaterialVendorLibrary = 64,
		[Feature( FeatureId.MaterialFeatures )]
		MaterialPartLibrary = 65,
		[Feature( FeatureId.MaterialFeatures )]
		MaterialAssemblyLibrary = 66,
		[Feature( FeatureId.MaterialFeatures )]
		MaterialProductLibrary = 67,
		[Feature( FeatureId.MaterialFeatures )]
		MaterialCosts = 68,
		[Feature( FeatureId.MaterialFeatures )]
		MaterialCustomMaterialFields = 69,
		[Feature( FeatureId.MaterialFeatures )]
		MaterialCustomVendorFields = 70,
		[Feature( FeatureId.MaterialFeatures )]
		MaterialCustomCostFields = 71,
		[Feature( FeatureId.MaterialFeatures )]
		MaterialSelection = 72,
		[Feature( FeatureId.MaterialFeatures )]
		MaterialSmallBusinessCodes = 73,
		[Feature( FeatureId.MaterialFeatures )]
		MaterialEscalationTables = 74,
		[Feature( FeatureId.MaterialFeatures )]
		MaterialFind = 75,
		
		/// <summary>
		/// The rate table features, 76 through 92, also sit directly under their group with no
		/// intermediate parent.
		/// </summary>
		[Feature( FeatureId.RateTableFeatures )]
		TableAlgorithms = 76,
		[Feature( FeatureId.RateTableFeatures )]
		TableDirectRates = 77,
		[Feature( FeatureId.RateTableFeatures )]
		TableDirectRatesMultiCurrency = 78,
		[Feature( FeatureId.RateTableFeatures )]
		TableIndirectRates = 79,
		[Feature( FeatureId.RateTableFeatures )]
		TableCompositeRates = 80,
		[Feature( FeatureId.RateTableFeatures )]
		TableTMRates = 81,
		[Feature( FeatureId.RateTableFeatures )]
		TableAssetTables = 82,
		[Feature( FeatureId.RateTableFeatures )]
		TableExchangeRates = 83,
		[Feature( FeatureId.RateTableFeatures )]
		TableScheduledRates = 84,
		[Feature( FeatureId.RateTableFeatures )]
		TableRateBands = 85,
		[Feature( FeatureId.RateTableFeatures )]
		TableCERFactors = 86,
		[Feature( FeatureId.RateTableFeatures )]
		TableTravelRates = 87,
		[Feature( FeatureId.RateTableFeatures )]
		TableTravelRatesMultiCurrency = 88,
		[Feature( FeatureId.RateTableFeatures )]
		TableWorkScheduleTables = 89,
		[Feature( FeatureId.RateTableFeatures )]
		TableCERTables = 90,
		[Feature( FeatureId.RateTableFeatures )]
		TableResourceSetTables = 91,
		[Feature( FeatureId.RateTableFeatures )]
		TableTitleTables = 92,

		/// <summary>
		/// AutoAdjustFeatures has only four children, 93 through 96, all at the same level.
		/// </summary>
		[Feature( FeatureId.AutoAdjustFeatures )]
		AutoAdjustEscalationSets = 93,
		[Feature( FeatureId.AutoAdjustFeatures )]
		AutoAdjustIndirectRates = 94,
		[Feature( FeatureId.AutoAdjustFeatures )]
		AutoAdjustRateBandEscalations = 95,
		[Feature( FeatureId.AutoAdjustFeatures )]
		AutoAdjustRateCard = 96,
		
		/// <summary>
		/// Members 97 through 102 hang directly from ProposalFeatures. The nested proposal parents
		/// that follow are also its children.
		/// </summary>
		[Feature( FeatureId.ProposalFeatures )]
		ProposalViewTotals = 97,
		[Feature( FeatureId.ProposalFeatures )]
		ProposalProcessLog = 98,
		[Feature( FeatureId.ProposalFeatures )]
		ProposalPivotTable = 99,
		[Feature( FeatureId.ProposalFeatures )]
		ProposalBuildTitleTable = 100,
		[Feature( FeatureId.ProposalFeatures )]
		ProposalsMerge = 101,
		[Feature( FeatureId.ProposalFeatures )]
		ProposalRateCard = 102,

		/// <summary>
		/// ProposalSelectionFeatures is both a child of ProposalFeatures and the parent of 104
		/// through 106. A chain such as ProposalTaskSelection to ProposalSelectionFeatures to
		/// ProposalFeatures to All takes three steps.
		/// </summary>
		[Feature( FeatureId.ProposalFeatures )]
		ProposalSelectionFeatures = 103,
		[Feature( FeatureId.ProposalSelectionFeatures )]
		ProposalSelection = 104,
		[Feature( FeatureId.ProposalSelectionFeatures )]
		ProposalTaskSelection = 105,
		[Feature( FeatureId.ProposalSelectionFeatures )]
		ProposalResourceSelection = 106,
		
		/// <summary>
		/// ProposalMaterialOperationFeatures is a nested parent with children 108 through 111, one
		/// level below ProposalFeatures.
		/// </summary>
		[Feature( FeatureId.ProposalFeatures )]
		ProposalMaterialOperationFeatures = 107,
		[Feature( FeatureId.ProposalMaterialOperationFeatures )]
		ProposalMaterialConsolidation = 108,
		[Feature( FeatureId.ProposalMaterialOperationFeatures )]
		ProposalMaterialVolumeAdjustment = 109,
		[Feature( FeatureId.ProposalMaterialOperationFeatures )]
		ProposalMaterialQuantityRedistribution = 110,
		[Feature( FeatureId.ProposalMaterialOperationFeatures )]
		ProposalMaterialTargetFactor = 111,

		/// <summary>
		/// ProposalProperties is the largest nested parent under ProposalFeatures. Every member
		/// from 113 through 135 names it.
		/// </summary>
		[Feature( FeatureId.ProposalFeatures )]
		ProposalProperties = 112,
		[Feature( FeatureId.ProposalProperties )]
		PropertiesGeneral = 113,
		[Feature( FeatureId.ProposalProperties )]
		PropertiesSummaryFields = 114,
		[Feature( FeatureId.ProposalProperties )]
		PropertiesNotes = 115,
		[Feature( FeatureId.ProposalProperties )]
		PropertiesResourceFields = 116,
		[Feature( FeatureId.ProposalProperties )]
		PropertiesResourceAllocations = 117,
		[Feature( FeatureId.ProposalProperties )]
		PropertiesProposalCERs = 118,
		[Feature( FeatureId.ProposalProperties )]
		PropertiesProposalRights = 119,
		[Feature( FeatureId.ProposalProperties )]
		PropertiesProducts = 120,
		[Feature( FeatureId.ProposalProperties )]
		PropertiesPricing = 121,
		[Feature( FeatureId.ProposalProperties )]
		PropertiesThreePointEstimate = 122,
		[Feature( FeatureId.ProposalProperties )]
		PropertiesReportsOptions = 123,
		[Feature( FeatureId.ProposalProperties )]
		PropertiesChangeLog = 124,
		[Feature( FeatureId.ProposalProperties )]
		PropertiesCalendar = 125,
		[Feature( FeatureId.ProposalProperties )]
		PropertiesCurrency = 126,
		[Feature( FeatureId.ProposalProperties )]
		PropertiesTravel = 127,
		[Feature( FeatureId.ProposalProperties )]
		PropertiesTaskInput = 128,
		[Feature( FeatureId.ProposalProperties )]
		PropertiesTaskRights = 129,
		[Feature( FeatureId.ProposalProperties )]
		PropertiesRiskAssessments = 130,
		[Feature( FeatureId.ProposalProperties )]
		PropertiesSectionBInfo = 131,
		[Feature( FeatureId.ProposalProperties )]
		PropertiesCoverSheetInfo = 132,
		[Feature( FeatureId.ProposalProperties )]
		PropertiesPhases = 133,
		[Feature( FeatureId.ProposalProperties )]
		PropertiesFWPForm = 134,
		[Feature( FeatureId.ProposalProperties )]
		PropertiesDOEForm4620 = 135,

		/// <summary>
		/// ProposalViews is the parent of 137 through 151. One of those children, ProposalTaskView,
		/// is a parent in turn. This is the only place where the tree goes four levels deep.
		/// </summary>
		[Feature( FeatureId.ProposalFeatures )]
		ProposalViews = 136,
		[Feature( FeatureId.ProposalViews )]
		ProposalDataView = 137,
		[Feature( FeatureId.ProposalViews )]
		ProposalDataViewIsDefault = 138,
		[Feature( FeatureId.ProposalViews )]
		ProposalResourceView = 139,
		[Feature(FeatureId.ProposalViews)]
		ProposalActivityView = 140,
		[Feature( FeatureId.ProposalViews )]
		ProposalTravelView = 141,
		[Feature( FeatureId.ProposalViews )]
		ProposalSOWView = 142,
		[Feature( FeatureId.ProposalViews )]
		ProposalBOEView = 143,
		[Feature( FeatureId.ProposalViews )]
		ProposalMaterialAssignmentsView = 144,
		[Feature( FeatureId.ProposalViews )]
		ProposalCERView = 145,
		[Feature( FeatureId.ProposalViews )]
		ProposalResourceSetView = 146,
		[Feature( FeatureId.ProposalViews )]
		ProposalFormulaView = 147,
		[Feature( FeatureId.ProposalViews )]
		ProposalAllocationsView = 148,
		[Feature( FeatureId.ProposalViews )]
		ProposalThreePointEstimateView = 149,
		[Feature( FeatureId.ProposalViews )]
		ProposalSummaryView = 150,
		/// <summary>
		/// ProposalTaskView sits under ProposalViews and is itself named as the parent of 152
		/// through 164. Removing it or changing its attribute would change the path to All for all
		/// thirteen of those members.
		/// </summary>
		[Feature( FeatureId.ProposalViews )]
		ProposalTaskView = 151,

		/// <summary>
		/// These children of ProposalTaskView have the longest chains in the enum. For example,
		/// ProposalResourceInput leads to ProposalTaskView, then ProposalViews, then
		/// ProposalFeatures, then All, which is four steps.
		/// </summary>
		[Feature( FeatureId.ProposalTaskView )]
		ProposalResourceInput = 152,
		[Feature(FeatureId.ProposalTaskView)]
		ProposalActivitiesInput = 153,
		[Feature( FeatureId.ProposalTaskView )]
		ProposalTravelInput = 154,
		[Feature( FeatureId.ProposalTaskView )]
		ProposalSOWInput = 155,
		[Feature( FeatureId.ProposalTaskView )]
		ProposalBOEInput = 156,
		[Feature( FeatureId.ProposalTaskView )]
		ProposalTaskNotes = 157,
		[Feature( FeatureId.ProposalTaskView )]
		ProposalMaterialInput = 158,
		[Feature( FeatureId.ProposalTaskView )]
		ProposalCERsInput = 159,
		[Feature( FeatureId.ProposalTaskView )]
		ProposalResourceSetsInput = 160,
		[Feature( FeatureId.ProposalTaskView )]
		ProposalFormulaInput = 161,
		[Feature( FeatureId.ProposalTaskView )]
		ProposalAllocationsInput = 162,
		[Feature( FeatureId.ProposalTaskView )]
		ProposalThreePointEstimateInput = 163,
		[Feature( FeatureId.ProposalTaskView )]
		ProposalSummary = 164,

		/// <summary>
		/// ProposalWhatIfs is a nested parent with children 166 through 174, all one level below
		/// it.
		/// </summary>
		[Feature( FeatureId.ProposalFeatures )]
		ProposalWhatIfs = 165,
		[Feature( FeatureId.ProposalWhatIfs )]
		ProposalFlexShift = 166,
		[Feature( FeatureId.ProposalWhatIfs )]
		ProposalResourceChanges = 167,
		[Feature( FeatureId.ProposalWhatIfs )]
		ProposalResourceDistribution = 168,
		[Feature( FeatureId.ProposalWhatIfs )]
		ProposalResourceSwitching = 169,
		[Feature( FeatureId.ProposalWhatIfs )]
		ProposalTravelSwitching = 170,
		[Feature( FeatureId.ProposalWhatIfs )]
		ProposalTargetPricing = 171,
		[Feature( FeatureId.ProposalWhatIfs )]
		ProposalTargetFee = 172,
		/// <summary>
		/// Members are used exactly as spelled. Changing this name changes the string Enum.ToString
		/// produces and the string Enum.Parse expects, but the value 173 stays the same.
		/// </summary>
		[Feature( FeatureId.ProposalWhatIfs )]
		ProposalFieldEditting = 173,
		[Feature( FeatureId.ProposalWhatIfs )]
		ProposalResourceFieldEditing = 174,
		
		/// <summary>
		/// ProposalOverrides is the parent of 176 through 182 and is itself a child of
		/// ProposalFeatures.
		/// </summary>
		[Feature( FeatureId.ProposalFeatures )]
		ProposalOverrides = 175,
		[Feature( FeatureId.ProposalOverrides )]
		ProposalOverrideDirectRates = 176,
		[Feature( FeatureId.ProposalOverrides )]
		ProposalOverrideIndirectRates = 177,
		[Feature( FeatureId.ProposalOverrides )]
		ProposalOverrideRateBands = 178,
		[Feature( FeatureId.ProposalOverrides )]
		ProposalOverrideExchangeRates = 179,
		[Feature( FeatureId.ProposalOverrides )]
		ProposalOverrideScheduledRates = 180,
		[Feature( FeatureId.ProposalOverrides )]
		ProposalOverrideTravelRates = 181,
		[Feature( FeatureId.ProposalOverrides )]
		ProposalOverrideCERFactors = 182,
		
		/// <summary>
		/// The archive and restore entries, 183 through 186, name ImportExportFeatures directly.
		/// The import and export entries that follow go through the nested parents Imports and
		/// Exports instead.
		/// </summary>
		[Feature( FeatureId.ImportExportFeatures )]
		ArchiveGlobalData = 183,
		[Feature( FeatureId.ImportExportFeatures )]
		ArchiveProposalData = 184,
		[Feature( FeatureId.ImportExportFeatures )]
		RestoreGlobalData = 185,
		[Feature( FeatureId.ImportExportFeatures )]
		RestoreProposalData = 186,
		
		/// <summary>
		/// Imports is a child of ImportExportFeatures and the parent of 188 through 192. ImportXML,
		/// for example, reaches All through Imports and then ImportExportFeatures.
		/// </summary>
		[Feature( FeatureId.ImportExportFeatures )]
		Imports = 187,
		[Feature( FeatureId.Imports )]
		ImportMicrosoftProject = 188,
		[Feature( FeatureId.Imports )]
		ImportSubcontractorData = 189,
		[Feature( FeatureId.Imports )]
		ImportInterdivisionalData = 190,
		[Feature( FeatureId.Imports )]
		ImportXML = 191,
		[Feature( FeatureId.Imports )]
		ImportASCII = 192,

		/// <summary>
		/// Exports mirrors Imports. It is a child of ImportExportFeatures and the parent of 194
		/// through 202.
		/// </summary>
		[Feature( FeatureId.ImportExportFeatures )]
		Exports = 193,
		[Feature( FeatureId.Exports )]
		ExportProposal = 194,
		[Feature( FeatureId.Exports )]
		ExportExcelSpreadsheet = 195,
		[Feature( FeatureId.Exports )]
		ExportMicrosoftProject = 196,
		[Feature( FeatureId.Exports )]
		ExportSubcontractorData = 197,
		[Feature( FeatureId.Exports )]
		ExportInterdivisionalData = 198,
		[Feature( FeatureId.Exports )]
		ExportXML = 199,
		[Feature( FeatureId.Exports )]
		ExportPrepareForGovernment = 200,
		[Feature( FeatureId.Exports )]
		ExportPrepareForContractor = 201,
		[Feature( FeatureId.Exports )]
		ExportASCII = 202,

		/// <summary>
		/// All report members, 203 through 331, name ReportsFeatures directly, so that branch of
		/// the tree is a single flat level with no nested parents. Groupings that the names
		/// suggest, such as report designer or comparison reports, are not expressed in the
		/// attributes.
		/// </summary>
		[Feature( FeatureId.ReportsFeatures )]
		ReportSelectionGrid = 203,
		[Feature( FeatureId.ReportsFeatures)]
		ReportDesignerNew = 204,
		[Feature( FeatureId.ReportsFeatures)]
		ReportDesignerEdit = 205,
		[Feature( FeatureId.ReportsFeatures)]
		ReportDesignerImport = 206,
		[Feature( FeatureId.ReportsFeatures)]
		ReportDesignerExport = 207,

		[Feature( FeatureId.ReportsFeatures )]
		ReportResourceTables = 208,
		[Feature( FeatureId.ReportsFeatures )]
		ReportCustomReports = 209,
		[Feature( FeatureId.ReportsFeatures )]
		ReportFavoriteMenuEditor = 210,
		[Feature( FeatureId.ReportsFeatures )]
		ReportBatch = 211,
		[Feature( FeatureId.ReportsFeatures )]
		ReportExportFullPricing = 212,

		[Feature( FeatureId.ReportsFeatures )]
		ReportAccountingCalendar = 213,
		[Feature( FeatureId.ReportsFeatures )]
		ReportActivityDetail = 214,
		[Feature( FeatureId.ReportsFeatures )]
		ReportAdHocCostBreakdown = 215,
		[Feature( FeatureId.ReportsFeatures )]
		ReportAlgorithm = 216,
		[Feature( FeatureId.ReportsFeatures )]
		ReportAnnualCostBreakdown = 217,
		[Feature( FeatureId.ReportsFeatures )]
		ReportAnnualCostSummary = 218,
		[Feature( FeatureId.ReportsFeatures )]
		ReportAssemblyLibrary = 219,
		[Feature( FeatureId.ReportsFeatures )]
		ReportAudit = 220,
		[Feature( FeatureId.ReportsFeatures )]
		ReportBidCostWorksheet = 221,
		[Feature( FeatureId.ReportsFeatures )]
		ReportBillOfMaterials = 222,
		[Feature( FeatureId.ReportsFeatures )]
		ReportIndirectPoolLibrary = 223,
		[Feature( FeatureId.ReportsFeatures )]
		ReportIndirectRate = 224,
		[Feature( FeatureId.ReportsFeatures )]
		ReportCERData = 225,
		[Feature( FeatureId.ReportsFeatures )]
		ReportDetailCERDataSummary = 226,
		[Feature( FeatureId.ReportsFeatures )]
		ReportCERFactor = 227,
		[Feature( FeatureId.ReportsFeatures )]
		ReportCERFactorLibrary = 228,
		[Feature( FeatureId.ReportsFeatures )]
		ReportCER = 229,
		[Feature( FeatureId.ReportsFeatures )]
		ReportCERLibrary = 230,
		[Feature( FeatureId.ReportsFeatures )]
		ReportChangeLog = 231,
		[Feature( FeatureId.ReportsFeatures )]
		ReportComparisonAdHoc = 232,

		/// <summary>
		/// The comparison reports here, 233 through 245, have the same parent as every other
		/// report. A member's name gives it no separate branch.
		/// </summary>
		[Feature( FeatureId.ReportsFeatures )]
		ReportComparisonAnnualCostBreakdown = 233,
		[Feature( FeatureId.ReportsFeatures )]
		ReportComparisonAnnualCostSummary = 234,
		[Feature( FeatureId.ReportsFeatures )]
		ReportComparisonDetailCostBreakdown = 235,
		[Feature( FeatureId.ReportsFeatures )]
		ReportComparisonDetailPhaseCostBreakdown = 236,
		[Feature( FeatureId.ReportsFeatures )]
		ReportComparisonElementMatrix = 237,
		[Feature( FeatureId.ReportsFeatures )]
		ReportComparisonMonthlyCostBreakdown = 238,
		[Feature( FeatureId.ReportsFeatures )]
		ReportComparisonProjectDetail = 239,
		[Feature( FeatureId.ReportsFeatures )]
		ReportComparisonProjectRate = 240,
		[Feature( FeatureId.ReportsFeatures )]
		ReportComparisonProjectSummary = 241,
		[Feature( FeatureId.ReportsFeatures )]
		ReportComparisonProjectLog = 242,
		[Feature( FeatureId.ReportsFeatures )]
		ReportComparisonQuarterlyCostBreakdown = 243,
		[Feature(FeatureId.ReportsFeatures)]
		ReportComparisonResourceElementMatrix = 244,
		[Feature( FeatureId.ReportsFeatures )]
		ReportComparisonSummaryCostBreakdown = 245,
		
		[Feature( FeatureId.ReportsFeatures )]
		ReportCompositeRate = 246,
		[Feature( FeatureId.ReportsFeatures )]
		ReportDDForm1547 = 247,
		[Feature( FeatureId.ReportsFeatures )]
		ReportDDForm1861 = 248,
		[Feature( FeatureId.ReportsFeatures )]
		ReportDDForm1921 = 249,
		[Feature( FeatureId.ReportsFeatures )]
		ReportDetailCostBreakdown = 250,
		[Feature( FeatureId.ReportsFeatures )]
		ReportDetailPhaseCostBreakdown = 251,
		[Feature( FeatureId.ReportsFeatures )]
		ReportDetailGroupTravel = 252,
		[Feature( FeatureId.ReportsFeatures )]
		ReportDetailRatesAndFactors = 253,
		[Feature( FeatureId.ReportsFeatures )]
		ReportDetailResourceRateSummary = 254,
		[Feature( FeatureId.ReportsFeatures )]
		ReportDetailTravel = 255,
		[Feature( FeatureId.ReportsFeatures )]
		ReportDetailUnitCostBreakdown = 256,
		[Feature( FeatureId.ReportsFeatures )]
		ReportDirectRate = 257,
		[Feature( FeatureId.ReportsFeatures )]
		ReportElementMatrix = 258,
		[Feature( FeatureId.ReportsFeatures )]
		ReportElementsOfCost = 259,
		[Feature( FeatureId.ReportsFeatures )]
		ReportMultiProposalSummary = 260,
		[Feature( FeatureId.ReportsFeatures )]
		ReportTaskDetail = 261,
		[Feature( FeatureId.ReportsFeatures )]
		ReportMaterialDetail = 262,
		[Feature( FeatureId.ReportsFeatures )]
		ReportExchangeRate = 263,
		[Feature( FeatureId.ReportsFeatures )]
		ReportFiscalYearSummary = 264,
		[Feature( FeatureId.ReportsFeatures )]
		ReportGroupProfile = 265,
		[Feature( FeatureId.ReportsFeatures )]
		ReportLineItemSummary = 266,
		[Feature( FeatureId.ReportsFeatures )]
		ReportLockedProposalRights = 267,
		[Feature( FeatureId.ReportsFeatures )]
		ReportMaterialAdHoc = 268,
		[Feature( FeatureId.ReportsFeatures )]
		ReportMaterialCostAdHoc = 269,
		[Feature( FeatureId.ReportsFeatures )]
		ReportMaterialCosts = 270,
		[Feature( FeatureId.ReportsFeatures )]
		ReportMonthlyCostBreakdown = 271,
		[Feature( FeatureId.ReportsFeatures )]
		ReportMonthlyResourceSpread = 272,
		[Feature( FeatureId.ReportsFeatures )]
		ReportPartLibrary = 273,
		[Feature( FeatureId.ReportsFeatures )]
		ReportProposalCoverSheet = 274,
		[Feature( FeatureId.ReportsFeatures )]
		ReportProposalLog = 275,
		[Feature( FeatureId.ReportsFeatures )]
		ReportProposalRate = 276,
		[Feature( FeatureId.ReportsFeatures )]
		ReportProposalUpdateDelta = 277,
		[Feature( FeatureId.ReportsFeatures )]
		ReportQuarterlyCostBreakdown = 278,
		[Feature(FeatureId.ReportsFeatures)]
		ReportRateBand = 279,
		[Feature(FeatureId.ReportsFeatures)]
		ReportRateBandLibrary = 280,
		[Feature( FeatureId.ReportsFeatures )]
		ReportRateBuildUp = 281,
		[Feature( FeatureId.ReportsFeatures )]
		ReportDirectRateBuildUp = 282,
		[Feature( FeatureId.ReportsFeatures )]
		ReportResourceAllocations = 283,
		[Feature( FeatureId.ReportsFeatures )]
		ReportResourceClassLibrary = 284,
		[Feature( FeatureId.ReportsFeatures )]
		ReportResourceCostBreakdown = 285,
		[Feature( FeatureId.ReportsFeatures )]
		ReportResourceCurrencyMatrix = 286,
		[Feature( FeatureId.ReportsFeatures )]
		ReportResourceElementMatrix = 287,
		[Feature( FeatureId.ReportsFeatures )]
		ReportResourceLibrary = 288,
		[Feature( FeatureId.ReportsFeatures )]
		ReportResourceSet = 289,
		[Feature( FeatureId.ReportsFeatures )]
		ReportResourceSetLibrary = 290,
		[Feature( FeatureId.ReportsFeatures )]
		ReportResourceSummary = 291,
		[Feature( FeatureId.ReportsFeatures )]
		ReportRoleRights = 292,
		[Feature( FeatureId.ReportsFeatures )]
		ReportScheduledRate = 293,
		[Feature( FeatureId.ReportsFeatures )]
		ReportScheduledRateSummary = 294,
		[Feature( FeatureId.ReportsFeatures )]
		ReportSectionB = 295,
		[Feature( FeatureId.ReportsFeatures )]
		ReportSpreadCurveLibrary = 296,
		[Feature( FeatureId.ReportsFeatures )]
		ReportSummaryAdHoc = 297,
		[Feature( FeatureId.ReportsFeatures )]
		ReportSummaryBidCostWorksheet = 298,
		[Feature( FeatureId.ReportsFeatures )]
		ReportSummaryCostBreakdown = 299,
		[Feature( FeatureId.ReportsFeatures )]
		ReportSummaryElementDetail = 300,
		[Feature( FeatureId.ReportsFeatures )]
		ReportSummaryEquivalentHeadDistribution = 301,
		[Feature( FeatureId.ReportsFeatures )]
		ReportSummaryTravel = 302,
		[Feature( FeatureId.ReportsFeatures )]
		ReportTMBuildUp = 303,
		[Feature( FeatureId.ReportsFeatures )]
		ReportTaskCostSummary = 304,
		[Feature( FeatureId.ReportsFeatures )]
		ReportTaskText = 305,
		[Feature( FeatureId.ReportsFeatures )]
		ReportTaskTextLibrary = 306,
		[Feature( FeatureId.ReportsFeatures )]
		ReportTerminationLiability = 307,
		[Feature( FeatureId.ReportsFeatures )]
		ReportTimephasedTask = 308,
		[Feature( FeatureId.ReportsFeatures )]
		ReportTitleTable = 309,
		[Feature( FeatureId.ReportsFeatures )]
		ReportTravelDistributionMatrix = 310,
		[Feature( FeatureId.ReportsFeatures )]
		ReportTravelLibrary = 311,
		[Feature( FeatureId.ReportsFeatures )]
		ReportTravelRate = 312,
		[Feature( FeatureId.ReportsFeatures )]
		ReportUnitCostBreakdown = 313,
		[Feature( FeatureId.ReportsFeatures )]
		ReportUserProfile = 314,
		[Feature( FeatureId.ReportsFeatures )]
		ReportWorkflowLog = 315,
		[Feature( FeatureId.ReportsFeatures )]
		ReportWorkflowRoles = 316,
		[Feature( FeatureId.ReportsFeatures )]
		ReportTaskWorkflowStatus = 317,
		[Feature( FeatureId.ReportsFeatures )]
		ReportFolderRights = 318,
		[Feature( FeatureId.ReportsFeatures )]
		ReportWorkScheduleLibrary = 319,
		[Feature( FeatureId.ReportsFeatures )]
		ReportRateCard = 320,
		[Feature( FeatureId.ReportsFeatures )]
		ReportWorkSchedule = 321,
		[Feature( FeatureId.ReportsFeatures )]
		ReportThreePointDetailCostBreakdown = 322,
		[Feature( FeatureId.ReportsFeatures )]
		ReportCurrencyBreakdown = 323,
		[Feature( FeatureId.ReportsFeatures )]
		ReportProposalCERFactors = 324,
		/// <summary>
		/// These comparison entries, 325 to 327 and 329 below, are numbered after 324 rather than
		/// next to 232 through 245. Any selection by numeric range would miss part of the
		/// comparison set, so select by member instead.
		/// </summary>
		[Feature( FeatureId.ReportsFeatures )]
		ReportComparisonProposalRate = 325,
		[Feature( FeatureId.ReportsFeatures )]
		ReportComparisonDirectRate = 326,
		[Feature( FeatureId.ReportsFeatures )]
		ReportComparisonIndirectRate = 327,
		[Feature( FeatureId.ReportsFeatures )]
		ReportDOEForm4620 = 328,
		[Feature( FeatureId.ReportsFeatures )]
		ReportComparisonProjectCostBreakdown = 329,
		[Feature( FeatureId.ReportsFeatures )]
		ReportFWPForm = 330,
		/// <summary>
		/// ReportBatchTableOfContents, at 331, is the highest report value. The next free number,
		/// 333, comes after Projects.
		/// </summary>
		[Feature( FeatureId.ReportsFeatures )]
		ReportBatchTableOfContents = 331,

		/// <summary>
		/// Projects has the highest value in the dense range and is the only child of
		/// ProjectFeatures. Giving the next member 333 keeps the values from 0 upward free of gaps,
		/// and stays well below All at 1000.
		/// </summary>
		[Feature( FeatureId.ProjectFeatures )]
		Projects = 332
	}
}
