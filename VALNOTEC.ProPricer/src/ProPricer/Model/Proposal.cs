/*
 * Holds the proposal's header settings (ownership, dates, timescale and period, fiscal setup,
 * contract and currency options, report text, travel options and the rate tables it uses), mostly
 * as thin wrappers. Most public accessors read and write through a descriptor taken from
 * Proposal.Properties, while the matching Internal members read dataBuffer directly with no
 * descriptor. Public members that compute from the buffer open OpenAccessibleScope first and then
 * delegate to their Internal twin. Several values fall back to the workspace's
 * Parent.SystemSettings when the proposal leaves them unset, and several tables read as null when
 * the matching DataModel.Supports flag is off.
 */
using System;
using System.Windows.Forms;
using Xml = System.Xml.Linq;
using Microsoft.Win32;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.Core;
using Core = VALNOTEC.ProPricer.Model.Core;
using General = VALNOTEC.ProPricer.Model.General;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.Core.EntityModels;
using VALNOTEC.ProPricer.Model.General;
using VALNOTEC.ProPricer.Model.Operations;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Data.Core.DTO;

namespace VALNOTEC.ProPricer.Model
{
	public sealed partial class Proposal :
		NamedEntity<Workspace, ProposalCollection, Proposal, ProposalData, ProposalDataBuffer, BOEditContext<ProposalDataBuffer>>.BMObject,
		IComponentContext, IFolderItem,	ITimescaleProvider, ITimescaledPeriodProvider, ITimescaledConstrainingPeriodProvider, IConstrainingPeriodProvider, IAccountingHoursProvider, ICurrencyProvider,
		IFlexShiftTarget, IAccessTagTarget
	{
		/// <summary>
		/// Passes name and version to MiscTexts.NameVersionFormat in that order, so the format's
		/// first placeholder takes the name and the second the version.
		/// </summary>
		internal static string GetTitle(string name, string version)
		{
			return string.Format(MiscTexts.NameVersionFormat, name, version);
		}

		// Container Management

		public Folder ParentFolder
		{
			// Unlike the other properties, this uses ParentFolderProperty directly rather than
			// going through Proposal.Properties.
			get { return ParentFolderProperty.GetDescriptor().GetValue(this); }
			set { ParentFolderProperty.GetDescriptor().SetValue(this, value); }
		}
		/// <summary>
		/// Explicit IFolderItem implementation that returns FolderCategory.Proposal for every
		/// instance, so folder code files proposals under that category whatever the folder holds.
		/// </summary>
		FolderCategory IFolderItem.ParentFolderType =>
			FolderCategory.Proposal;

		// Ownership

		public User Owner
		{
			// Getting and setting go through the property descriptor; OwnerInternal below reads
			// dataBuffer.ProposalOwner directly instead.
			get { return Proposal.Properties.OwnerProperty.GetDescriptor().GetValue(this); }
			set { Proposal.Properties.OwnerProperty.GetDescriptor().SetValue(this, value); }
		}
		internal User OwnerInternal =>
			dataBuffer.ProposalOwner;

		/// <summary>
		/// Read-only, and it uses GetActualPropertyValue(...).Value instead of the GetValue call
		/// behind Owner, so the two can differ; ActualOwnerInternal reads dataBuffer.ActualOwner
		/// directly.
		/// </summary>
		public User ActualOwner =>
			Proposal.Properties.OwnerProperty.GetDescriptor().GetActualPropertyValue(this).Value;
		internal User ActualOwnerInternal =>
			dataBuffer.ActualOwner;

		/// <summary>
		/// Has no setter, so the creator can only be read through the model here; CreatorInternal
		/// reads the buffer directly.
		/// </summary>
		public User Creator =>
			Proposal.Properties.CreatorProperty.GetDescriptor().GetValue(this);
		internal User CreatorInternal =>
			dataBuffer.Creator;

		public DateTime CreationDate =>
			Proposal.Properties.CreationDateProperty.GetDescriptor().GetValue(this);
		public DateTime ModificationDate =>
			Proposal.Properties.ModificationDateProperty.GetDescriptor().GetValue(this);

		/// <summary>
		/// Returns the modificationDate field once it has been set, otherwise the buffer's creation
		/// date, so a proposal that was never modified reports its creation time.
		/// </summary>
		private DateTime GetModificationDate() =>
			modificationDate ?? dataBuffer.CreationDate;
		/// <summary>
		/// Stores the time first and then calls ContentChanged, so anything that reacts to the
		/// change sees the new date.
		/// </summary>
		internal void SetModificationDate(DateTime applyDateTime)
		{
			// ToLocalTime treats a DateTime whose Kind is Unspecified as UTC and leaves one that
			// is already Local unchanged; a 12:00 UTC value on a UTC+2 machine is stored as 14:00.
			modificationDate = applyDateTime.ToLocalTime();
			ContentChanged();
		}

		/// <summary>
		/// Read-only nullable value; null stands for no lock date.
		/// </summary>
		public DateTime? LockDate => 
			Proposal.Properties.LockDateProperty.GetDescriptor().GetNullableValue(this);

		// General Properties

		public string Number
		{
			get { return Proposal.Properties.NumberProperty.GetDescriptor().GetValue(this); }
			set { Proposal.Properties.NumberProperty.GetDescriptor().SetValue(this, value); }
		}

		public string Manager
		{
			get { return Proposal.Properties.ManagerProperty.GetDescriptor().GetValue(this); }
			set { Proposal.Properties.ManagerProperty.GetDescriptor().SetValue(this, value); }
		}

		public string BusinessUnit
		{
			get { return Proposal.Properties.BusinessUnitProperty.GetDescriptor().GetValue(this); }
			set { Proposal.Properties.BusinessUnitProperty.GetDescriptor().SetValue(this, value); }
		}

		public string RFQ
		{
			get { return Proposal.Properties.RFQProperty.GetDescriptor().GetValue(this); }
			set { Proposal.Properties.RFQProperty.GetDescriptor().SetValue(this, value); }
		}

		/// <summary>
		/// Quantity is a free string here, backed by ProposalQuantityProperty and not parsed as a
		/// number.
		/// </summary>
		public string Quantity
		{
			get { return Proposal.Properties.ProposalQuantityProperty.GetDescriptor().GetValue(this); }
			set { Proposal.Properties.ProposalQuantityProperty.GetDescriptor().SetValue(this, value); }
		}

		/// <summary>
		/// Backed by ProposalGroupingProperty, whose name differs from this property's.
		/// </summary>
		public string GroupingValue
		{
			get { return Proposal.Properties.ProposalGroupingProperty.GetDescriptor().GetValue(this); }
			set { Proposal.Properties.ProposalGroupingProperty.GetDescriptor().SetValue(this, value); }
		}

		/// <summary>
		/// This is a PeriodUnit backed by TimescaleProperty, which is a different type from the
		/// TimeUnit returned by Timescale below.
		/// </summary>
		public PeriodUnit TimescaledPeriodUnit
		{
			get { return Proposal.Properties.TimescaleProperty.GetDescriptor().GetValue(this); }
			set { Proposal.Properties.TimescaleProperty.GetDescriptor().SetValue(this, value); }
		}
		internal PeriodUnit TimescaledPeriodUnitInternal =>
			dataBuffer.TimescaledPeriodUnit;

		public TimeUnit Timescale
		{
			get
			{
				// The return happens inside the using block, so the value is read while the scope
				// is open and the scope is disposed on the way out.
				using (OpenAccessibleScope())
					return TimescaleInternal;
			}
		}
		/// <summary>
		/// Internal twin that reads dataBuffer.Timescale with no scope; the same pairing is used
		/// for TimescaleInfo, the fiscal offset and the periods below.
		/// </summary>
		internal TimeUnit TimescaleInternal =>
			dataBuffer.Timescale;

		public TimescaleInfo TimescaleInfo
		{
			get
			{
				using (OpenAccessibleScope())
					return TimescaleInfoInternal;
			}
		}
		internal TimescaleInfo TimescaleInfoInternal =>
			dataBuffer.TimescaleInfo;

		/// <summary>
		/// Derived with the Type() extension on the unit: the public form goes through the
		/// descriptor and the Internal form goes through the buffer value.
		/// </summary>
		public PeriodType TimescaledPeriodType =>
			TimescaledPeriodUnit.Type();
		internal PeriodType TimescaledPeriodTypeInternal =>
			TimescaledPeriodUnitInternal.Type();

		public int TimescaledPeriodFiscalOffset
		{
			get
			{
				using (OpenAccessibleScope())
					return TimescaledPeriodFiscalOffsetInternal;
			}
		}
		/// <summary>
		/// The fiscal offset comes from TimescaleInfo, not from FiscalStartMonth or
		/// FiscalYearStartMonthOffset.
		/// </summary>
		internal int TimescaledPeriodFiscalOffsetInternal =>
			TimescaleInfoInternal.FiscalOffset;

		/// <summary>
		/// Despite its name, this is a TimeUnit backed by PeriodUnitProperty, separate from
		/// TimescaledPeriodUnit; ConstrainingPeriod depends on it.
		/// </summary>
		public TimeUnit PeriodUnit
		{
			get { return Proposal.Properties.PeriodUnitProperty.GetDescriptor().GetValue(this); }
			set { Proposal.Properties.PeriodUnitProperty.GetDescriptor().SetValue(this, value); }
		}
		internal TimeUnit PeriodUnitInternal =>
			dataBuffer.PeriodUnit;

		public TimeFrame StartDate
		{
			get { return Proposal.Properties.StartDateProperty.GetDescriptor().GetValue(this); }
			set { Proposal.Properties.StartDateProperty.GetDescriptor().SetValue(this, value); }
		}
		public TimeFrame EndDate
		{
			get { return Proposal.Properties.EndDateProperty.GetDescriptor().GetValue(this); }
			set { Proposal.Properties.EndDateProperty.GetDescriptor().SetValue(this, value); }
		}
		public TimePeriod Period
		{
			get
			{
				using (OpenAccessibleScope())
					return PeriodInternal;
			}
		}
		/// <summary>
		/// Returned by ref, so a caller that assigns through it writes straight into
		/// dataBuffer.Period; the public Period getter returns the value, not the reference.
		/// </summary>
		internal ref TimePeriod PeriodInternal =>
			ref dataBuffer.Period;

		public TimePeriod TimescaledPeriod
		{
			get
			{
				using (OpenAccessibleScope())
					return TimescaledPeriodInternal;
			}
		}
		/// <summary>
		/// Converts the stored period with ToTimescaledPeriodInternal on every read; the result is
		/// not cached.
		/// </summary>
		internal TimePeriod TimescaledPeriodInternal =>
			ToTimescaledPeriodInternal(dataBuffer.Period);

		public TimePeriod TimescaledPeriodBase
		{
			get
			{
				using (OpenAccessibleScope())
					return TimescaledPeriodBaseInternal;
			}
		}
		/// <summary>
		/// Converts the stored period to month granularity and then calls Shift with the timescale
		/// fiscal offset; with an offset of 3, the month-level period goes through Shift(3), and
		/// with 0 it is passed on with a zero shift.
		/// </summary>
		internal TimePeriod TimescaledPeriodBaseInternal =>
			PeriodInternal.ConvertTo(TimeUnit.Month).Shift(TimescaledPeriodFiscalOffsetInternal);

		public TimePeriod FiscalYearPeriod
		{
			get
			{
				using (OpenAccessibleScope())
					return FiscalYearPeriodInternal;
			}
		}
		/// <summary>
		/// Derived from the stored period through ToFiscalYearPeriodInternal.
		/// </summary>
		internal TimePeriod FiscalYearPeriodInternal =>
			ToFiscalYearPeriodInternal(PeriodInternal);

		/// <summary>
		/// The constraint comes from the workspace system settings, not from the proposal.
		/// </summary>
		public IPeriodProvider ConstrainingPeriodSource =>
			Parent.SystemSettings;
		/// <summary>
		/// Asks the system settings for their period in this proposal's PeriodUnit, so changing
		/// PeriodUnit changes the constraining period returned here.
		/// </summary>
		public TimePeriod ConstrainingPeriod =>
			Parent.SystemSettings.GetSystemPeriod(PeriodUnit);
		/// <summary>
		/// The same constraint, passed through ToTimescaledPeriod so it can be compared with
		/// TimescaledPeriod.
		/// </summary>
		public TimePeriod TimescaledConstrainingPeriod =>
			ToTimescaledPeriod(ConstrainingPeriod);

		public TimeFrame DueDate
		{
			get { return Proposal.Properties.DueDateProperty.GetDescriptor().GetValue(this); }
			set { Proposal.Properties.DueDateProperty.GetDescriptor().SetValue(this, value); }
		}

		// Formatting

		public byte ResourceDecimals
		{
			get { return Proposal.Properties.ResourceDecimalsProperty.GetDescriptor().GetValue(this); }
			set { Proposal.Properties.ResourceDecimalsProperty.GetDescriptor().SetValue(this, value); }
		}

		/// <summary>
		/// Always three more than ResourceDecimals: 2 gives 5. The sum is computed as an int and
		/// then cast to byte, which in an unchecked context wraps, so 253 would give 0.
		/// </summary>
		public byte EquivalentHeadsDecimals =>
			(byte)(ResourceDecimals + 3);

		// Contract properties

		public byte FiscalStartMonth
		{
			// FiscalStartMonth is stored through FiscalYearStartMonthProperty;
			// FiscalYearStartMonthOffsetInternal reads the buffer's FiscalYearStart together with
			// the definition.
			get { return Proposal.Properties.FiscalYearStartMonthProperty.GetDescriptor().GetValue(this); }
			set { Proposal.Properties.FiscalYearStartMonthProperty.GetDescriptor().SetValue(this, value); }
		}

		public FiscalYearDefinition FiscalYearDefinition
		{
			get { return Proposal.Properties.FiscalYearDefinitionProperty.GetDescriptor().GetValue(this); }
			set { Proposal.Properties.FiscalYearDefinitionProperty.GetDescriptor().SetValue(this, value); }
		}

		public int FiscalYearStartMonthOffset
		{
			get
			{
				using (OpenAccessibleScope())
					return FiscalYearStartMonthOffsetInternal;
			}
		}
		/// <summary>
		/// DataExtensions.GetMonthOffset combines the fiscal year definition with the start value,
		/// so changing either one changes the offset.
		/// </summary>
		internal int FiscalYearStartMonthOffsetInternal =>
			DataExtensions.GetMonthOffset(dataBuffer.FiscalYearDefinition, dataBuffer.FiscalYearStart);

		public double? AccountingHoursPerMonth
		{
			get { return Proposal.Properties.AccountingHoursPerMonthProperty.GetDescriptor().GetNullableValue(this); }
			set { Proposal.Properties.AccountingHoursPerMonthProperty.GetDescriptor().SetNullableValue(this, value); }
		}

		/// <summary>
		/// Uses the proposal's own value when it is set, otherwise the system setting: null gives
		/// the workspace figure, and 152 gives 152.
		/// </summary>
		public double ActualAccountingHoursPerMonth =>
			AccountingHoursPerMonth ?? Parent.SystemSettings.AccountingHoursPerMonth;

		public ContractType ContractType
		{
			get { return Proposal.Properties.ContractTypeProperty.GetDescriptor().GetValue(this); }
			set { Proposal.Properties.ContractTypeProperty.GetDescriptor().SetValue(this, value); }
		}

		public ProfitType ProfitType
		{
			get { return Proposal.Properties.ProfitTypeProperty.GetDescriptor().GetValue(this); }
			set { Proposal.Properties.ProfitTypeProperty.GetDescriptor().SetValue(this, value); }
		}

		public double? GlobalProfitFactor
		{
			get { return Proposal.Properties.GlobalProfitFactorProperty.GetDescriptor().GetNullableValue(this); }
			set { Proposal.Properties.GlobalProfitFactorProperty.GetDescriptor().SetNullableValue(this, value); }
		}

		public TimeFrame? ExchangeRateBaseDate
		{
			// When DataModel.SupportsCostBaseDate is false, this getter and the four like it
			// return null whatever is stored, but their setters still write through the
			// descriptor.
			get { return DataModel.SupportsCostBaseDate ? Proposal.Properties.ExchangeRateBaseDateProperty.GetDescriptor().GetNullableValue(this) : null; }
			set { Proposal.Properties.ExchangeRateBaseDateProperty.GetDescriptor().SetNullableValue(this, value); }
		}

		public TimeFrame? DirectRateBaseDate
		{
			get { return DataModel.SupportsCostBaseDate ? Proposal.Properties.DirectRateBaseDateProperty.GetDescriptor().GetNullableValue(this) : null; }
			set { Proposal.Properties.DirectRateBaseDateProperty.GetDescriptor().SetNullableValue(this, value); }
		}

		public TimeFrame? BurdenRateBaseDate
		{
			get { return DataModel.SupportsCostBaseDate ? Proposal.Properties.BurdenRateBaseDateProperty.GetDescriptor().GetNullableValue(this) : null; }
			set { Proposal.Properties.BurdenRateBaseDateProperty.GetDescriptor().SetNullableValue(this, value); }
		}

		public TimeFrame? ScheduledRateBaseDate
		{
			get { return DataModel.SupportsCostBaseDate ? Proposal.Properties.ScheduledRateBaseDateProperty.GetDescriptor().GetNullableValue(this) : null; }
			set { Proposal.Properties.ScheduledRateBaseDateProperty.GetDescriptor().SetNullableValue(this, value); }
		}

		public TimeFrame? EscalationRateBaseDate
		{
			get { return DataModel.SupportsCostBaseDate ? Proposal.Properties.EscalationRateBaseDateProperty.GetDescriptor().GetNullableValue(this) : null; }
			set { Proposal.Properties.EscalationRateBaseDateProperty.GetDescriptor().SetNullableValue(this, value); }
		}

		public Currency Currency
		{
			get { return Proposal.Properties.CurrencyProperty.GetDescriptor().GetValue(this); }
			set { Proposal.Properties.CurrencyProperty.GetDescriptor().SetValue(this, value); }
		}

		public bool UseMultiCurrency
		{
			get { return Proposal.Properties.UseMultiCurrencyProperty.GetDescriptor().GetValue(this); }
			set { Proposal.Properties.UseMultiCurrencyProperty.GetDescriptor().SetValue(this, value); }
		}

		public bool UseBidCurrency
		{
			get { return Proposal.Properties.UseBidCurrencyProperty.GetDescriptor().GetValue(this); }
			set { Proposal.Properties.UseBidCurrencyProperty.GetDescriptor().SetValue(this, value); }
		}

		public Currency BidCurrency
		{
			get { return Proposal.Properties.BidCurrencyProperty.GetDescriptor().GetValue(this); }
			set { Proposal.Properties.BidCurrencyProperty.GetDescriptor().SetValue(this, value); }
		}

		public BidCurrencyLevel BidCurrencyLevel
		{
			get { return Proposal.Properties.BidCurrencyLevelProperty.GetDescriptor().GetValue(this); }
			set { Proposal.Properties.BidCurrencyLevelProperty.GetDescriptor().SetValue(this, value); }
		}

		public double? AwardProbability
		{
			get { return Proposal.Properties.AwardProbabilityProperty.GetDescriptor().GetNullableValue(this); }
			set { Proposal.Properties.AwardProbabilityProperty.GetDescriptor().SetNullableValue(this, value); }
		}

		public double? TargetPrice
		{
			get { return Proposal.Properties.TargetPriceProperty.GetDescriptor().GetNullableValue(this); }
			set { Proposal.Properties.TargetPriceProperty.GetDescriptor().SetNullableValue(this, value); }
		}

		public string TaskIdLabel
		{
			get { return Proposal.Properties.TaskIdLabelProperty.GetDescriptor().GetValue(this); }
			set { Proposal.Properties.TaskIdLabelProperty.GetDescriptor().SetValue(this, value); }
		}

		public NameType TaskIdType
		{
			get { return Proposal.Properties.TaskIdTypeProperty.GetDescriptor().GetValue(this); }
			set { Proposal.Properties.TaskIdTypeProperty.GetDescriptor().SetValue(this, value); }
		}
		internal NameType TaskIdTypeInternal =>
			dataBuffer.TaskIdType;

		public SummaryFieldSortType TaskIdSortType
		{
			get { return Proposal.Properties.TaskIdSortTypeProperty.GetDescriptor().GetValue(this); }
			set { Proposal.Properties.TaskIdSortTypeProperty.GetDescriptor().SetValue(this, value); }
		}

		public byte TaskIdMaxLength
		{
			get { return Proposal.Properties.TaskIdMaxLengthProperty.GetDescriptor().GetValue(this); }
			set { Proposal.Properties.TaskIdMaxLengthProperty.GetDescriptor().SetValue(this, value); }
		}

		public NameType ResourceIdType
		{
			get { return Proposal.Properties.ResourceIdTypeProperty.GetDescriptor().GetValue(this); }
			set { Proposal.Properties.ResourceIdTypeProperty.GetDescriptor().SetValue(this, value); }
		}
		internal NameType ResourceIdTypeInternal =>
			dataBuffer.ResourceIdType;

		/// <summary>
		/// Each index gets its own descriptor from TextFieldProperty.GetDescriptor(index), so the
		/// range of valid indexes is set by that descriptor.
		/// </summary>
		public string GetText(int index) =>
			Proposal.Properties.TextFieldProperty.GetDescriptor(index).GetValue(this);
		public void SetText(int index, string value) =>
			Proposal.Properties.TextFieldProperty.GetDescriptor(index).SetValue(this, value);

		/// <summary>
		/// A fixed label from BOPropertyDescription, not stored per proposal the way TaskIdLabel
		/// is.
		/// </summary>
		public string ActivityIdLabel => BOPropertyDescription.ActivityId;

		public string[] RptHeadLines
		{
			get { return Proposal.Properties.RptHeadLinesProperty.GetDescriptor().GetValue(this); }
			set { Proposal.Properties.RptHeadLinesProperty.GetDescriptor().SetValue(this, value); }
		}

		public string[] RptCompHeadLines
		{
			get { return Proposal.Properties.RptCompHeadLinesProperty.GetDescriptor().GetValue(this); }
			set { Proposal.Properties.RptCompHeadLinesProperty.GetDescriptor().SetValue(this, value); }
		}

		public string RptFooter
		{
			get { return Proposal.Properties.RptFooterProperty.GetDescriptor().GetValue(this); }
			set { Proposal.Properties.RptFooterProperty.GetDescriptor().SetValue(this, value); }
		}

		public bool ApplyPSA
		{
			get { return Proposal.Properties.ApplyPSAProperty.GetDescriptor().GetValue(this); }
			set { Proposal.Properties.ApplyPSAProperty.GetDescriptor().SetValue(this, value); }
		}

		public byte PeoplePerCar
		{
			get { return Proposal.Properties.PeoplePerCarProperty.GetDescriptor().GetValue(this); }
			set { Proposal.Properties.PeoplePerCarProperty.GetDescriptor().SetValue(this, value); }
		}

		public TravelMiscQtyFormula MiscQtyFormula
		{
			get { return Proposal.Properties.MiscQtyFormulaProperty.GetDescriptor().GetValue(this); }
			set { Proposal.Properties.MiscQtyFormulaProperty.GetDescriptor().SetValue(this, value); }
		}

		/// <summary>
		/// The three per-diem amounts are separate stored values for single-day, first-day and
		/// last-day trips.
		/// </summary>
		public double PerDiemSingleDay
		{
			get { return Proposal.Properties.PerDiemSingleDayProperty.GetDescriptor().GetValue(this); }
			set { Proposal.Properties.PerDiemSingleDayProperty.GetDescriptor().SetValue(this, value); }
		}

		public double PerDiemFirstDay
		{
			get { return Proposal.Properties.PerDiemFirstDayProperty.GetDescriptor().GetValue(this); }
			set { Proposal.Properties.PerDiemFirstDayProperty.GetDescriptor().SetValue(this, value); }
		}

		public double PerDiemLastDay
		{
			get { return Proposal.Properties.PerDiemLastDayProperty.GetDescriptor().GetValue(this); }
			set { Proposal.Properties.PerDiemLastDayProperty.GetDescriptor().SetValue(this, value); }
		}

		public bool AutoProtectTripEdits
		{
			get { return Proposal.Properties.AutoProtectTripEditsProperty.GetDescriptor().GetValue(this); }
			set { Proposal.Properties.AutoProtectTripEditsProperty.GetDescriptor().SetValue(this, value); }
		}

		public bool EnableActivities
		{
			get { return Proposal.Properties.EnableActivitiesProperty.GetDescriptor().GetValue(this); }
			set { Proposal.Properties.EnableActivitiesProperty.GetDescriptor().SetValue(this, value); }
		}

		public bool ActivitiesLimitToLabor
		{
			get { return Proposal.Properties.ActivitiesLimitToLaborProperty.GetDescriptor().GetValue(this); }
			set { Proposal.Properties.ActivitiesLimitToLaborProperty.GetDescriptor().SetValue(this, value); }
		}

		public FormulaDifferenceValidation FormulaDifferenceValidation
		{
			get { return Proposal.Properties.FormulaDifferenceValidationProperty.GetDescriptor().GetValue(this); }
			set { Proposal.Properties.FormulaDifferenceValidationProperty.GetDescriptor().SetValue(this, value); }
		}

		// Rate Tables

		public IResourceRateTable DirectRateTable
		{
			get { return Proposal.Properties.DirectRateTableProperty.GetDescriptor().GetValue(this); }
			set { Proposal.Properties.DirectRateTableProperty.GetDescriptor().SetValue(this, value); }
		}

		public BandRateTable BandRateTable
		{
			// Returns null when DataModel.SupportsRateBand is off, even if a table is stored; the
			// setter is not gated.
			get { return DataModel.SupportsRateBand ? Proposal.Properties.BandRateTableProperty.GetDescriptor().GetValue(this) : null; }
			set { Proposal.Properties.BandRateTableProperty.GetDescriptor().SetValue(this, value); }
		}

		public BurdenRateTable BurdenRateTable
		{
			get { return Proposal.Properties.BurdenRateTableProperty.GetDescriptor().GetValue(this); }
			set { Proposal.Properties.BurdenRateTableProperty.GetDescriptor().SetValue(this, value); }
		}

		/// <summary>
		/// Follows the direct rate table's own burden table, so it is null when no direct rate
		/// table is set.
		/// </summary>
		public BurdenRateTable DefaultBurdenRateTable =>
			DirectRateTable?.BurdenRateTable;

		/// <summary>
		/// Read through GetActualPropertyValue, unlike BurdenRateTable above, and Algorithm is
		/// taken from this value; it is null when no actual burden table resolves.
		/// </summary>
		public BurdenRateTable ActualBurdenRateTable =>
			Proposal.Properties.BurdenRateTableProperty.GetDescriptor().GetActualPropertyValue(this).Value;
		public Algorithm Algorithm =>
			ActualBurdenRateTable?.Algorithm;

		/// <summary>
		/// The default and actual band tables are both null whenever rate bands are not supported,
		/// and the default is also null when there is no direct rate table.
		/// </summary>
		public BandRateTable DefaultBandRateTable =>
			DataModel.SupportsRateBand ? DirectRateTable?.GetBandRateTable() : null;
		public BandRateTable ActualBandRateTable =>
			DataModel.SupportsRateBand ? Proposal.Properties.BandRateTableProperty.GetDescriptor().GetActualPropertyValue(this).Value : null;

		public ScheduledRateTable ScheduledRateTable
		{
			get { return Proposal.Properties.ScheduledRateTableProperty.GetDescriptor().GetValue(this); }
			set { Proposal.Properties.ScheduledRateTableProperty.GetDescriptor().SetValue(this, value); }
		}

		public double? ScheduledRateDiscount
		{
			get { return Proposal.Properties.ScheduledRateDiscountProperty.GetDescriptor().GetNullableValue(this); }
			set { Proposal.Properties.ScheduledRateDiscountProperty.GetDescriptor().SetNullableValue(this, value); }
		}

		public byte? ScheduledRateDecimals
		{
			get { return Proposal.Properties.ScheduledRateDecimalsProperty.GetDescriptor().GetNullableValue(this); }
			set { Proposal.Properties.ScheduledRateDecimalsProperty.GetDescriptor().SetNullableValue(this, value); }
		}

		public FactorRateTable FactorRateTable
		{
			get { return Proposal.Properties.FactorRateTableProperty.GetDescriptor().GetValue(this); }
			set { Proposal.Properties.FactorRateTableProperty.GetDescriptor().SetValue(this, value); }
		}

		public ExchangeRateTable ExchangeRateTable
		{
			get { return Proposal.Properties.ExchangeRateTableProperty.GetDescriptor().GetValue(this); }
			set { Proposal.Properties.ExchangeRateTableProperty.GetDescriptor().SetValue(this, value); }
		}

		public TravelRateTable TravelRateTable
		{
			get { return Proposal.Properties.TravelRateTableProperty.GetDescriptor().GetValue(this); }
			set { Proposal.Properties.TravelRateTableProperty.GetDescriptor().SetValue(this, value); }
		}

		public WorkScheduleTable WorkScheduleTable
		{
			// Gated on SupportsWorkSchedule in the same way as the band table: the getter returns
			// null and the setter still stores.
			get { return DataModel.SupportsWorkSchedule ? Proposal.Properties.WorkScheduleTableProperty.GetDescriptor().GetValue(this) : null; }
			set { Proposal.Properties.WorkScheduleTableProperty.GetDescriptor().SetValue(this, value); }
		}

		public CerTable CerTable
		{
			get { return Proposal.Properties.CerTableProperty.GetDescriptor().GetValue(this); }
			set { Proposal.Properties.CerTableProperty.GetDescriptor().SetValue(this, value); }
		}

		/// <summary>
		/// Travel rate options fall back to TimeUnit.Undefined or false when no travel rate table
		/// is set, so callers need no null check.
		/// </summary>
		public TimeUnit TravelRateTimescale =>
			TravelRateTable?.Timescale ?? TimeUnit.Undefined;
		public bool EnableWeeklyRentalCarRate =>
			TravelRateTable?.EnableWeeklyRentalCarRate ?? false;
		public bool EnableMonthlyRentalCarRate =>
			TravelRateTable?.EnableMonthlyRentalCarRate ?? false;
		public bool EnableMultiRentalCarRate =>
			TravelRateTable?.EnableMultiRentalCarRate ?? false;
		public bool EnableWeeklyRentalCarQty =>
			TravelRateTable?.EnableWeeklyRentalCarQty ?? false;
		public bool EnableMonthlyRentalCarQty =>
			TravelRateTable?.EnableMonthlyRentalCarQty ?? false;
		public bool EnableMultiRentalCarQty =>
			TravelRateTable?.EnableMultiRentalCarQty ?? false;

		public ResourceSetTable ResourceSetTable
		{
			get { return Proposal.Properties.ResourceSetTableProperty.GetDescriptor().GetValue(this); }
			set { Proposal.Properties.ResourceSetTableProperty.GetDescriptor().SetValue(this, value); }
		}

		public AccountingCalendar Calendar
		{
			// Returns null when accounting calendars are not supported, even if one is stored.
			get { return DataModel.SupportsAccountingCalendar ? Proposal.Properties.CalendarProperty.GetDescriptor().GetValue(this) : null; }
			set { Proposal.Properties.CalendarProperty.GetDescriptor().SetValue(this, value); }
		}

		/// <summary>
		/// Checks support first, so the system calendar is never used as a fallback when calendars
		/// are unsupported; otherwise the proposal's own calendar wins over the system's.
		/// </summary>
		public AccountingCalendar ActualCalendar =>
			DataModel.SupportsAccountingCalendar ?
				Calendar ?? Parent.SystemSettings.AccountingCalendar
				: null;

		public bool ApplyAutogroups
		{
			get { return Proposal.Properties.ApplyAutogroupsProperty.GetDescriptor().GetValue(this); }
			set { Proposal.Properties.ApplyAutogroupsProperty.GetDescriptor().SetValue(this, value); }
		}

		public bool ApplyTaskSecurity
		{
			get { return Proposal.Properties.ApplyTaskSecurityProperty.GetDescriptor().GetValue(this); }
			set { Proposal.Properties.ApplyTaskSecurityProperty.GetDescriptor().SetValue(this, value); }
		}
	}
}
