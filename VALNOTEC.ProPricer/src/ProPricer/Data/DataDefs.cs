/*
 * Defines the enumerations and constant holders the data layer uses for passwords, permissions,
 * rates, resources, selection criteria, summaries, tasks, travel, text handling, tracking and
 * workflow. Most enums are stored as Byte; PermissionInfoType, ProposalAccessRequestType,
 * ResourceGroupBaseLevelType, TransactionState and WorkflowAllowedActions use Int32. Most carry
 * [Serializable], and binary-serialized enums keep the member's number, so renumbering a member
 * changes how stored values read back. Flags enums combine by bitwise OR; the rest hold a single
 * value each.
 */
using System;
using VALNOTEC.ProPricer.General;
using VALNOTEC.ProPricer.Data.Core;

namespace VALNOTEC.ProPricer.Data {
	/// <summary>
	/// PlainText is 0, so an unset or default PasswordType reads as PlainText.
	/// </summary>
	[Serializable]
	[EnumTextProvider(typeof(DataEnumDisplay))]
	public enum PasswordType: Byte {
		PlainText = 0,
		Rfc2898   = 1,
	}

	public enum PermissionInfoType: Int32 {
		/// <summary>
		/// Standard is declared below with this same value 0, so Enum.ToString and Enum.GetName may
		/// return either name for a value of 0.
		/// </summary>
		Role           = 0,
		LockedProposal = 1,
		/// <summary>The role permissions, as the security items name them.</summary>
		Standard       = Role,
	}

	[Serializable]
	[EnumTextProvider(typeof(DataEnumDisplay))]
	public enum ProfitType: Byte {
		/// <summary>
		/// Undefined is 0, the value any unset ProfitType field holds.
		/// </summary>
		Undefined = 0,
		Cost      = 1,
		Sell      = 2,
	}

	[Serializable]
	public enum ProposalAccessRequestType: Int32 {
		/// <summary>
		/// ExclusiveAccess is 0, so a default ProposalAccessRequestType holds it.
		/// </summary>
		ExclusiveAccess     = 0,
		OpenProposal        = 1,
		OpenProposalLibrary = 2,
	}

	[Serializable]
	[Flags]
	public enum RangeBounds: Byte {
		/// <summary>
		/// Each end has its own bit. Inclusive is IncludeMin | IncludeMax (1 | 2 = 3) and Exclusive
		/// sets neither, so (bounds &amp; IncludeMin) != 0 is true for IncludeMin and Inclusive and
		/// false for the other two.
		/// </summary>
		Exclusive  = 0,
		IncludeMin = 1,
		IncludeMax = 2,
		Inclusive  = 3,
	}

	[Serializable]
	[EnumTextProvider(typeof(DataEnumDisplay))]
	public enum RateCardElementType: Byte {
		Undefined     = 0,
		Resource      = 1,
		LaborCategory = 2,
	}

	[Serializable]
	[EnumTextProvider(typeof(DataEnumDisplay))]
	public enum RateModifierAction: Byte {
		/// <summary>
		/// Numbering starts at 1, so default(RateModifierAction), which is 0, matches no member.
		/// </summary>
		Multiply = 1,
		Add      = 2,
	}

	[Serializable]
	[EnumTextProvider(typeof(DataEnumDisplay))]
	public enum RateType: Byte {
		Undefined = 0,
		Hours     = 1,
		Units     = 2,
		Cost      = 3,
	}

	[Serializable]
	[EnumTextProvider(typeof(DataEnumDisplay))]
	public enum ReportType: Byte {
		Regular = 0,
		Batch   = 1,
	}

	public static class ResourceAllocationBaseLevel {
		/// <summary>
		/// Three negative int constants from -3 to -1, with Hours lowest and DirectCost highest.
		/// </summary>
		public const int Hours          = -3;
		public const int HoursUnitsCost = -2;
		public const int DirectCost     = -1;
	}

	[EnumTextProvider(typeof(DataEnumDisplay))]
	public enum ResourceAllocationMethod: Byte {
		/// <summary>
		/// Starts at 1, so 0 names no method.
		/// </summary>
		MonthToMonth = 1,
		MonthToTotal = 2,
	}

