using System;
using VALNOTEC.ProPricer.General;
using VALNOTEC.ProPricer.Data.Core;

namespace VALNOTEC.ProPricer.Data {
	[Serializable]
	public enum AlgorithmFormatType: Byte {
		Undefined     = 0,
		PP89          = 1,
		PP92          = 2,
		BurdenFormula = 3,
	}

	[Serializable]
	[EnumTextProvider(typeof(DataEnumDisplay))]
	public enum AutogroupPosition: Byte {
		AfterExistingGroups  = 0,
		BeforeExistingGroups = 1,
	}

	[Serializable]
	[EnumTextProvider(typeof(DataEnumDisplay))]
	public enum AutogroupTaskType: Byte {
		Any        = 0,
		Regular    = 1,
		Summary    = 2,
		Unbillable = 3,
	}

	[Serializable]
	[Flags]
	public enum BandRateOverrideFlags: Byte {
		None        = 0,
		Description = 1,
	}

	[Serializable]
	[EnumTextProvider(typeof(DataEnumDisplay))]
	public enum BandRateTableElementType: Byte {
		Undefined = 0,
		Direct    = 1,
		Composite = 2,
	}

	[Serializable]
	[EnumTextProvider(typeof(DataEnumDisplay))]
	public enum BidCurrencyLevel: Byte {
		DirectCost = 0,
		TotalPrice = 1,
	}

	[Serializable]
	[EnumTextProvider(typeof(DataEnumDisplay))]
	public enum BurdenCostElementType: Byte {
		Undefined     = 0,
		Regular       = 1,
		RegularCapped = 2,
		Subtotal      = 3,
		CostLevel     = 4,
		RateModifier  = 5,
		Composite     = 6,
		Price         = 7,
	}

	[Serializable]
	[Flags]
	public enum BurdenRateOverrideFlags: Byte {
		None        = 0,
		Description = 1,
	}

	[Serializable]
	public enum BurdenValueType: Byte {
		Rate = 0,
		Cost = 1,
	}

	/// <summary>
	/// Stored with every change-log entry, so existing values must keep their numbers.
	/// </summary>
	[Serializable]
	public enum ChangeLogProcess: Int32 {
		Unknown                                     = 0,
		Create                                      = 1,
		Copy                                        = 2,
		Modify                                      = 3,
		Rename                                      = 4,
		Move                                        = 5,
		Delete                                      = 6,
		DeleteArchived                              = 7,
		Lock                                        = 8,
		Unlock                                      = 9,
		AddProjectItem                              = 10,
		RemoveProjectItem                           = 11,
		RestoreGlobal                               = 12,
		RestoreProposal                             = 13,
		ImportXml                                   = 14,
		ImportMSProject                             = 15,
		ImportSubcontractor                         = 16,
		ImportInterdivisional                       = 17,
		ImportAscii_Activities                      = 18,
		ImportAscii_ActivityResources               = 19,
		ImportAscii_AssemblyElements                = 20,
		ImportAscii_AssemblyLibrary                 = 21,
		ImportAscii_BOETextTemplateLibrary          = 22,
		ImportAscii_BandRateDiscrete                = 23,
		ImportAscii_BandRates                       = 24,
		ImportAscii_BurdenRates                     = 25,
		ImportAscii_DirectRateDiscrete              = 26,
		ImportAscii_DirectRateEscalations           = 27,
		ImportAscii_DirectRatesUsingRateBands       = 28,
		ImportAscii_FactorRates                     = 29,
		ImportAscii_LibraryResourceFieldValues      = 30,
		ImportAscii_MaterialDetailCosts             = 31,
		ImportAscii_MaterialDistribution            = 32,
		ImportAscii_PartLibrary                     = 33,
		ImportAscii_ProposalBandRateDiscrete        = 34,
		ImportAscii_ProposalBandRateElement         = 35,
		ImportAscii_ProposalBandRateEscalation      = 36,
		ImportAscii_ProposalBurdenRateElement       = 37,
		ImportAscii_ProposalBurdenRates             = 38,
		ImportAscii_ProposalDirectRateDiscrete      = 39,
		ImportAscii_ProposalDirectRateElement       = 40,
		ImportAscii_ProposalDirectRateEscalation    = 41,
		ImportAscii_ProposalFactorRateElement       = 42,
		ImportAscii_ProposalFactorRates             = 43,
		ImportAscii_ProposalResourceFieldValues     = 44,
		ImportAscii_ProposalScheduledRateDiscrete   = 45,
		ImportAscii_ProposalScheduledRateElement    = 46,
		ImportAscii_ProposalScheduledRateEscalation = 47,
		ImportAscii_ResourceActuals                 = 48,
		ImportAscii_ResourceHoursCost               = 49,
		ImportAscii_SOWTextTemplateLibrary          = 50,
		ImportAscii_ScheduledRateDefinitions        = 51,
		ImportAscii_ScheduledRateDiscrete           = 52,
		ImportAscii_ScheduledRateEscalations        = 53,
		ImportAscii_SummaryFieldValues              = 54,
		ImportAscii_TaskData                        = 55,
		ImportAscii_TaskNotes                       = 56,
		ImportAscii_TaskText                        = 57,
		ImportAscii_TitleTables                     = 58,
		ImportAscii_TravelDetailTrips               = 59,
		ImportAscii_TravelRateDiscrete              = 60,
		ImportAscii_TravelRateEscalations           = 61,
		ImportAscii_TravelRates                     = 62,
		ImportAscii_TripDistribution                = 63,
	}

