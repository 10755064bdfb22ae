/*
 * Holds the persisted fields of a proposal header and serializes them in blocks, each gated by a
 * data flag, so one pass can carry only part of the record. ProposalMasterData holds the basic
 * header block under CoreDataFlags.Master. ProposalData adds rate-table links under Master1, a
 * task counter under Master2 and the phase list under Detail1. Each override first lets its base
 * class handle its content and then handles its own blocks, so the stream runs from the most basic
 * type outward. Attributes on the fields give column names and scopes where these differ from the
 * defaults.
 */
using System;
using VALNOTEC.Core.IO;

namespace VALNOTEC.ProPricer.Data.Core.DTO{
	/// <summary>
	/// Base for ProposalData. Its constructor is internal, so instances are created only inside
	/// this assembly, and WriteContent and ReadContent must remain exact mirrors of each other.
	/// </summary>
	public class ProposalMasterData:StandardEntityData,IAccessTagTargetData{
		internal string Version;
		[DataColumn(false)]
		internal bool Locked;
		internal EntityId? FolderId;
		internal EntityId? OwnerId;
		/// <summary>
		/// Stored under the ProposalCreator column and, like CreationDate, scoped to Create and
		/// Read only.
		/// </summary>
		[DataColumnName("ProposalCreator"),DataScope(DataScope.Create|DataScope.Read)]
		internal EntityId? CreatorId;
		[DataScope(DataScope.Create|DataScope.Read)]
		internal DateTime CreationDate;
		/// <summary>
		/// ModificationDate and LockDate carry only the Read scope.
		/// </summary>
		[DataScope(DataScope.Read)]
		internal DateTime? ModificationDate;
		[DataScope(DataScope.Read)]
		internal DateTime? LockDate;
		internal EntityId CurrencyId;
		internal TrackingStatus TrackingStatus;
		internal string Manager;
		/// <summary>
		/// Several fields are stored under the column names given by DataColumnName, such as
		/// InternalRefNum for Number. Renaming the field leaves the column as it is, while changing
		/// the attribute changes which column is used.
		/// </summary>
		[DataColumnName("InternalRefNum")]
		internal string Number;
		internal string BusinessUnit;
		internal string RFQ;
		internal PeriodData Period;
		internal DateTime DueDate;
		internal TimeUnit Timescale;
		internal byte FiscalYearStart;
		[DataColumnName("ResDecimal")]
		internal byte ResourceDecimals;
		[DataColumnName("ManMonth")]
		internal double? AccountingHoursPerMonth;
		internal ContractType ContractType;
		[DataColumnName("FeeBase")]
		internal ProfitType ProfitType;
		[DataColumnName("GlobalFee")]
		internal double? GlobalProfitFactor;
		internal DateTime? ExchangeRateBaseDate;
		internal DateTime? DirectRateBaseDate;
		internal DateTime? BurdenRateBaseDate;
		internal DateTime? ScheduledRateBaseDate;
		internal DateTime? EscalationRateBaseDate;
		[DataColumnName("EnableMultiCurrency")]
		internal bool UseMultiCurrency;
		[DataColumnName("EnableBidCurrency")]
		internal bool UseBidCurrency;
		internal EntityId? BidCurrencyId;
		internal BidCurrencyLevel BidCurrencyLevel;
		[DataColumnName("ProbOfAward")]
		internal double? AwardProbability;
		internal double? TargetPrice;
		[DataColumnName("TaskIDLabel")]
		internal string TaskIdLabel;
		[DataColumnName("TaskIDWBSOrder")]
		internal SummaryFieldSortType TaskIdSortType;
		[DataColumnName("TaskIDLen")]
		internal byte TaskIdMaxLength;
		internal bool ApplyPSA;
		internal byte PeoplePerCar;
		internal TravelMiscQtyFormula MiscQtyFormula;
		[DataColumnName("PerDiemPercent")]
		internal double PerDiemFirstDay;
		[DataColumnName("EnableSubTasks")]
		internal bool EnableActivities;
		[DataColumnName("SubTasksLimitToLabor")]
		internal bool ActivitiesLimitToLabor;
		internal EntityId? CurveId;
		[Clob]
		internal string Settings;
		internal AccessTagDataContainer AccessTags;
		/// <summary>
		/// Returns the field by reference, so a caller working through IAccessTagTargetData reads
		/// and replaces this instance's own AccessTags, not a separate value.
		/// </summary>
		ref AccessTagDataContainer IAccessTagTargetData.AccessTags=>ref AccessTags;
		internal ProposalMasterData(){}
		protected override void WriteContent(DataUnitWriter writer){
			base.WriteContent(writer);
			// When the Master flag is not set, nothing beyond the base content is written.
			// ReadContent checks the same flag, so both sides must see the same dataFlags or every
			// later value shifts.
			if(dataFlags[CoreDataFlags.Master]){
				writer.Write(Version);
				writer.Write(Locked);
				writer.Write(FolderId);
				writer.Write(OwnerId);
				writer.Write(CreatorId);
				writer.Write(CreationDate);
				writer.Write(ModificationDate);
				writer.Write(LockDate);
				writer.Write(CurrencyId);
				DataUnitSerializer.Write(writer,TrackingStatus);
				// Number is written before Manager, the reverse of their declaration order, and
				// ReadContent keeps that reverse order.
				writer.Write(Number);
				writer.Write(Manager);
				writer.Write(BusinessUnit);
				writer.Write(RFQ);
				// Period serializes its own fields in place through its own WriteContent, so its
				// layout is part of this block, between RFQ and DueDate.
				Period.WriteContent(writer);
				writer.Write(DueDate);
				DataUnitSerializer.Write(writer,Timescale);
				writer.Write(FiscalYearStart);
				writer.Write(ResourceDecimals);
				writer.Write(AccountingHoursPerMonth);
				DataUnitSerializer.Write(writer,ContractType);
				DataUnitSerializer.Write(writer,ProfitType);
				writer.Write(GlobalProfitFactor);
				writer.Write(ExchangeRateBaseDate);
				writer.Write(DirectRateBaseDate);
				writer.Write(BurdenRateBaseDate);
				writer.Write(ScheduledRateBaseDate);
				writer.Write(EscalationRateBaseDate);
				writer.Write(UseMultiCurrency);
				writer.Write(UseBidCurrency);
				writer.Write(BidCurrencyId);
				DataUnitSerializer.Write(writer,BidCurrencyLevel);
				writer.Write(AwardProbability);
				writer.Write(TargetPrice);
				writer.Write(TaskIdLabel);
				DataUnitSerializer.Write(writer,TaskIdSortType);
				writer.Write(TaskIdMaxLength);
				writer.Write(ApplyPSA);
				writer.Write(PeoplePerCar);
				DataUnitSerializer.Write(writer,MiscQtyFormula);
				writer.Write(PerDiemFirstDay);
				writer.Write(EnableActivities);
				writer.Write(ActivitiesLimitToLabor);
				writer.Write(CurveId);
				writer.Write(Settings);
			}
		}
		/// <summary>
		/// Mirrors WriteContent: the base content first, then the Master block field by field in
		/// the same order. A change to either method's sequence must be made in both.
		/// </summary>
		protected override void ReadContent(DataUnitReader reader){
			base.ReadContent(reader);
			if(dataFlags[CoreDataFlags.Master]){
				reader.Read(out Version);
				reader.Read(out Locked);
				reader.Read(out FolderId);
				reader.Read(out OwnerId);
				reader.Read(out CreatorId);
				reader.Read(out CreationDate);
				reader.Read(out ModificationDate);
				reader.Read(out LockDate);
				reader.Read(out CurrencyId);
				DataUnitSerializer.Read(reader,out TrackingStatus);
				reader.Read(out Number);
				reader.Read(out Manager);
				reader.Read(out BusinessUnit);
				reader.Read(out RFQ);
				// Period is filled in place by its own ReadContent, not assigned through an out
				// parameter like the fields around it.
				Period.ReadContent(reader);
				reader.Read(out DueDate);
				DataUnitSerializer.Read(reader,out Timescale);
				reader.Read(out FiscalYearStart);
				reader.Read(out ResourceDecimals);
				reader.Read(out AccountingHoursPerMonth);
				DataUnitSerializer.Read(reader,out ContractType);
				DataUnitSerializer.Read(reader,out ProfitType);
				reader.Read(out GlobalProfitFactor);
				reader.Read(out ExchangeRateBaseDate);
				reader.Read(out DirectRateBaseDate);
				reader.Read(out BurdenRateBaseDate);
				reader.Read(out ScheduledRateBaseDate);
				reader.Read(out EscalationRateBaseDate);
				reader.Read(out UseMultiCurrency);
				reader.Read(out UseBidCurrency);
				reader.Read(out BidCurrencyId);
				DataUnitSerializer.Read(reader,out BidCurrencyLevel);
				reader.Read(out AwardProbability);
				reader.Read(out TargetPrice);
				reader.Read(out TaskIdLabel);
				DataUnitSerializer.Read(reader,out TaskIdSortType);
				reader.Read(out TaskIdMaxLength);
				reader.Read(out ApplyPSA);
				reader.Read(out PeoplePerCar);
				DataUnitSerializer.Read(reader,out MiscQtyFormula);
				reader.Read(out PerDiemFirstDay);
				reader.Read(out EnableActivities);
				reader.Read(out ActivitiesLimitToLabor);
				reader.Read(out CurveId);
				reader.Read(out Settings);
			}
		}
	}