	[Serializable]
	[EnumTextProvider(typeof(DataEnumDisplay))]
	public enum ResourceAllocationPosition: Byte {
		BeforeGroups = 1,
		AfterGroups  = 2,
	}

	[Serializable]
	[EnumTextProvider(typeof(DataEnumDisplay))]
	public enum ResourceAmountType: Byte {
		Units           = 0,
		EquivalentHeads = 1,
	}

	[EnumTextProvider(typeof(DataEnumDisplay))]
	public enum ResourceAssignmentSourceType: Byte {
		Undefined          = 0,
		Direct             = 1,
		Travel             = 2,
		Material           = 3,
		Group              = 4,
		Formula            = 5,
		ResourceSet        = 6,
		Activity           = 7,
		ResourceAllocation = 8,
	}

	[Serializable]
	[EnumTextProvider(typeof(DataEnumDisplay))]
	public enum ResourceFieldDataType: Byte {
		Undefined = 0,
		Text      = 1,
		Number    = 2,
	}

	[Serializable]
	[EnumTextProvider(typeof(DataEnumDisplay))]
	public enum ResourceGroupBaseFilterAction: Byte {
		Include = 0,
		Exclude = 1,
	}

	[Serializable]
	[EnumTextProvider(typeof(DataEnumDisplay))]
	public enum ResourceGroupBaseFilterItemType: Byte {
		Undefined     = 0,
		Resource      = 1,
		ResourceType  = 2,
		ResourceClass = 3,
	}

	public static class ResourceGroupBaseLevelCode {
		/// <summary>
		/// Holds string codes for Units, EquivalentHeads and DirectCost only, the same three names
		/// that ResourceGroupBaseLevelType numbers 1–3.
		/// </summary>
		public const string Units           = "HR";
		public const string EquivalentHeads = "EH";
		public const string DirectCost      = "DD";
	}

	public enum ResourceGroupBaseLevelType: Int32 {
		/// <summary>
		/// Undefined is 0 and the rest run 1–4, Units through BurdenCost.
		/// </summary>
		Undefined       = 0,
		Units           = 1,
		EquivalentHeads = 2,
		DirectCost      = 3,
		BurdenCost      = 4,
	}

	public enum ResourceInfoMapFieldType: Byte {
		Undefined = 0,
		Resource  = 1,
		Field     = 2,
	}

	[Serializable]
	[EnumTextProvider(typeof(DataEnumDisplay))]
	public enum ResourceSetElementType: Byte {
		Undefined   = 0,
		Resource    = 1,
		ResourceSet = 2,
	}

	[Serializable]
	[EnumTextProvider(typeof(DataEnumDisplay))]
	public enum ResourceType: Byte {
		Undefined       = 0,
		Labor           = 1,
		Material        = 2,
		Subcontractor   = 3,
		Other           = 4,
		Travel          = 5,
		Interdivisional = 6,
	}

	[Serializable]
	[Flags]
	public enum ScheduledRateOverrideFlags: Byte {
		/// <summary>
		/// Description uses bit 1, as TravelRateOverrideFlags.Description does, and Discount uses
		/// bit 2, so an override with both flags stores 3.
		/// </summary>
		None        = 0,
		Description = 1,
		Discount    = 2,
	}

	[Serializable]
	[EnumTextProvider(typeof(DataEnumDisplay))]
	public enum SectionBInfoContractType: Byte {
		/// <summary>
		/// Cost is 0, so a default SectionBInfoContractType reads as Cost.
		/// </summary>
		Cost = 0,
		FFP  = 1,
		CPFF = 2,
	}

	[Serializable]
	[EnumTextProvider(typeof(DataEnumDisplay))]
	public enum SelectionCriteriaComparatorType: Byte {
		/// <summary>
		/// Equal is 0 and therefore the default comparator.
		/// </summary>
		Equal          = 0,
		NotEqual       = 1,
		GreaterThan    = 2,
		GreaterOrEqual = 3,
		LessThan       = 4,
		LessOrEqual    = 5,
		Contains       = 6,
		MatchPattern   = 7,
		InList         = 8,
		NotInList      = 9,
	}