	/// <summary>
	/// Entity targets carry the model type name; folder targets are "Folder_" plus their folder category.
	/// </summary>
	[Serializable]
	public enum ChangeLogTarget: Int32 {
		Undefined                  = 0,
		Unknown                    = 1,
		Library                    = 2,
		Proposal                   = 3,
		ResourceField              = 4,
		SummaryField               = 5,
		BandRateTable              = 6,
		BurdenRateTable            = 7,
		DirectRateTable            = 8,
		FactorRateTable            = 9,
		ScheduledRateTable         = 10,
		TravelRateTable            = 11,
		Folder_Algorithm           = 12,
		Folder_AssetTable          = 13,
		Folder_BandRateTable       = 14,
		Folder_BurdenRateTable     = 15,
		Folder_CerTable            = 16,
		Folder_CompositeRateTable  = 17,
		Folder_DirectRateTable     = 18,
		Folder_EscalationRateTable = 19,
		Folder_ExchangeRateTable   = 20,
		Folder_FactorRateTable     = 21,
		Folder_Product             = 22,
		Folder_Project             = 23,
		Folder_Proposal            = 24,
		Folder_ResourceSetTable    = 25,
		Folder_ScheduledRateTable  = 26,
		Folder_TitleTable          = 27,
		Folder_TMRateTable         = 28,
		Folder_TravelRateTable     = 29,
		Folder_WorkScheduleTable   = 30,
	}

	[Serializable]
	[EnumTextProvider(typeof(DataEnumDisplay))]
	public enum ContractActionType: Byte {
		Undefined      = 0,
		NewContract    = 1,
		ChangeOrder    = 2,
		LetterContract = 3,
		PriceRevision  = 4,
		UnpricedOrder  = 5,
		Other          = 6,
	}

	[Serializable]
	[EnumTextProvider(typeof(DataEnumDisplay))]
	public enum ContractType: Byte {
		None     = 0,
		CPAF     = 1,
		CPFF     = 2,
		CPIF     = 3,
		CPIF_PI  = 4,
		CS       = 5,
		FCP_RPR  = 6,
		FFP      = 7,
		FFP_LOET = 8,
		FPAF     = 9,
		FPIF     = 10,
		FPIST    = 11,
		FPIST_PI = 12,
		FP_EPA   = 13,
		FP_PPR   = 14,
		IDIQ     = 15,
		LC       = 16,
		MC       = 17,
		OC       = 18,
		TM       = 19,
	}