	/// <summary>
	/// The class-level attribute names Master1, and the field attributes name Master2 for
	/// TaskAutoNumber and Detail1 for Phases. Each of these flags gates one block in the methods
	/// below.
	/// </summary>
	[DataFlags(CoreDataFlags.Master1)]
	public sealed class ProposalData:ProposalMasterData{
		internal EntityId? CalendarId;
		internal EntityId? DirectRateTableId;
		internal EntityId? BandRateTableId;
		internal EntityId? BurdenRateTableId;
		internal EntityId? ScheduledRateTableId;
		internal EntityId? FactorRateTableId;
		internal EntityId? TravelRateTableId;
		internal EntityId? ExchangeRateTableId;
		internal EntityId? WorkScheduleTableId;
		internal EntityId? CerTableId;
		internal EntityId? ResourceSetTableId;
		[DataColumnName("TPEBestCaseDirRateTableId")]
		internal EntityId? TPEBestCaseDirectRateTableId;
		internal EntityId? TPEBestCaseBandRateTableId;
		[DataColumnName("TPEBestCaseBurRateTableId")]
		internal EntityId? TPEBestCaseBurdenRateTableId;
		[DataColumnName("TPEWorstCaseDirRateTableId")]
		internal EntityId? TPEWorstCaseDirectRateTableId;
		internal EntityId? TPEWorstCaseBandRateTableId;
		[DataColumnName("TPEWorstCaseBurRateTableId")]
		internal EntityId? TPEWorstCaseBurdenRateTableId;
		[DataColumnName("MatPricingRuleSetId")]
		internal EntityId? MaterialCostRuleSetId;
		[DataFlags(CoreDataFlags.Master2)]
		internal int TaskAutoNumber;
		[DataFlags(CoreDataFlags.Detail1)]
		internal DataContainer<PhaseData> Phases;
		internal ProposalData(){}
		protected override void WriteContent(DataUnitWriter writer){
			base.WriteContent(writer);
			// With Master1 set, eighteen table ids follow the base content in a fixed order.
			if(dataFlags[CoreDataFlags.Master1]){
				writer.Write(CalendarId);
				writer.Write(DirectRateTableId);
				writer.Write(BandRateTableId);
				writer.Write(BurdenRateTableId);
				writer.Write(ScheduledRateTableId);
				writer.Write(FactorRateTableId);
				writer.Write(TravelRateTableId);
				writer.Write(ExchangeRateTableId);
				writer.Write(WorkScheduleTableId);
				writer.Write(CerTableId);
				writer.Write(ResourceSetTableId);
				// The three-point-estimate ids go out as burden, band, then direct, with best case
				// before worst case each time. This differs from the declaration order, and
				// ReadContent uses the same sequence.
				writer.Write(TPEBestCaseBurdenRateTableId);
				writer.Write(TPEWorstCaseBurdenRateTableId);
				writer.Write(TPEBestCaseBandRateTableId);
				writer.Write(TPEWorstCaseBandRateTableId);
				writer.Write(TPEBestCaseDirectRateTableId);
				writer.Write(TPEWorstCaseDirectRateTableId);
				writer.Write(MaterialCostRuleSetId);
			}
			// Master2 and Detail1 are tested independently of Master1, so any mix of the three
			// blocks can appear. For example, with only Detail1 set, the stream holds the base
			// class's content and then just the Phases container.
			if(dataFlags[CoreDataFlags.Master2]){
				writer.Write(TaskAutoNumber);
			}
			if(dataFlags[CoreDataFlags.Detail1]){
				writer.Write(Phases);
			}
		}
		/// <summary>
		/// Reads the blocks in the write order: base content, the Master1 ids, TaskAutoNumber, then
		/// Phases. Each block is read only under the flag that gated its write.
		/// </summary>
		protected override void ReadContent(DataUnitReader reader){
			base.ReadContent(reader);
			if(dataFlags[CoreDataFlags.Master1]){
				reader.Read(out CalendarId);
				reader.Read(out DirectRateTableId);
				reader.Read(out BandRateTableId);
				reader.Read(out BurdenRateTableId);
				reader.Read(out ScheduledRateTableId);
				reader.Read(out FactorRateTableId);
				reader.Read(out TravelRateTableId);
				reader.Read(out ExchangeRateTableId);
				reader.Read(out WorkScheduleTableId);
				reader.Read(out CerTableId);
				reader.Read(out ResourceSetTableId);
				// The same burden, band, direct order as WriteContent. Reading these in
				// declaration order would swap the ids between fields without any error.
				reader.Read(out TPEBestCaseBurdenRateTableId);
				reader.Read(out TPEWorstCaseBurdenRateTableId);
				reader.Read(out TPEBestCaseBandRateTableId);
				reader.Read(out TPEWorstCaseBandRateTableId);
				reader.Read(out TPEBestCaseDirectRateTableId);
				reader.Read(out TPEWorstCaseDirectRateTableId);
				reader.Read(out MaterialCostRuleSetId);
			}
			if(dataFlags[CoreDataFlags.Master2]){
				reader.Read(out TaskAutoNumber);
			}
			if(dataFlags[CoreDataFlags.Detail1]){
				// Phases is replaced by the container read from the stream, not merged with any
				// phases already held.
				reader.Read(out Phases);
			}
		}
	}
}