	[Serializable]
	[EnumTextProvider(typeof(DataEnumDisplay))]
	public enum SelectionCriteriaFunctionType: Byte {
		Value       = 0,
		DaysSince   = 1,
		MonthsSince = 2,
		YearsSince  = 3,
		Year        = 4,
	}

	[Serializable]
	[EnumTextProvider(typeof(DataEnumDisplay))]
	public enum SelectionCriteriaLogicalOperator: Byte {
		None = 0,
		And  = 1,
		Or   = 2,
	}

	[Serializable]
	public enum SelectionFieldCategory: Byte {
		Standard     = 0,
		Material     = 1,
		Resource     = 2,
		Summary      = 3,
		CostSource   = 4,
		Vendor       = 5,
		ProposalText = 6,
	}

	[Serializable]
	[EnumTextProvider(typeof(DataEnumDisplay))]
	public enum SelectionFieldDataType: byte {
		/// <summary>
		/// None is 0. Date (8) and DateTime (10) are distinct members, with Enum (9) between them.
		/// </summary>
		None     = 0,
		Text     = 1,
		Boolean  = 2,
		Byte     = 3,
		Int16    = 4,
		Int32    = 5,
		Int64    = 6,
		Double   = 7,
		Date     = 8,
		Enum     = 9,
		DateTime = 10,
	}

	[Serializable]
	[EnumTextProvider(typeof(DataEnumDisplay))]
	public enum SortDirection: Byte {
		None       = 0,
		Ascending  = 1,
		Descending = 2,
	}

	[Serializable]
	[EnumTextProvider(typeof(DataEnumDisplay))]
	public enum SourceType: byte {
		System = 0,
		User   = 1,
	}

	[Serializable]
	[EnumTextProvider(typeof(DataEnumDisplay))]
	public enum SpreadMethod: Byte {
		/// <summary>
		/// None is 0 and the default; the four methods take 1–4.
		/// </summary>
		None         = 0,
		RepeatingAvg = 1,
		LoadingCurve = 2,
		WeightedAvg  = 3,
		Load         = 4,
	}

	[Serializable]
	[EnumTextProvider(typeof(DataEnumDisplay))]
	public enum SummaryFieldDataType: Byte {
		Undefined = 0,
		Text      = 1,
		Number    = 2,
		Date      = 3,
		List      = 4,
	}

	[Serializable]
	[Flags]
	public enum SummaryFieldOption: Byte {
		/// <summary>
		/// AddToList and PromptToAdd use the same bits (1, 2) as ValueListOption, so a cast between
		/// the two enums keeps them. Required, Validate and NumericSort (4, 8, 16) have no
		/// ValueListOption counterpart.
		/// </summary>
		None        = 0,
		AddToList   = 1,
		PromptToAdd = 2,
		Required    = 4,
		Validate    = 8,
		NumericSort = 16,
	}

	[Serializable]
	[EnumTextProvider(typeof(DataEnumDisplay))]
	public enum SummaryFieldSortType: Byte {
		None       = 0,
		Alphabetic = 1,
		Numeric    = 2,
	}

	public enum SummaryFieldValueType: Byte {
		Empty         = 0,
		Title         = 1,
		StandardValue = 2,
		Text          = 3,
		Number        = 4,
		Date          = 5,
	}

	[Serializable]
	public enum TaskLinkLagType: Byte {
		/// <summary>
		/// Each value is unit × 4, plus 2 for Elapsed, plus 1 for Estimated. The units are Minutes
		/// 0, Hours 1, Days 2, Weeks 3, Months 4 and Percents 5. For example, ElapsedDaysEstimated
		/// is 2 × 4 + 2 + 1 = 11, and value &amp; 3 isolates the elapsed and estimated bits.
		/// </summary>
		Minutes                  = 0,
		MinutesEstimated         = 1,
		ElapsedMinutes           = 2,
		ElapsedMinutesEstimated  = 3,
		Hours                    = 4,
		HoursEstimated           = 5,
		ElapsedHours             = 6,
		ElapsedHoursEstimated    = 7,
		Days                     = 8,
		DaysEstimated            = 9,
		ElapsedDays              = 10,
		ElapsedDaysEstimated     = 11,
		Weeks                    = 12,
		WeeksEstimated           = 13,
		ElapsedWeeks             = 14,
		ElapsedWeeksEstimated    = 15,
		Months                   = 16,
		MonthsEstimated          = 17,
		ElapsedMonths            = 18,
		ElapsedMonthsEstimated   = 19,
		Percents                 = 20,
		PercentsEstimated        = 21,
		ElapsedPercents          = 22,
		ElapsedPercentsEstimated = 23,
	}