	/// <summary>
	/// ISO 3166 alpha-3 country codes.
	/// </summary>
	[Serializable]
	[EnumTextProvider(typeof(DataEnumDisplay))]
	public enum CountryCode: Int16 {
		Undefined = 0,
		ABW       = 1,
		AFG       = 2,
		AGO       = 3,
		AIA       = 4,
		ALB       = 5,
		AND       = 6,
		ANT       = 7,
		ARE       = 8,
		ARG       = 9,
		ARM       = 10,
		ASM       = 11,
		ATA       = 12,
		ATF       = 13,
		ATG       = 14,
		AUS       = 15,
		AUT       = 16,
		AZE       = 17,
		BDI       = 18,
		BEL       = 19,
		BEN       = 20,
		BFA       = 21,
		BGD       = 22,
		BGR       = 23,
		BHR       = 24,
		BHS       = 25,
		BIH       = 26,
		BLR       = 27,
		BLZ       = 28,
		BMU       = 29,
		BOL       = 30,
		BRA       = 31,
		BRB       = 32,
		BRN       = 33,
		BTN       = 34,
		BVT       = 35,
		BWA       = 36,
		CAF       = 37,
		CAN       = 38,
		CCK       = 39,
		CHE       = 40,
		CHL       = 41,
		CHN       = 42,
		CIV       = 43,
		CMR       = 44,
		COD       = 45,
		COG       = 46,
		COK       = 47,
		COL       = 48,
		COM       = 49,
		CPV       = 50,
		CRI       = 51,
		CUB       = 52,
		CXR       = 53,
		CYM       = 54,
		CYP       = 55,
		CZE       = 56,
		DEU       = 57,
		DJI       = 58,
		DMA       = 59,
		DNK       = 60,
		DOM       = 61,
		DZA       = 62,
		ECU       = 63,
		EGY       = 64,
		ERI       = 65,
		ESH       = 66,
		ESP       = 67,
		EST       = 68,
		ETH       = 69,
		FIN       = 70,
		FJI       = 71,
		FLK       = 72,
		FRA       = 73,
		FRO       = 74,
		FSM       = 75,
		GAB       = 76,
		GBR       = 77,
		GEO       = 78,
		GHA       = 79,
		GIB       = 80,
		GIN       = 81,
		GLP       = 82,
		GMB       = 83,
		GNB       = 84,
		GNQ       = 85,
		GRC       = 86,
		GRD       = 87,
		GRL       = 88,
		GTM       = 89,
		GUF       = 90,
		GUM       = 91,
		GUY       = 92,
		HKG       = 93,
		HMD       = 94,
		HND       = 95,
		HRV       = 96,
		HTI       = 97,
		HUN       = 98,
		IDN       = 99,
		IND       = 100,
		IOT       = 101,
		IRL       = 102,
		IRN       = 103,
		IRQ       = 104,
		ISL       = 105,
		ISR       = 106,
		ITA       = 107,
		JAM       = 108,
		JOR       = 109,
		JPN       = 110,
		KAZ       = 111,
		KEN       = 112,
		KGZ       = 113,
		KHM       = 114,
		KIR       = 115,
		KNA       = 116,
		KOR       = 117,
		KWT       = 118,
		LAO       = 119,
		LBN       = 120,
		LBR       = 121,
		LBY       = 122,
		LCA       = 123,
		LIE       = 124,
		LKA       = 125,
		LSO       = 126,
		LTU       = 127,
		LUX       = 128,
		LVA       = 129,
		MAC       = 130,
		MAR       = 131,
		MCO       = 132,
		MDA       = 133,
		MDG       = 134,
		MDV       = 135,
		MEX       = 136,
		MHL       = 137,
		MKD       = 138,
		MLI       = 139,
		MLT       = 140,
		MMR       = 141,
		MNG       = 142,
		MNP       = 143,
		MOZ       = 144,
		MRT       = 145,
		MSR       = 146,
		MTQ       = 147,
		MUS       = 148,
		MWI       = 149,
		MYS       = 150,
		MYT       = 151,
		NAM       = 152,
		NCL       = 153,
		NER       = 154,
		NFK       = 155,
		NGA       = 156,
		NIC       = 157,
		NIU       = 158,
		NLD       = 159,
		NOR       = 160,
		NPL       = 161,
		NRU       = 162,
		NZL       = 163,
		OMN       = 164,
		PAK       = 165,
		PAN       = 166,
		PCN       = 167,
		PER       = 168,
		PHL       = 169,
		PLW       = 170,
		PNG       = 171,
		POL       = 172,
		PRI       = 173,
		PRK       = 174,
		PRT       = 175,
		PRY       = 176,
		PSE       = 177,
		PYF       = 178,
		QAT       = 179,
		REU       = 180,
		ROM       = 181,
		RUS       = 182,
		RWA       = 183,
		SAU       = 184,
		SDN       = 185,
		SEN       = 186,
		SGP       = 187,
		SGS       = 188,
		SHN       = 189,
		SJM       = 190,
		SLB       = 191,
		SLE       = 192,
		SLV       = 193,
		SMR       = 194,
		SOM       = 195,
		SPM       = 196,
		STP       = 197,
		SUR       = 198,
		SVK       = 199,
		SVN       = 200,
		SWE       = 201,
		SWZ       = 202,
		SYC       = 203,
		SYR       = 204,
		TCA       = 205,
		TCD       = 206,
		TGO       = 207,
		THA       = 208,
		TJK       = 209,
		TKL       = 210,
		TKM       = 211,
		TMP       = 212,
		TON       = 213,
		TTO       = 214,
		TUN       = 215,
		TUR       = 216,
		TUV       = 217,
		TWN       = 218,
		TZA       = 219,
		UGA       = 220,
		UKR       = 221,
		UMI       = 222,
		URY       = 223,
		USA       = 224,
		UZB       = 225,
		VAT       = 226,
		VCT       = 227,
		VEN       = 228,
		VGB       = 229,
		VIR       = 230,
		VNM       = 231,
		VUT       = 232,
		WLF       = 233,
		WSM       = 234,
		YEM       = 235,
		YUG       = 236,
		ZAF       = 237,
		ZMB       = 238,
		ZWE       = 239,
	}

