/*
 * Holds a proposal's header state in one buffer: identity and ownership, period and timescale,
 * currency, report and text settings, travel and three-point-estimate options, and references to
 * library rate tables, calendar, rule set and spread curve. InitializeDefaults fills a new buffer
 * from workspace defaults, system settings, report defaults and the library's current tables.
 * UpdateContent and PushContent move state to and from a ProposalData transfer object in two
 * blocks, each gated by its own data flag. The Master block carries scalar fields plus a settings
 * payload built with ProposalSettingsData; the Master1 block carries library table ids. The curve
 * is kept as a stored id and a resolved object, which UpdateCurveReference brings back into line.
 */
namespace VALNOTEC.ProPricer.Model.Core.DataBuffers
{

using System;
using System.Linq;
using System.ServiceModel;
using VALNOTEC.Core;
using VALNOTEC.ProPricer.Model.General;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Data.Core.DTO;

public sealed partial class ProposalDataBuffer : BOStandardDataBuffer, IFolderItemDataBuffer, IAccessTagTargetDataBuffer
{
//- Fields -------------------------------------------------------------------

internal string Version;

/// <summary>
/// Backing field for ProposalOwner; OnClearTargetReferences reads and nulls it directly, and
/// ActualOwner falls back to creator when it is null.
/// </summary>
internal User? proposalOwner;
internal User? creator;
internal DateTime CreationDate;
internal DateTime? LockDate;
internal string? Number;
internal string? Manager;
internal string? BusinessUnit;
internal string? RFQ;
internal string? ProposalGrouping;
internal string? ProposalQuantity;

/// <summary>
/// Unit of Period; UpdateContent sets it before building Period, because the period content is read
/// using this unit.
/// </summary>
internal TimeUnit PeriodUnit;
internal TimePeriod Period;
internal TimeFrame DueDate;
/// <summary>
/// Packs both a period type and a time unit: TimescaledPeriodType and Timescale read them back, and
/// PushContent stores the two halves in separate places.
/// </summary>
internal PeriodUnit TimescaledPeriodUnit;
internal byte FiscalYearStart;
internal FiscalYearDefinition FiscalYearDefinition;
internal byte ResourceDecimals;
internal double? AccountingHoursPerMonth;
internal ContractType ContractType;
internal ProfitType ProfitType;
internal double? GlobalProfitFactor;

/// <summary>
/// When loaded from ProposalData, each base date becomes a time frame with a year unit.
/// </summary>
internal TimeFrame? ExchangeRateBaseDate;
internal TimeFrame? DirectRateBaseDate;
internal TimeFrame? BurdenRateBaseDate;
internal TimeFrame? ScheduledRateBaseDate;
internal TimeFrame? EscalationRateBaseDate;

/// <summary>
/// Four report header slots; InitializeDefaults copies into the existing slots one by one, and
/// UpdateContent passes this array to the settings object to be filled.
/// </summary>
internal string[] RptHeadLines = new string[4];
internal string[] RptCompHeadLines = new string[4];
internal bool EnableProcessLog;
internal bool EnableProcessLogCopy;

Currency? currency;
internal bool UseMultiCurrency;
internal bool UseBidCurrency;
Currency? bidCurrency;
internal BidCurrencyLevel BidCurrencyLevel;

IResourceRateTable? directRateTable;
BandRateTable? bandRateTable;
BurdenRateTable? burdenRateTable;
ScheduledRateTable? scheduledRateTable;
internal double? ScheduledRateDiscount;
internal byte? ScheduledRateDecimals;
FactorRateTable? factorRateTable;
ExchangeRateTable? exchangeRateTable;
TravelRateTable? travelRateTable;
WorkScheduleTable? workScheduleTable;
CerTable? cerTable;
ResourceSetTable? resourceSetTable;

IResourceRateTable? tpeBestCaseDirectRateTable;
BandRateTable? tpeBestCaseBandRateTable;
BurdenRateTable? tpeBestCaseBurdenRateTable;

IResourceRateTable? tpeWorstCaseDirectRateTable;
BandRateTable? tpeWorstCaseBandRateTable;
BurdenRateTable? tpeWorstCaseBurdenRateTable;

MaterialCostRuleSet? materialCostRuleSet;
internal double? AwardProbability;
internal double? TargetPrice;

internal string? TaskIdLabel;
internal NameType TaskIdType;
internal SummaryFieldSortType TaskIdSortType;
internal byte TaskIdMaxLength;
internal NameType ResourceIdType;

internal string? RptFooter;
/// <summary>
/// Sized to 20 by InitializeDefaults, where slots whose default text field is disabled stay null;
/// UpdateContent replaces the whole array with the one from settings.
/// </summary>
internal string[]? TextFields;

AccountingCalendar? calendar;

internal bool ApplyPSA;
internal byte PeoplePerCar;
internal TravelMiscQtyFormula MiscQtyFormula;
internal double PerDiemSingleDay;
internal double PerDiemFirstDay;
internal double PerDiemLastDay;
internal bool AutoProtectTripEdits;

internal bool EnableActivities;
internal bool ActivitiesLimitToLabor;

internal FormulaDifferenceValidation FormulaDifferenceValidation;

internal bool ApplyAutogroups;
internal bool ApplyTaskSecurity;
internal bool ApplyResourceAllocations;

internal bool EnableWorkflow;
internal bool EnableWorkflowNotifications;

internal TrackingStatus TrackingStatus;

internal bool BurdenCapPerHead;

internal bool EnableThreePointEstimate;
internal double BestCaseFactor;
internal double WorstCaseFactor;

internal LaborResDisplay LaborResDisplay;

/// <summary>
/// Stored curve id, kept apart from the resolved curve field. A null here means no curve, which
/// PushContent saves as IgnoreDefaultCurve. It survives UnloadContent, so UpdateCurveReference can
/// resolve the curve again later.
/// </summary>
EntityId? CurveId;
Curve? curve;
//==============================================================================

internal AccessTagSet AccessTagSet;

//==============================================================================

internal override string OwnerTitle => Proposal.GetTitle(Name, Version);

//==============================================================================

public Folder? ParentFolder { get; set; }

internal User? ProposalOwner
{
	get => proposalOwner;
	set => SetReferenceField(ref proposalOwner, value);
}

/// <summary>
/// Falls back to the creator when no explicit proposal owner is set; null only when both are null.
/// </summary>
internal User? ActualOwner => proposalOwner ?? creator;

internal User? Creator
{
	get => creator;
	set => SetReferenceField(ref creator, value);
}

internal PeriodType TimescaledPeriodType => TimescaledPeriodUnit.Type();

internal TimeUnit Timescale => TimescaledPeriodUnit.Unit();

/// <summary>
/// Builds a new TimescaleInfo on each read from the packed period unit and the fiscal-year
/// settings.
/// </summary>
internal TimescaleInfo TimescaleInfo => new TimescaleInfo(TimescaledPeriodUnit,
	FiscalYearStart, FiscalYearDefinition);

internal Currency? Currency
{
	get => currency;
	set => SetReferenceField(ref currency, value);
}

internal Currency? BidCurrency
{
	get => bidCurrency;
	set => SetReferenceField(ref bidCurrency, value);
}

internal IResourceRateTable? DirectRateTable
{
	get => directRateTable;
	set => SetReferenceField(ref directRateTable, value);
}

internal BandRateTable? BandRateTable
{
	get => bandRateTable;
	set => SetReferenceField(ref bandRateTable, value);
}

internal BurdenRateTable? BurdenRateTable
{
	get => burdenRateTable;
	set => SetReferenceField(ref burdenRateTable, value);
}

internal ScheduledRateTable? ScheduledRateTable
{
	get => scheduledRateTable;
	set => SetReferenceField(ref scheduledRateTable, value);
}

internal FactorRateTable? FactorRateTable
{
	get => factorRateTable;
	set => SetReferenceField(ref factorRateTable, value);
}

internal ExchangeRateTable? ExchangeRateTable
{
	get => exchangeRateTable;
	set => SetReferenceField(ref exchangeRateTable, value);
}

internal TravelRateTable? TravelRateTable
{
	get => travelRateTable;
	set => SetReferenceField(ref travelRateTable, value);
}

internal WorkScheduleTable? WorkScheduleTable
{
	get => workScheduleTable;
	set => SetReferenceField(ref workScheduleTable, value);
}

internal CerTable? CerTable
{
	get => cerTable;
	set => SetReferenceField(ref cerTable, value);
}

internal ResourceSetTable? ResourceSetTable
{
	get => resourceSetTable;
	set => SetReferenceField(ref resourceSetTable, value);
}

internal IResourceRateTable? TPEBestCaseDirectRateTable
{
	get => tpeBestCaseDirectRateTable;
	set => SetReferenceField(ref tpeBestCaseDirectRateTable, value);
}

internal BandRateTable? TPEBestCaseBandRateTable
{
	get => tpeBestCaseBandRateTable;
	set => SetReferenceField(ref tpeBestCaseBandRateTable, value);
}

internal BurdenRateTable? TPEBestCaseBurdenRateTable
{
	get => tpeBestCaseBurdenRateTable;
	set => SetReferenceField(ref tpeBestCaseBurdenRateTable, value);
}

internal IResourceRateTable? TPEWorstCaseDirectRateTable
{
	get => tpeWorstCaseDirectRateTable;
	set => SetReferenceField(ref tpeWorstCaseDirectRateTable, value);
}

internal BandRateTable? TPEWorstCaseBandRateTable
{
	get => tpeWorstCaseBandRateTable;
	set => SetReferenceField(ref tpeWorstCaseBandRateTable, value);
}

internal BurdenRateTable? TPEWorstCaseBurdenRateTable
{
	get => tpeWorstCaseBurdenRateTable;
	set => SetReferenceField(ref tpeWorstCaseBurdenRateTable, value);
}

internal MaterialCostRuleSet? MaterialCostRuleSet
{
	get => materialCostRuleSet;
	set => SetReferenceField(ref materialCostRuleSet, value);
}

internal AccountingCalendar? Calendar
{
	get => calendar;
	set => SetReferenceField(ref calendar, value);
}

internal Curve? Curve
{
	get => curve;
	// Routed through SetCurve so CurveId always follows the assigned curve.
	set => SetCurve(value);
}

void SetCurve(Curve? value)
{
	// Stores the id before the reference, so a null curve leaves CurveId null as well.
	CurveId = value?.Id;
	SetCurveReference(value);
}

//==============================================================================

ref AccessTagSet IAccessTagTargetDataBuffer.AccessTagSet => ref AccessTagSet;

//- Methods ------------------------------------------------------------------

private ProposalDataBuffer(): base() {}

//==============================================================================

protected override void InitializeClone()
{
	// The base step runs first. Because the three arrays are reference types, each is then
	// reassigned from CloneHelper.CloneArray rather than left as the same array object held by the
	// source buffer.
	base.InitializeClone();
	RptHeadLines = CloneHelper.CloneArray(RptHeadLines);
	RptCompHeadLines = CloneHelper.CloneArray(RptCompHeadLines);
	TextFields = CloneHelper.CloneArray(TextFields);
}

//==============================================================================

internal void InitializeDefaults()
{
	// CreationDate must already be set before this call: it dates the description, the start and
	// end of the period and the due date. The period therefore begins as a one-month-unit span
	// that starts and ends at creation.
	var now = CreationDate;

	var defaults = Defaults;
	var ss = this.SystemSettings;
	var rd = this.ReportDefaults;

	// Needs Owner and its ParentCollection to be in place, because GenerateDefaultName searches
	// that collection for a free name.
	Name = GenerateDefaultName();
	Version = "0";
	Description = MiscTexts.CreatedOn + now.ToString("d");
	Manager = this.Owner.Parent.CurrentUser.Name;

	PeriodUnit = TimeUnit.Month;
	Period = new TimePeriod(PeriodUnit, start: now, end: now);
	// The due date defaults to the creation day, as a day-unit time frame.
	DueDate = now.ToTimeFrame(TimeUnit.Day);
	// The contractor data model gets a yearly timescale; every other model is monthly.
	TimescaledPeriodUnit = DataModel.Type switch
	{
		DataModelType.Contractor   => VALNOTEC.ProPricer.Data.PeriodUnit.Year,
		_                          => VALNOTEC.ProPricer.Data.PeriodUnit.Month
	};
	FiscalYearStart = ss.FiscalStartMonth;
	FiscalYearDefinition = ss.FiscalYearDefinition;

	ContractType = defaults.ContractType;
	ProfitType = defaults.ProfitType;

	// The currency is set before the exchange rate table, because the check just below tests the
	// table against this currency.
	this.Currency = this.Workspace.GlobalLibrary.Currency;
	this.DirectRateTable = this.Library.ResourceRateTables.DirectRateTables.Current;
	this.ScheduledRateTable = this.Library.ScheduledRateTables.Current;
	this.FactorRateTable = this.Library.FactorRateTables.Current;
	this.ExchangeRateTable = this.Library.ExchangeRateTables.Current;
	// Drops the library's current exchange rate table if it cannot serve the proposal currency,
	// leaving no exchange rate table rather than a mismatched one.
	if( this.ExchangeRateTable != null && !this.ExchangeRateTable.Supports(this.Currency) )
		this.ExchangeRateTable = null;
	this.TravelRateTable = this.Library.TravelRateTables.Current;
	this.CerTable = defaults.CerTable;

	ResourceDecimals = defaults.ResourceDecimals;

	Calendar = ss.AccountingCalendar;
	AccountingHoursPerMonth = ss.AccountingHoursPerMonth;
	BurdenCapPerHead = false;

	TaskIdLabel = defaults.TaskIdLabel;
	TaskIdType = defaults.TaskIdType;
	TaskIdMaxLength = defaults.TaskIdMaxLength;
	TaskIdSortType = defaults.TaskIdSortType;
	ResourceIdType = defaults.ResourceIdType;

	// Copies element by element into the existing four-slot array, so rd.RptHeadLines must hold at
	// least RptHeadLines.Length entries.
	for (int i = 0; i < RptHeadLines.Length; i++)
		RptHeadLines[i] = rd.RptHeadLines[i];
	RptCompHeadLines = rd.RptCompHeadLines;
	RptFooter = rd.RptFooter;

	// pfd must hold at least 20 entries; only enabled entries copy their value, and the rest stay
	// null.
	var pfd = defaults.TextFields;
	TextFields = new string[20];
	for (int i = 0; i < 20; i++)
		if (pfd[i].Enabled)
			TextFields[i] = pfd[i].Value;

	// Travel defaults share one routine with later resets; ApplyPSA is not among the fields it
	// sets.
	ResetTravelSettings();

	ScheduledRateDecimals = defaults.ScheduledRateDecimals;

	EnableActivities = defaults.EnableActivities;
	ActivitiesLimitToLabor = defaults.ActivitiesLimitToLabor;

	FormulaDifferenceValidation = defaults.FormulaDifferenceValidation;

	ApplyTaskSecurity = defaults.ApplyTaskSecurity;

	TrackingStatus = TrackingStatus.InProcess;

	EnableThreePointEstimate = defaults.EnableThreePointEstimate;
	BestCaseFactor = defaults.TPEBestCaseFactor;
	WorstCaseFactor = defaults.TPEWorstCaseFactor;

	EnableProcessLog = defaults.EnableProcessLog;
	EnableProcessLogCopy = defaults.EnableProcessLogCopy;
	LaborResDisplay = defaults.LaborResDisplay;
	// Assigned through the Curve property, so CurveId is set as well.
	Curve = defaults.Curve;
	MaterialCostRuleSet = defaults.MaterialCostRuleSet;
}

/// <summary>
/// Reloads the six trip-related fields from the current workspace ProposalDefaults and leaves
/// ApplyPSA untouched.
/// </summary>
internal void ResetTravelSettings()
{
	var defaults = Defaults;
	AutoProtectTripEdits = defaults.AutoProtectTripEdits;
	PeoplePerCar = defaults.PeoplePerCar;
	MiscQtyFormula = defaults.MiscQtyFormula;
	PerDiemSingleDay = defaults.PerDiemSingleDay;
	PerDiemFirstDay = defaults.PerDiemFirstDay;
	PerDiemLastDay = defaults.PerDiemLastDay;
}

//==============================================================================

internal void UnloadContent()
{
	// Table references are released only when the Master1 block is loaded. The flag is cleared
	// first so the buffer no longer reports that block as loaded. The curve reference is cleared
	// in every case, but CurveId is kept.
	if (dataFlags[CoreDataFlags.Master1])
	{
		dataFlags[CoreDataFlags.Master1] = false;
		DirectRateTable = null;
		BandRateTable = null;
		BurdenRateTable = null;
		ScheduledRateTable = null;
		FactorRateTable = null;
		ExchangeRateTable = null;
		TravelRateTable = null;
		WorkScheduleTable = null;
		CerTable = null;
		ResourceSetTable = null;
		TPEBestCaseDirectRateTable = null;
		TPEBestCaseBurdenRateTable = null;
		TPEBestCaseBandRateTable = null;
		TPEWorstCaseDirectRateTable = null;
		TPEWorstCaseBurdenRateTable = null;
		TPEWorstCaseBandRateTable = null;
		Calendar = null;
		MaterialCostRuleSet = null;
	}
	ClearCurveReference();
}

//==============================================================================

internal void UpdateContent(ProposalData source)
{
	// The two-argument overload handles the shared part first; the two flag-gated blocks below add
	// the proposal-specific fields.
	UpdateContent(this, source);

	if (source.dataFlags[CoreDataFlags.Master])
	{
		// Parses the source's settings payload; several fields below come from it rather than from
		// direct properties of source.
		var settings = new ProposalSettingsData(source.Settings);

		Version = source.Version;
		// A null folder id means the proposal sits in no folder; otherwise the id is resolved
		// against the global library's folders.
		ParentFolder = source.FolderId == null
			? null
			: this.Workspace.GlobalLibrary.Folders.Resolve((EntityId) source.FolderId!);
		ProposalOwner = source.OwnerId == null
			? null
			: this.Workspace.Users.Resolve((EntityId) source.OwnerId!);
		// The lock date is converted to local time on load, while PushContent writes CreationDate
		// out as universal time.
		LockDate = source.LockDate?.ToLocalTime();
		// CurrencyId is not checked for null here, unlike the bid currency id; it is always
		// resolved.
		this.Currency = this.Workspace.Currencies.Resolve(source.CurrencyId);
		TrackingStatus = source.TrackingStatus;
		Number = source.Number;
		Manager = source.Manager;
		BusinessUnit = source.BusinessUnit;
		RFQ = source.RFQ;

		PeriodUnit = settings.PeriodUnit;
		// Depends on PeriodUnit having been assigned on the line above.
		Period = source.Period.GetContent(PeriodUnit);
		DueDate = (TimeFrame) source.DueDate;
		// Rebuilds the packed period unit from two parts: the time unit stored on source and the
		// period type stored in settings. PushContent splits it the same way.
		TimescaledPeriodUnit = source.Timescale.ToPeriodUnit(settings.TimescaledPeriodType);
		FiscalYearStart = source.FiscalYearStart;
		FiscalYearDefinition = settings.FiscalYearDefinition;
		ResourceDecimals = source.ResourceDecimals;
		AccountingHoursPerMonth = source.AccountingHoursPerMonth;
		ContractType = source.ContractType;
		ProfitType = source.ProfitType;
		GlobalProfitFactor = source.GlobalProfitFactor;

		ExchangeRateBaseDate = source.ExchangeRateBaseDate.ToTimeFrame(TimeUnit.Year);
		DirectRateBaseDate = source.DirectRateBaseDate.ToTimeFrame(TimeUnit.Year);
		BurdenRateBaseDate = source.BurdenRateBaseDate.ToTimeFrame(TimeUnit.Year);
		ScheduledRateBaseDate = source.ScheduledRateBaseDate.ToTimeFrame(TimeUnit.Year);
		EscalationRateBaseDate = source.EscalationRateBaseDate.ToTimeFrame(TimeUnit.Year);

		UseMultiCurrency = source.UseMultiCurrency;
		UseBidCurrency = source.UseBidCurrency;
		BidCurrency = source.BidCurrencyId == null
			? null
			: this.Workspace.Currencies.Resolve((EntityId) source.BidCurrencyId!);
		BidCurrencyLevel = source.BidCurrencyLevel;
		AwardProbability = source.AwardProbability;
		TargetPrice = source.TargetPrice;

		TaskIdLabel = source.TaskIdLabel;
		TaskIdType = settings.TaskIdType;
		TaskIdSortType = source.TaskIdSortType;
		TaskIdMaxLength = source.TaskIdMaxLength;
		ResourceIdType = settings.ResourceIdType;

		ApplyPSA = source.ApplyPSA;
		PeoplePerCar = source.PeoplePerCar;
		MiscQtyFormula = source.MiscQtyFormula;
		PerDiemFirstDay = source.PerDiemFirstDay;

		EnableActivities = source.EnableActivities;
		ActivitiesLimitToLabor = source.ActivitiesLimitToLabor;

		ApplyAutogroups = settings.ApplyAutogroups;
		ApplyTaskSecurity = settings.ApplyTaskSecurity;
		ApplyResourceAllocations = settings.ApplyResourceAllocations;

		EnableWorkflow = settings.EnableWorkflow;
		EnableWorkflowNotifications = settings.EnableWorkflowNotifications;

		ProposalGrouping = settings.ProposalGrouping;
		ProposalQuantity = settings.ProposalQuantity;
		EnableProcessLog = settings.EnableProcessLog;
		EnableProcessLogCopy = settings.EnableProcessLogCopy;
		LaborResDisplay = settings.LaborResDisplay;

		FormulaDifferenceValidation = settings.FormulaDifferenceValidation;

		PerDiemLastDay = settings.PerDiemLastDay;
		PerDiemSingleDay = settings.PerDiemSingleDay;
		AutoProtectTripEdits = settings.AutoProtectTripEdits;

		ScheduledRateDiscount = settings.ScheduledRateDiscount;
		ScheduledRateDecimals = settings.ScheduledRateDecimals;

		BurdenCapPerHead = settings.BurdenCapPerHead;

		EnableThreePointEstimate = settings.EnableThreePointEstimate;
		BestCaseFactor = settings.BestCaseFactor;
		WorstCaseFactor = settings.WorstCaseFactor;

		// Passes the report defaults along with the four-slot array, which the settings object
		// fills in place.
		settings.GetReportHeaderLines(this.ReportDefaults, RptHeadLines, false);
		// When the settings carry no footer, the workspace report default footer is used.
		RptFooter = settings.ReportFooter ?? this.ReportDefaults.RptFooter;

		TextFields = settings.TextFields;

		// The source id wins when present. When it is absent, the curve is either none
		// (IgnoreDefaultCurve set) or the system default spread curve, whose id may itself be
		// null. Example: no source id and IgnoreDefaultCurve false gives the default spread
		// curve's id. This mirrors how PushContent encodes the curve.
		this.CurveId = source.CurveId ?? (settings.IgnoreDefaultCurve ?
			default(EntityId?) : DefaultCurveId);
	}

	// Each table id is resolved against its library collection; a null id clears the matching
	// reference.
	if (source.dataFlags[CoreDataFlags.Master1])
	{
		this.DirectRateTable = source.DirectRateTableId == null
			? null
			: this.Library.ResourceRateTables.Resolve((EntityId) source.DirectRateTableId!);
		this.BandRateTable = source.BandRateTableId == null
			? null
			: this.Library.BandRateTables.Resolve((EntityId) source.BandRateTableId!);
		this.BurdenRateTable = source.BurdenRateTableId == null
			? null
			: this.Library.BurdenRateTables.Resolve((EntityId) source.BurdenRateTableId!);
		this.ScheduledRateTable = source.ScheduledRateTableId == null
			? null
			: this.Library.ScheduledRateTables.Resolve((EntityId) source.ScheduledRateTableId!);
		this.FactorRateTable = source.FactorRateTableId == null
			? null
			: this.Library.FactorRateTables.Resolve((EntityId) source.FactorRateTableId!);
		this.ExchangeRateTable = source.ExchangeRateTableId == null
			? null
			: this.Library.ExchangeRateTables.Resolve((EntityId) source.ExchangeRateTableId!);
		this.TravelRateTable = source.TravelRateTableId == null
			? null
			: this.Library.TravelRateTables.Resolve((EntityId) source.TravelRateTableId!);
		this.WorkScheduleTable = source.WorkScheduleTableId == null
			? null
			: this.Library.WorkScheduleTables.Resolve((EntityId) source.WorkScheduleTableId!);
		this.CerTable = source.CerTableId == null
			? null
			: this.Library.CerTables.Resolve((EntityId) source.CerTableId!);
		this.ResourceSetTable = source.ResourceSetTableId == null
			? null
			: this.Library.ResourceSetTables.Resolve((EntityId) source.ResourceSetTableId!);
		TPEBestCaseDirectRateTable = source.TPEBestCaseDirectRateTableId == null
			? null
			: this.Library.ResourceRateTables.Resolve((EntityId) source.TPEBestCaseDirectRateTableId!);
		TPEBestCaseBandRateTable = source.TPEBestCaseBandRateTableId == null
			? null
			: this.Library.BandRateTables.Resolve((EntityId) source.TPEBestCaseBandRateTableId!);
		TPEBestCaseBurdenRateTable = source.TPEBestCaseBurdenRateTableId == null
			? null
			: this.Library.BurdenRateTables.Resolve((EntityId) source.TPEBestCaseBurdenRateTableId!);
		TPEWorstCaseDirectRateTable = source.TPEWorstCaseDirectRateTableId == null
			? null
			: this.Library.ResourceRateTables.Resolve((EntityId) source.TPEWorstCaseDirectRateTableId!);
		TPEWorstCaseBandRateTable = source.TPEWorstCaseBandRateTableId == null
			? null
			: this.Library.BandRateTables.Resolve((EntityId) source.TPEWorstCaseBandRateTableId!);
		TPEWorstCaseBurdenRateTable = source.TPEWorstCaseBurdenRateTableId == null
			? null
			: this.Library.BurdenRateTables.Resolve((EntityId) source.TPEWorstCaseBurdenRateTableId!);
		Calendar = source.CalendarId == null
			? null
			: this.Library.AccountingCalendars.Resolve((EntityId) source.CalendarId!);
		// Unlike the tables above, the material cost rule set is resolved from the workspace, not
		// the library.
		this.MaterialCostRuleSet = source.MaterialCostRuleSetId == null
			? null
			: this.Workspace.MaterialCostRuleSets.Resolve((EntityId) source.MaterialCostRuleSetId!);
	}

	// Runs even when neither flag is set, so the resolved curve is brought into line with whatever
	// CurveId now holds.
	UpdateCurveReference();
}

//==============================================================================

internal void PushContent(ProposalData target)
{
	// The shared part is written first, then each block is written only if the target requests it
	// through its flags.
	PushContent(this, target);

	if (target.dataFlags[CoreDataFlags.Master])
	{
		// Starts from empty settings; every settings assignment below must come before the
		// serialization at the end of this block.
		var settings = new ProposalSettingsData(null);

		target.Version = Version;
		target.Locked = Owner.Locked;
		// Folder, owner and creator ids are written only when set, so a null here leaves whatever
		// the target already holds.
		if (ParentFolder != null)
			target.FolderId = ParentFolder.Id;
		if (ProposalOwner != null)
			target.OwnerId = ProposalOwner.Id;
		if (Creator != null)
			target.CreatorId = Creator.Id;
		// Creation date is stored as universal time.
		target.CreationDate = CreationDate.ToUniversalTime();

		// Reads Id without a null check, so a currency must be set before pushing.
		target.CurrencyId = this.Currency.Id;
		target.TrackingStatus = TrackingStatus;
		target.Number = Number;
		target.Manager = Manager;
		target.BusinessUnit = BusinessUnit;
		target.RFQ = RFQ;

		settings.PeriodUnit = PeriodUnit;
		target.Period.SetContent(Period);
		target.DueDate = (DateTime) DueDate;
		// The packed period unit is split into its time unit, kept on target, and its period type,
		// kept in settings.
		target.Timescale = Timescale;
		settings.TimescaledPeriodType = TimescaledPeriodType;
		target.FiscalYearStart = FiscalYearStart;
		settings.FiscalYearDefinition = FiscalYearDefinition;
		target.ResourceDecimals = ResourceDecimals;
		target.AccountingHoursPerMonth = AccountingHoursPerMonth;
		target.ContractType = ContractType;
		target.ProfitType = ProfitType;
		target.GlobalProfitFactor = GlobalProfitFactor;

		target.ExchangeRateBaseDate = ExchangeRateBaseDate;
		target.DirectRateBaseDate = DirectRateBaseDate;
		target.BurdenRateBaseDate = BurdenRateBaseDate;
		target.ScheduledRateBaseDate = ScheduledRateBaseDate;
		target.EscalationRateBaseDate = EscalationRateBaseDate;

		target.UseMultiCurrency = UseMultiCurrency;
		target.UseBidCurrency = UseBidCurrency;
		if (BidCurrency != null)
			target.BidCurrencyId = BidCurrency.Id;
		target.BidCurrencyLevel = BidCurrencyLevel;
		target.AwardProbability = AwardProbability;
		target.TargetPrice = TargetPrice;

		target.TaskIdLabel = TaskIdLabel;
		settings.TaskIdType = TaskIdType;
		target.TaskIdSortType = TaskIdSortType;
		target.TaskIdMaxLength = TaskIdMaxLength;
		settings.ResourceIdType = ResourceIdType;

		target.PeoplePerCar = PeoplePerCar;
		target.ApplyPSA = ApplyPSA;
		target.MiscQtyFormula = MiscQtyFormula;
		target.PerDiemFirstDay = PerDiemFirstDay;

		target.EnableActivities = EnableActivities;
		target.ActivitiesLimitToLabor = ActivitiesLimitToLabor;

		settings.ApplyAutogroups = ApplyAutogroups;
		settings.ApplyTaskSecurity = ApplyTaskSecurity;
		settings.ApplyResourceAllocations = ApplyResourceAllocations;

		settings.EnableWorkflow = EnableWorkflow;
		settings.EnableWorkflowNotifications = EnableWorkflowNotifications;

		settings.ProposalGrouping = ProposalGrouping;
		settings.ProposalQuantity = ProposalQuantity;
		settings.EnableProcessLog = EnableProcessLog;
		settings.EnableProcessLogCopy = EnableProcessLogCopy;
		settings.LaborResDisplay = LaborResDisplay;
		settings.FormulaDifferenceValidation = FormulaDifferenceValidation;

		settings.PerDiemLastDay = PerDiemLastDay;
		settings.PerDiemSingleDay = PerDiemSingleDay;
		settings.AutoProtectTripEdits = AutoProtectTripEdits;

		settings.ScheduledRateDiscount = ScheduledRateDiscount;
		settings.ScheduledRateDecimals = ScheduledRateDecimals;

		settings.BurdenCapPerHead = BurdenCapPerHead;

		settings.EnableThreePointEstimate = EnableThreePointEstimate;
		settings.BestCaseFactor = BestCaseFactor;
		settings.WorstCaseFactor = WorstCaseFactor;

		settings.SetReportHeaderLines(this.ReportDefaults, RptHeadLines, false);
		settings.ReportFooter = RptFooter;

		settings.TextFields = TextFields;

		// Encodes the curve in three cases. No curve sets IgnoreDefaultCurve. A curve equal to the
		// default spread curve writes nothing, so a later load falls back to the default. Any
		// other curve writes its id. Example: CurveId equal to DefaultCurveId leaves
		// target.CurveId untouched and the flag false.
		if (!CurveId.HasValue)
			settings.IgnoreDefaultCurve = true;
		else if (CurveId != DefaultCurveId)
			target.CurveId = CurveId;

		// Serializes the settings built above into the target's settings payload, so it must
		// follow every settings assignment.
		target.Settings = settings.ToXml();
	}

	if (target.dataFlags[CoreDataFlags.Master1])
	{
		// The main tables are written only when set, leaving the target value otherwise; the six
		// TPE ids below are always assigned, including nulls.
		if (this.DirectRateTable != null)
			target.DirectRateTableId = this.DirectRateTable.Id;
		if (this.BandRateTable != null)
			target.BandRateTableId = this.BandRateTable.Id;
		if (this.BurdenRateTable != null)
			target.BurdenRateTableId = this.BurdenRateTable.Id;
		if (this.ScheduledRateTable != null)
			target.ScheduledRateTableId = this.ScheduledRateTable.Id;
		if (this.FactorRateTable != null)
			target.FactorRateTableId = this.FactorRateTable.Id;
		if (this.ExchangeRateTable != null)
			target.ExchangeRateTableId = this.ExchangeRateTable.Id;
		if (this.TravelRateTable != null)
			target.TravelRateTableId = this.TravelRateTable.Id;
		if (this.WorkScheduleTable != null)
			target.WorkScheduleTableId = this.WorkScheduleTable.Id;
		if (this.CerTable != null)
			target.CerTableId = this.CerTable.Id;
		if (this.ResourceSetTable != null)
			target.ResourceSetTableId = this.ResourceSetTable.Id;
		target.TPEBestCaseDirectRateTableId = TPEBestCaseDirectRateTable?.Id;
		target.TPEBestCaseBandRateTableId = TPEBestCaseBandRateTable?.Id;
		target.TPEBestCaseBurdenRateTableId = TPEBestCaseBurdenRateTable?.Id;
		target.TPEWorstCaseDirectRateTableId = TPEWorstCaseDirectRateTable?.Id;
		target.TPEWorstCaseBandRateTableId = TPEWorstCaseBandRateTable?.Id;
		target.TPEWorstCaseBurdenRateTableId = TPEWorstCaseBurdenRateTable?.Id;
		if (Calendar != null)
			target.CalendarId = Calendar.Id;
		if (this.MaterialCostRuleSet != null)
			target.MaterialCostRuleSetId = this.MaterialCostRuleSet.Id;
	}
}
//==============================================================================

internal bool InfoDataEquals(ProposalDataBuffer other)
{
	// Compares only the Master1 table references, using ==. Both unloaded counts as equal, while
	// one loaded and one not counts as different. Scalar fields, currencies and the curve are not
	// compared.
	if (dataFlags[CoreDataFlags.Master1] != other.dataFlags[CoreDataFlags.Master1])
		return false;

	if (!dataFlags[CoreDataFlags.Master1])
		return true;

	return
		DirectRateTable == other.DirectRateTable &&
		BandRateTable == other.BandRateTable &&
		BurdenRateTable == other.BurdenRateTable &&
		ScheduledRateTable == other.ScheduledRateTable &&
		FactorRateTable == other.FactorRateTable &&
		ExchangeRateTable == other.ExchangeRateTable &&
		TravelRateTable == other.TravelRateTable &&
		WorkScheduleTable == other.WorkScheduleTable &&
		CerTable == other.CerTable &&
		ResourceSetTable == other.ResourceSetTable &&
		Calendar == other.Calendar &&
		TPEBestCaseDirectRateTable == other.TPEBestCaseDirectRateTable &&
		TPEBestCaseBandRateTable == other.TPEBestCaseBandRateTable &&
		TPEBestCaseBurdenRateTable == other.TPEBestCaseBurdenRateTable &&
		TPEWorstCaseDirectRateTable == other.TPEWorstCaseDirectRateTable &&
		TPEWorstCaseBandRateTable == other.TPEWorstCaseBandRateTable &&
		TPEWorstCaseBurdenRateTable == other.TPEWorstCaseBurdenRateTable &&
		MaterialCostRuleSet == other.MaterialCostRuleSet;
}

//==============================================================================
// Default Name Generating
//==============================================================================

string GenerateDefaultName()
{
	// Index refresh runs first so the name lookup below sees the collection's current contents.
	var owner = this.Owner;
	owner.EditManager.UpdateIndexes(owner.ParentCollection);
	// Candidates are the upper-cased proposal description text followed by a counter starting at
	// 1. Example: if the text plus 1 and the text plus 2 are taken, the text plus 3 is returned.
	// The loop ends at the first name with no match.
	var defaultName = BODescription.Proposal.Value.ToUpper();
	var i = 1;
	for(;;)
	{
		var candidateName = defaultName + i.ToString();
		if (!owner.ParentCollection.FindAllInternal(candidateName).Any())
			return candidateName;
		++i;
	}
}

//==============================================================================

internal Proposal Owner => base.Owner as Proposal;

Library Library => this.Owner.Library;

Workspace Workspace => this.Owner.ParentWorkspace;

SystemSettings SystemSettings => this.Workspace.SystemSettings;

ProposalDefaults Defaults => this.Workspace.ProposalDefaults;

ReportDefaults ReportDefaults => this.Workspace.ReportDefaults;

/// <summary>
/// Default band and burden tables come from the direct rate table. Each Actual property prefers the
/// explicitly set table and falls back to that default; either may be null when there is no direct
/// rate table.
/// </summary>
internal BandRateTable? DefaultBandRateTable => this.DirectRateTable?.GetBandRateTable();
internal BandRateTable? ActualBandRateTable => this.BandRateTable ?? DefaultBandRateTable;

internal BurdenRateTable? DefaultBurdenRateTable => this.DirectRateTable?.BurdenRateTable;
internal BurdenRateTable? ActualBurdenRateTable => this.BurdenRateTable ?? DefaultBurdenRateTable;
/// <summary>
/// Null whenever no burden table can be derived.
/// </summary>
internal Algorithm? Algorithm => ActualBurdenRateTable?.Algorithm;

internal BurdenRateTable? TPEBestCaseDefaultBurdenRateTable =>
	TPEBestCaseDirectRateTable?.BurdenRateTable;
internal BurdenRateTable? TPEBestCaseActualBurdenRateTable =>
	TPEBestCaseBurdenRateTable ?? TPEBestCaseDefaultBurdenRateTable;
/// <summary>
/// Three-level fallback: explicit best-case burden table, then the best-case direct table's burden
/// table, then the main actual burden table.
/// </summary>
internal BurdenRateTable? TPEBestCaseEffectiveBurdenRateTable =>
	TPEBestCaseActualBurdenRateTable ?? ActualBurdenRateTable;

internal BurdenRateTable? TPEWorstCaseDefaultBurdenRateTable =>
	TPEWorstCaseDirectRateTable?.BurdenRateTable;
internal BurdenRateTable? TPEWorstCaseActualBurdenRateTable =>
	TPEWorstCaseBurdenRateTable ?? TPEWorstCaseDefaultBurdenRateTable;
internal BurdenRateTable? TPEWorstCaseEffectiveBurdenRateTable =>
	TPEWorstCaseActualBurdenRateTable ?? ActualBurdenRateTable;

/// <summary>
/// Derived only from the best-case direct table, so it is null when that table is not set, even if
/// a main direct table exists.
/// </summary>
internal BandRateTable? TPEBestCaseDefaultBandRateTable => TPEBestCaseDirectRateTable?.GetBandRateTable();
internal BandRateTable? TPEBestCaseActualBandRateTable =>
	TPEBestCaseBandRateTable ?? TPEBestCaseDefaultBandRateTable;
internal BandRateTable? TPEBestCaseEffectiveBandRateTable =>
	TPEBestCaseActualBandRateTable ?? ActualBandRateTable;

internal BandRateTable? TPEWorstCaseDefaultBandRateTable => TPEWorstCaseDirectRateTable?.GetBandRateTable();
internal BandRateTable? TPEWorstCaseActualBandRateTable =>
	TPEWorstCaseBandRateTable ?? TPEWorstCaseDefaultBandRateTable;
internal BandRateTable? TPEWorstCaseEffectiveBandRateTable =>
	TPEWorstCaseActualBandRateTable ?? ActualBandRateTable;

/// <summary>
/// The three-point direct table falls back to the main direct table when no case-specific one is
/// set.
/// </summary>
internal IResourceRateTable? TPEBestCaseActualDirectRateTable =>
	TPEBestCaseDirectRateTable ?? this.DirectRateTable;
internal IResourceRateTable? TPEWorstCaseActualDirectRateTable =>
	TPEWorstCaseDirectRateTable ?? this.DirectRateTable;

/// <summary>
/// Unlike the Default band properties above, this derives from the actual direct table. Example: no
/// best-case direct table and a main direct table D gives D's band table here, while
/// TPEBestCaseDefaultBandRateTable is null.
/// </summary>
internal BandRateTable? TPEBestCaseDefaultProviderBandRateTable =>
	TPEBestCaseActualDirectRateTable?.GetBandRateTable();
internal BandRateTable? TPEBestCaseActualProviderBandRateTable =>
	TPEBestCaseBandRateTable ?? TPEBestCaseDefaultProviderBandRateTable;

internal BandRateTable? TPEWorstCaseDefaultProviderBandRateTable =>
	TPEWorstCaseActualDirectRateTable?.GetBandRateTable();
internal BandRateTable? TPEWorstCaseActualProviderBandRateTable =>
	TPEWorstCaseBandRateTable ?? TPEWorstCaseDefaultProviderBandRateTable;

//------------------------------------------------------------------------------

internal override bool AllowDeleteReferenced(BusinessObject target) =>
	creator == target;

//==============================================================================

internal override void OnClearTargetReferences(BusinessObject target)
{
	// Clears a field only when it holds this exact target object, by reference identity, and
	// reports whether it did.
	bool ClearField<T>(ref T? field) where T : class, IBusinessObject
	{
		if (!ReferenceEquals(field, target))
			return false;
		field = null;
		return true;
	}

	// The non-short-circuit | makes both creator and owner get checked and cleared, and it binds
	// tighter than &&. Owner.ContentChanged is raised only if either one matched and the buffer is
	// active.
	if (ClearField(ref creator) | ClearField(ref proposalOwner) && IsActive)
		Owner.ContentChanged();

	// The remaining references are cleared directly on their backing fields, not through the
	// property setters, and raise no content change.
	ClearField(ref directRateTable);
	ClearField(ref bandRateTable);
	ClearField(ref burdenRateTable);
	ClearField(ref scheduledRateTable);
	ClearField(ref factorRateTable);
	ClearField(ref exchangeRateTable);
	ClearField(ref travelRateTable);
	ClearField(ref workScheduleTable);
	ClearField(ref cerTable);
	ClearField(ref resourceSetTable);
	ClearField(ref tpeBestCaseDirectRateTable);
	ClearField(ref tpeBestCaseBandRateTable);
	ClearField(ref tpeBestCaseBurdenRateTable);
	ClearField(ref tpeWorstCaseDirectRateTable);
	ClearField(ref tpeWorstCaseBandRateTable);
	ClearField(ref tpeWorstCaseBurdenRateTable);
	ClearField(ref materialCostRuleSet);
	ClearField(ref calendar);
	// Only the resolved curve is cleared; CurveId keeps its value.
	ClearField(ref curve);
}

//==============================================================================

static EntityId? DefaultCurveId => SystemCurveDefinition.DefaultSpreadCurve?.Id;

//------------------------------------------------------------------------------

void SetCurveReference(Curve? value)
{
	// The single place where the curve field is written, so every curve change goes through
	// SetReferenceField.
	SetReferenceField(ref curve, value);
}

//------------------------------------------------------------------------------

void ClearCurveReference()
{
	SetCurveReference(null);
}

//------------------------------------------------------------------------------

void UpdateCurveReference()
{
	// Acts only when the stored id and the resolved curve's id differ. Example: CurveId set and
	// curve null resolves that id, while CurveId null and curve set clears the curve.
	if (CurveId != curve?.Id)
	{
		// Without a resolvable id or a library able to load content, the curve is cleared rather
		// than left stale.
		if (CurveId != null && Library.CanLoadContent())
			SetCurveReference(Library.Curves.Resolve((EntityId) CurveId!));
		else
			ClearCurveReference();
	}
}

//==============================================================================
} // DataBuffers
}