	[Serializable]
	[EnumTextProvider(typeof(DataEnumDisplay))]
	public enum TaskLinkType: Byte {
		/// <summary>
		/// Numbered alphabetically, so FinishToFinish (0), not FinishToStart, is the default value.
		/// </summary>
		FinishToFinish = 0,
		FinishToStart  = 1,
		StartToFinish  = 2,
		StartToStart   = 3,
	}

	[Serializable]
	[EnumTextProvider(typeof(DataEnumDisplay))]
	public enum TaskTextCategory: Byte {
		SOW = 1,
		BOE = 2,
	}

	[Serializable]
	public enum TaskTextType: Byte {
		/// <summary>
		/// Empty is 0 and the default.
		/// </summary>
		Empty    = 0,
		Value    = 1,
		Template = 2,
	}

	[Serializable]
	[EnumTextProvider(typeof(DataEnumDisplay))]
	public enum TaskType: Byte {
		Regular = 0,
		Summary = 1,
		Unbillable = 2,
	}

	[Serializable]
	[EnumTextProvider(typeof(DataEnumDisplay))]
	public enum TextCase: Byte {
		None  = 0,
		Upper = 1,
		Lower = 2,
	}

	[Serializable]
	[EnumTextProvider(typeof(DataEnumDisplay))]
	public enum TextFormatType: Byte {
		Plain = 0,
		Rich  = 1,
	}

	[Serializable]
	[EnumTextProvider(typeof(DataEnumDisplay))]
	public enum TextTrimming: Byte {
		/// <summary>
		/// Both equals Start | End (1 | 2 = 3) numerically, though the enum is not marked [Flags].
		/// </summary>
		None  = 0,
		Start = 1,
		End   = 2,
		Both  = 3,
	}

	[Serializable]
	[EnumTextProvider(typeof(DataEnumDisplay))]
	public enum ThreePointEstimateFilterItemType: Byte {
		Undefined     = 0,
		Resource      = 1,
		ResourceType  = 2,
		ResourceClass = 3,
	}

	[Serializable]
	[EnumTextProvider(typeof(DataEnumDisplay))]
	public enum TimeUnit: Byte {
		Undefined = 0,
		/// <summary>
		/// None is declared as an alias of Undefined, so both names mean 0 and ToString may return
		/// either.
		/// </summary>
		None      = Undefined,
		Year      = 1,
		Quarter   = 2,
		Month     = 3,
		Day       = 4,
	}

	[Serializable]
	[EnumTextProvider(typeof(DataEnumDisplay))]
	public enum TrackingStatus: Byte {
		/// <summary>
		/// Starts at 1, so default(TrackingStatus) matches no member.
		/// </summary>
		InProcess  = 1,
		Win        = 2,
		Loss       = 3,
		Study      = 4,
		Pending    = 5,
		Cancelled  = 6,
		Superceded = 7,
		Planned    = 8,
		NoBid      = 9,
		Other      = 10,
		Submitted  = 11,
	}

	public enum TransactionState: Int32 {
		/// <summary>
		/// Starts at 1, so default(TransactionState) matches no member.
		/// </summary>
		Pending   = 1,
		Aborted   = 2,
		Committed = 3,
	}

	[Serializable]
	[EnumTextProvider(typeof(DataEnumDisplay))]
	public enum TravelExpenseQtyFormula: Byte {
		/// <summary>
		/// Zero is 0 and the default. RentalCar (5) is the one value with no TravelMiscQtyFormula
		/// counterpart.
		/// </summary>
		Zero                         = 0,
		PeopleDays                   = 1,
		One                          = 2,
		People                       = 3,
		Days                         = 4,
		RentalCar                    = 5,
		PeopleDaysExceptLast         = 6,
		FirstAndLastDays             = 7,
		DaysExceptFirstAndLast       = 8,
		PeopleFirstAndLastDays       = 9,
		PeopleDaysExceptFirstAndLast = 10,
	}