	[Serializable]
	[EnumTextProvider(typeof(DataEnumDisplay))]
	public enum CurrencyType: Byte {
		User    = 0,
		System  = 1,
		Taxable = 2,
	}

	[Serializable]
	[EnumTextProvider(typeof(DataEnumDisplay))]
	public enum CurveType: Byte {
		System = 0,
		User   = 1,
	}

	[Serializable]
	[EnumTextProvider(typeof(DataEnumDisplay))]
	public enum CustomFieldDataType: Byte {
		Text   = 0,
		Number = 1,
		Date   = 2,
		List   = 3,
	}

	[Serializable]
	[Flags]
	public enum CustomFieldOption: Byte {
		None        = 0,
		AddToList   = 1,
		PromptToAdd = 2,
	}

	[Serializable]
	[EnumTextProvider(typeof(DataEnumDisplay))]
	public enum CustomFieldType: Byte {
		None               = 0,
		Object             = 1,
		Value              = 2,
		Material           = 3,
		MaterialCostSource = 4,
		Vendor             = 5,
	}

	[Serializable]
	public enum CustomFieldValueType: Byte {
		Empty         = 0,
		StandardValue = 1,
		Text          = 2,
		Number        = 3,
		Date          = 4,
	}

	[Serializable]
	public enum DataSelectionCategory: Byte {
		Unknown            = 0,
		Proposal           = 1,
		Task               = 2,
		ResourceAssignment = 3,
		Material           = 4,
	}

	[Serializable]
	[Flags]
	public enum DirectRateOverrideFlags: Byte {
		None        = 0,
		Description = 1,
	}

	[Serializable]
	[EnumTextProvider(typeof(DataEnumDisplay))]
	public enum DirectRateTableType: Byte {
		Direct          = 0,
		Composite       = 1,
		TimeAndMaterial = 2,
	}

