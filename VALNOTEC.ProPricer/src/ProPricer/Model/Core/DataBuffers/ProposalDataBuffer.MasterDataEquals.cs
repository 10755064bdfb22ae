namespace VALNOTEC.ProPricer.Model.Core.DataBuffers
{

using System.Linq;

public sealed partial class ProposalDataBuffer
{
//==============================================================================

/// <summary>
/// Compares what PushContent writes under Master: the name and description, then every setting.
/// The table links belong to Master1 and are compared by InfoDataEquals.
/// </summary>
internal bool MasterDataEquals(ProposalDataBuffer other)
{
	return
		BOStandardDataBuffer.Equals(this, other) &&
		Version == other.Version &&
		ParentFolder == other.ParentFolder &&
		ProposalOwner == other.ProposalOwner &&
		Creator == other.Creator &&
		CreationDate == other.CreationDate &&
		Currency == other.Currency &&
		TrackingStatus == other.TrackingStatus &&
		Number == other.Number &&
		Manager == other.Manager &&
		BusinessUnit == other.BusinessUnit &&
		RFQ == other.RFQ &&
		PeriodUnit == other.PeriodUnit &&
		Period == other.Period &&
		DueDate == other.DueDate &&
		TimescaledPeriodUnit == other.TimescaledPeriodUnit &&
		FiscalYearStart == other.FiscalYearStart &&
		FiscalYearDefinition == other.FiscalYearDefinition &&
		ResourceDecimals == other.ResourceDecimals &&
		AccountingHoursPerMonth == other.AccountingHoursPerMonth &&
		ContractType == other.ContractType &&
		ProfitType == other.ProfitType &&
		GlobalProfitFactor == other.GlobalProfitFactor &&
		ExchangeRateBaseDate == other.ExchangeRateBaseDate &&
		DirectRateBaseDate == other.DirectRateBaseDate &&
		BurdenRateBaseDate == other.BurdenRateBaseDate &&
		ScheduledRateBaseDate == other.ScheduledRateBaseDate &&
		EscalationRateBaseDate == other.EscalationRateBaseDate &&
		UseMultiCurrency == other.UseMultiCurrency &&
		UseBidCurrency == other.UseBidCurrency &&
		BidCurrency == other.BidCurrency &&
		BidCurrencyLevel == other.BidCurrencyLevel &&
		AwardProbability == other.AwardProbability &&
		TargetPrice == other.TargetPrice &&
		TaskIdLabel == other.TaskIdLabel &&
		TaskIdType == other.TaskIdType &&
		TaskIdSortType == other.TaskIdSortType &&
		TaskIdMaxLength == other.TaskIdMaxLength &&
		ResourceIdType == other.ResourceIdType &&
		PeoplePerCar == other.PeoplePerCar &&
		ApplyPSA == other.ApplyPSA &&
		MiscQtyFormula == other.MiscQtyFormula &&
		PerDiemFirstDay == other.PerDiemFirstDay &&
		PerDiemLastDay == other.PerDiemLastDay &&
		PerDiemSingleDay == other.PerDiemSingleDay &&
		AutoProtectTripEdits == other.AutoProtectTripEdits &&
		EnableActivities == other.EnableActivities &&
		ActivitiesLimitToLabor == other.ActivitiesLimitToLabor &&
		ApplyAutogroups == other.ApplyAutogroups &&
		ApplyTaskSecurity == other.ApplyTaskSecurity &&
		ApplyResourceAllocations == other.ApplyResourceAllocations &&
		EnableWorkflow == other.EnableWorkflow &&
		EnableWorkflowNotifications == other.EnableWorkflowNotifications &&
		ProposalGrouping == other.ProposalGrouping &&
		ProposalQuantity == other.ProposalQuantity &&
		EnableProcessLog == other.EnableProcessLog &&
		EnableProcessLogCopy == other.EnableProcessLogCopy &&
		LaborResDisplay == other.LaborResDisplay &&
		FormulaDifferenceValidation == other.FormulaDifferenceValidation &&
		ScheduledRateDiscount == other.ScheduledRateDiscount &&
		ScheduledRateDecimals == other.ScheduledRateDecimals &&
		BurdenCapPerHead == other.BurdenCapPerHead &&
		EnableThreePointEstimate == other.EnableThreePointEstimate &&
		BestCaseFactor == other.BestCaseFactor &&
		WorstCaseFactor == other.WorstCaseFactor &&
		RptHeadLines.SequenceEqual(other.RptHeadLines) &&
		RptFooter == other.RptFooter &&
		(TextFields == other.TextFields || TextFields != null && other.TextFields != null && TextFields.SequenceEqual(other.TextFields)) &&
		CurveId == other.CurveId;
}

}

}