	[Serializable]
	[EnumTextProvider(typeof(DataEnumDisplay))]
	public enum TravelExpenseType: Byte {
		Airfare       = 1,
		PerDiem       = 2,
		RentalCar     = 3,
		Mileage       = 4,
		Hotel         = 5,
		Miscellaneous = 6,
		UserDefined   = 7,
	}

	[Serializable]
	[EnumTextProvider(typeof(DataEnumDisplay))]
	public enum TravelMiscQtyFormula: Byte {
		/// <summary>
		/// The numbers match TravelExpenseQtyFormula member for member, with PeopleMultiplyDays at
		/// 1 in the PeopleDays slot. Because 5 is unassigned, casting
		/// TravelExpenseQtyFormula.RentalCar here yields an unnamed value.
		/// </summary>
		Zero                         = 0,
		PeopleMultiplyDays           = 1,
		One                          = 2,
		People                       = 3,
		Days                         = 4,
		PeopleDaysExceptLast         = 6,
		FirstAndLastDays             = 7,
		DaysExceptFirstAndLast       = 8,
		PeopleFirstAndLastDays       = 9,
		PeopleDaysExceptFirstAndLast = 10,
	}

	[Serializable]
	[Flags]
	public enum TravelRateOverrideFlags: Byte {
		/// <summary>
		/// Apart from None, only Description (bit 1) exists; it matches
		/// ScheduledRateOverrideFlags.Description.
		/// </summary>
		None        = 0,
		Description = 1,
	}

	[Serializable]
	public enum TravelRateType: Byte {
		/// <summary>
		/// Rate is 0, so the default value selects Rate; Rate2 and Rate3 are 1 and 2.
		/// </summary>
		Rate  = 0,
		Rate2 = 1,
		Rate3 = 2,
	}

	[Serializable]
	[Flags]
	public enum ValueListOption: Byte {
		None        = 0,
		AddToList   = 1,
		PromptToAdd = 2,
	}

	[Serializable]
	[EnumTextProvider(typeof(DataEnumDisplay))]
	public enum VendorStatus: Byte {
		/// <summary>
		/// Starts at 1, so default(VendorStatus) is 0 and matches no member.
		/// </summary>
		Unknown     = 1,
		Disapproved = 2,
		Approved    = 3,
	}

	[Serializable]
	[EnumTextProvider(typeof(DataEnumDisplay))]
	public enum WorkflowAction: Byte {
		/// <summary>
		/// Advance is 0 and the default action.
		/// </summary>
		Advance       = 0,
		Reject        = 1,
		ActionRequest = 2,
		ActionDone    = 3,
		Lock          = 4,
		Unlock        = 5,
		Override      = 6,
	}

	[Serializable]
	[Flags]
	[EnumTextProvider(typeof(DataEnumDisplay))]
	public enum WorkflowAllowedActions: Int32 {
		/// <summary>
		/// Each flag equals 1 shifted left by the matching WorkflowAction value. For example, Lock
		/// is action 4 and flag 1 &lt;&lt; 4 = 16. All = 127 sets all seven bits.
		/// </summary>
		None          = 0,
		Advance       = 1,
		Reject        = 2,
		ActionRequest = 4,
		ActionDone    = 8,
		Lock          = 16,
		Unlock        = 32,
		Override      = 64,
		All           = 127,
	}

	[Serializable]
	[EnumTextProvider(typeof(DataEnumDisplay))]
	public enum WorkflowBreakStatus: Byte {
		None            = 0,
		ActionRequested = 1,
		Locked          = 2,
	}

	[Serializable]
	public enum WorkflowStepType: Byte {
		/// <summary>
		/// Open is 0 and the default. UserDefined (1) sits between Open and Complete (2).
		/// </summary>
		Open        = 0,
		UserDefined = 1,
		Complete    = 2,
	}
}