	[Serializable]
	[EnumTextProvider(typeof(DataEnumDisplay))]
	public enum DOEForm4620LineItemType: Int32 {
		A1_SeniorPersonnel                      = 0,
		A2_SeniorPersonnel                      = 1,
		A3_SeniorPersonnel                      = 2,
		A4_SeniorPersonnel                      = 3,
		A5_SeniorPersonnel                      = 4,
		A6_SeniorPersonnel_Others               = 5,
		B1_OtherPersonnel_PostDoctoral          = 6,
		B2_OtherPersonnel_OtherProfessional     = 7,
		B3_OtherPersonnel_GraduateStudents      = 8,
		B4_OtherPersonnel_UndergraduateStudents = 9,
		B5_OtherPersonnel_SecretarialClerical   = 10,
		B6_OtherPersonnel_Other                 = 11,
		B7_OtherPersonnel_OtherList             = 12,
		D_Equipment                             = 13,
		E_Travel_Domestic                       = 14,
		E_Travel_Foreign                        = 15,
		F1_TraineeCosts_Stipends                = 16,
		F2_TraineeCosts_Tuition                 = 17,
		F3_TraineeCosts_Travel                  = 18,
		F4_TraineeCosts_Workshops               = 19,
		G1_OtherDirectCosts_Materials           = 20,
		G2_OtherDirectCosts_Publication         = 21,
		G3_OtherDirectCosts_Consultant          = 22,
		G4_OtherDirectCosts_ScientificComputing = 23,
		G5_OtherDirectCosts_Subcontracts        = 24,
		G6_OtherDirectCosts_Other               = 25,
		K_CostSharing                           = 26,
	}

	[Serializable]
	[EnumTextProvider(typeof(DataEnumDisplay))]
	public enum EstimateType: Byte {
		Expected   = 0,
		BestCase   = 1,
		MostLikely = 2,
		WorstCase  = 3,
	}

	[Serializable]
	[EnumTextProvider(typeof(DataEnumDisplay))]
	public enum ExistingFileAction: Byte {
		Skip          = 0,
		Overwrite     = 1,
		CreateNewName = 2,
	}

	[Serializable]
	[Flags]
	public enum FactorRateOverrideFlags: Byte {
		None        = 0,
		Description = 1,
	}

	/// <summary>
	/// Whether a fiscal year is named after the calendar year of its first or of its last month.
	/// </summary>
	[Serializable]
	[EnumTextProvider(typeof(DataEnumDisplay))]
	public enum FiscalYearDefinition: Byte {
		FirstMonth = 0,
		LastMonth  = 1,
	}

	[Serializable]
	[EnumTextProvider(typeof(DataEnumDisplay))]
	public enum FolderCategory: Byte {
		Undefined           = 0,
		Algorithm           = 1,
		AssetTable          = 2,
		BandRateTable       = 3,
		BurdenRateTable     = 4,
		CerTable            = 5,
		CompositeRateTable  = 6,
		DirectRateTable     = 7,
		EscalationRateTable = 8,
		ExchangeRateTable   = 9,
		FactorRateTable     = 10,
		Product             = 11,
		Project             = 12,
		Proposal            = 13,
		ResourceSetTable    = 14,
		ScheduledRateTable  = 15,
		TitleTable          = 16,
		TMRateTable         = 17,
		TravelRateTable     = 18,
		WorkScheduleTable   = 19,
	}

	[Serializable]
	[EnumTextProvider(typeof(DataEnumDisplay))]
	public enum FormulaDifferenceValidation: Byte {
		None     = 0,
		Prompt   = 1,
		Prohibit = 2,
	}

	[Serializable]
	[EnumTextProvider(typeof(DataEnumDisplay))]
	public enum FWPFormLineItemType: Int32 {
		Scientific                  = 0,
		OtherDirect                 = 1,
		EquipmentObligations        = 2,
		OperatingExpenseObligations = 3,
	}

	[Serializable]
	[EnumTextProvider(typeof(DataEnumDisplay))]
	public enum FWPFormProposalFieldType: Byte {
		TextField    = 0,
		Name         = 1,
		FullName     = 2,
		Number       = 3,
		Version      = 4,
		Description  = 5,
		Manager      = 6,
		BusinessUnit = 7,
		CustomerRFQ  = 8,
	}

	[Serializable]
	[EnumTextProvider(typeof(DataEnumDisplay))]
	public enum LaborResDisplay: Byte {
		Undefined  = 0,
		Default    = 1,
		Hours      = 2,
		EquivHeads = 3,
	}

	[Serializable]
	public enum LearningCurveType: Byte {
		None = 0,
		Unit = 1,
	}

	[Serializable]
	[EnumTextProvider(typeof(DataEnumDisplay))]
	public enum LibraryDataArchiveOptions: Byte {
		TablesAndLibrariesUsed = 0,
		FullTablesAndLibraries = 1,
	}

	[Serializable]
	public enum LobCategory: Byte {
		Proposal                = 0,
		TaskNotes               = 1,
		SummaryFieldText        = 2,
		MaterialCostSourceNotes = 3,
		FormulaJustification    = 4,
	}

	[Serializable]
	[EnumTextProvider(typeof(DataEnumDisplay))]
	public enum LocationType: Byte {
		Undefined = 0,
		Domestic  = 1,
		Foreign   = 2,
	}

	[Serializable]
	[EnumTextProvider(typeof(DataEnumDisplay))]
	public enum LoginOptions: Byte {
		Regular    = 0,
		Integrated = 1,
		Windows    = 2,
		AtChoice   = 3,
	}

	[Serializable]
	[EnumTextProvider(typeof(DataEnumDisplay))]
	public enum LoginType: Byte {
		Regular = 0,
		Windows = 1,
	}

	[Serializable]
	public enum LogonType: Byte {
		Regular    = 0,
		Integrated = 1,
		Windows    = 2,
	}

	[Serializable]
	[EnumTextProvider(typeof(DataEnumDisplay))]
	public enum MakeBuy: Byte {
		Make = 0,
		Buy  = 1,
	}

	[Serializable]
	[Flags]
	public enum MaterialAssignmentFlags: Int32 {
		None                 = 0,
		Override             = 1,
		Protected            = 2,
		OvrdTask             = 4,
		OvrdSpread           = 8,
		OvrdYearPercent      = 16,
		ToQtyOvrd            = 32,
		InputModeDistributed = 64,
	}

	[Serializable]
	public enum MaterialAssignmentInputMode: Byte {
		Direct       = 0,
		Distribution = 1,
	}

	[Serializable]
	[Flags]
	public enum MaterialAssociatedCostFlag: Int32 {
		None       = 0,
		LinkQty    = 1,
		LinkSpread = 2,
		Protected  = 4,
	}

	[Serializable]
	[EnumTextProvider(typeof(DataEnumDisplay))]
	public enum MaterialCostRuleNameType: Byte {
		None         = 0,
		Autogenerate = 1,
		Manual       = 2,
	}

	[Serializable]
	[EnumTextProvider(typeof(DataEnumDisplay))]
	public enum MaterialCostSourcePriority: Byte {
		Preferred  = 0,
		MostRecent = 1,
		LeadTime   = 2,
		LowestCost = 3,
	}

	[Serializable]
	[EnumTextProvider(typeof(DataEnumDisplay))]
	public enum MaterialCostSourceQuantityMatch: Byte {
		None             = 0,
		Exact            = 1,
		ExactGreaterThan = 2,
		ExactLessThan    = 3,
		Range            = 4,
	}

	[Serializable]
	[EnumTextProvider(typeof(DataEnumDisplay))]
	public enum MaterialCostSourceStatus: Byte {
		Undefined = 0,
		Current   = 1,
		Expired   = 2,
	}

	[Serializable]
	[EnumTextProvider(typeof(DataEnumDisplay))]
	public enum MaterialCostSourceType: Byte {
		Undefined = 0,
		Quote     = 1,
		PO        = 2,
		Other     = 3,
	}

	[Serializable]
	[EnumTextProvider(typeof(DataEnumDisplay))]
	public enum MaterialType: Byte {
		Undefined = 0,
		Part      = 1,
		Assembly  = 2,
	}

	[Serializable]
	[EnumTextProvider(typeof(DataEnumDisplay))]
	public enum NameType: Byte {
		None       = 0,
		Text       = 1,
		AutoNumber = 2,
	}

	[Serializable]
	[EnumTextProvider(typeof(DataEnumDisplay))]
	public enum NotificationAddressBarType: Byte {
		To  = 0,
		CC  = 1,
		BCC = 2,
	}
}
