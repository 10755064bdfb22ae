/*
 * Builds a FlexShiftReport from a FlexShiftProcessResult. It sets the proposal period and status,
 * then adds one record for each task that is not marked InternalChange, holding the task's
 * previous and current dates plus hour, unit and cost totals summed from its regular and travel
 * estimates. When the result has errors, every current value is replaced by its previous
 * counterpart, so the report describes a reverted state. Travel estimates are priced per trip by a
 * TravelEstimateCalculationService that is loaded once per builder instance and reused afterwards.
 * Repository lookups on that travel path block on their tasks with .Result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.BELROTIX.Estimator.Data.Proposal;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services;
using VALNOTEC.BELROTIX.Estimator.Domain.WhatIfs.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.WhatIfs.Services.Results;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using Task = VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.Task;

namespace VALNOTEC.BELROTIX.Estimator.Domain.WhatIfs.Services.Helpers
{
  /// <summary>
  /// An instance keeps the loaded calculator in a field, so successive Build calls on one instance
  /// share it.
  /// </summary>
  public sealed class FlexShiftReportBuilder
  {
    private readonly IServiceProvider provider;
    private ISpreadResourceService spreadService;
    /// <summary>
    /// Null until the first travel estimate is priced. After that LoadTripCostCalculator returns
    /// early, whatever proposal id it is given.
    /// </summary>
    private TravelEstimateCalculationService calculator;

    public FlexShiftReportBuilder(IServiceProvider provider)
    {
      this.provider = provider;
    }

    /// <summary>
    /// Fills the report header from the process result, loads every PBS of the proposal once to
    /// look up record names, and then accumulates estimate totals into each visible task record.
    /// </summary>
    public async Task<FlexShiftReport> Build(EntityId proposalId, FlexShiftProcessResult result)
    {
      var report = FlexShiftReport.Factory.Create(EntityId.NextId(), proposalId);

      var parameters = this.Map(result.Parameters);
      report.Set(parameters);

      bool failProcess = result.HasErrors; // If there is any task with errors, we need to revert the flex shift process

      // Set Proposal Dates
      report.Set(result.ProposalPreviousPeriod, failProcess ? result.ProposalPreviousPeriod : result.Proposal.Period);
      // A failure anywhere overrides per-task changes: the proposal period is reported as the
      // previous one and the status becomes Error.
      report.Data.Status =  failProcess ? WhatIfStatus.Error : result.HasChanges ? WhatIfStatus.Success : WhatIfStatus.NoChange;
      // This flag is forced to false on failure, because no change survives a revert.
      report.Data.HasOnlyRespreadChanges = !failProcess && result.HasOnlyRespreadChanges;
      report.Data.DateType = result.Proposal.DateType.ToString();

      var repository = this.provider.GetService<IProposalBreakdownStructureRepository>();
      var proposalPBSs = await repository.FindAllAsync(proposalId);
      // ToDictionary throws if two PBS entries share an Id.
      var pbsDictionary = proposalPBSs.ToDictionary(p => p.Id);

      foreach (var task in result.Tasks)
      {
        // When a parent has children, the parent is marked as internalChange cause it needs to update its indexfrom to new start offset, but it does not appear in the report.
        if (task.Status != WhatIfStatus.InternalChange)
        {
          var record = this.Map(task, failProcess);

          // The indexer throws if the task's PBS id is not among the loaded entries, so the null
          // check on the next line only covers a null value stored under the key.
          var pbs = pbsDictionary[task.Task.ProposalBreakdownStructure];
          record.PBSName = pbs?.Name.Value;

          // Process Estimates
          this.ProcessEstimates(result.Estimates.Where(e => e.TaskId == task.Id), record,
            proposalId, failProcess);

          // Travel estimates go after regular ones into the same record, so both add to the same
          // CurrentHUC and PreviousHUC totals.
          this.ProcessEstimates(result.TravelEstimates.Where(e => e.TaskId == task.Id), record,
            proposalId, failProcess);

          report.Add(record);
        }
      }

      return report;
    }

    /// <summary>
    /// Sums each estimate into the record and counts estimate errors. A record that is not already
    /// Error becomes Error. With exactly one failing estimate it takes that estimate's message;
    /// with two or more it gets a generic message. A record that is already Error keeps its own
    /// reason.
    /// </summary>
    private void ProcessEstimates(IEnumerable<FlexShiftEstimateResult> estimates, FlexShiftReportRecord record, EntityId proposal, bool failProcess)
    {
      int estimatesProcessed = 0;
      int errorCount = 0;

      string errorMessage = string.Empty;
      foreach (FlexShiftEstimateResult estimate in estimates)
      {
        if (estimate is FlexShiftTravelEstimateResult)
        {
          this.ProcessTripCostTotals(record, (FlexShiftTravelEstimateResult)estimate, proposal, failProcess);
        }
        else
        {
          this.ProcessEstimateTotals(record, estimate, failProcess);
        }

        if (estimate.HasError)
        {
          errorCount++;
          // Only the last message is kept, and it is used only when exactly one estimate failed.
          errorMessage = estimate.Error;
        }

        estimatesProcessed++;
      }

      if (record.Status != WhatIfStatus.Error && errorCount > 0)
      {
        if (errorCount == 1)
        {
          record.Reason = errorMessage;
        }
        else if (errorCount > 1)
        {
          record.Reason = "Some Estimates were not processed correctly.";
        }

        record.Status = WhatIfStatus.Error;
      }
    }

    private void ProcessEstimateTotals(FlexShiftReportRecord record, FlexShiftEstimateResult estimate, bool failProcess)
    {
      // If the process failed, the revert changes are the magnitude of the previous ones.
      if (estimate.RateType == "Hours")
      {
        record.PreviousHUC.TotalHours += estimate.PreviousTotalAmount;
        record.CurrentHUC.TotalHours += failProcess ? estimate.PreviousTotalAmount : estimate.CurrentTotalAmount;
      }
      else if (estimate.RateType == "Units")
      {
        record.PreviousHUC.TotalUnits += estimate.PreviousTotalAmount;
        record.CurrentHUC.TotalUnits += failProcess ? estimate.PreviousTotalAmount : estimate.CurrentTotalAmount;
      }
      else if (estimate.RateType == "Cost")
      {
        record.PreviousHUC.TotalCost += estimate.PreviousTotalAmount;
        record.CurrentHUC.TotalCost += failProcess ? estimate.PreviousTotalAmount : estimate.CurrentTotalAmount;
      }
      else
      {
        // Any other rate type aborts the whole Build.
        throw new InvalidOperationException($"RateType '{estimate.RateType}' not supported.");
      }
    }

    /// <summary>
    /// Works out a previous and a current cost per trip and multiplies each by the trip amount.
    /// With a timed rate table, costs are priced period by period. Otherwise a single flat trip
    /// cost serves for both.
    /// </summary>
    private void ProcessTripCostTotals(FlexShiftReportRecord record, FlexShiftTravelEstimateResult trip, EntityId proposalId, bool failProcess)
    {
      this.LoadTripCostCalculator(proposalId);

      var proposalRepository = this.provider.GetService<IProposalRepository>();
      Proposal proposal = proposalRepository.FindByAsync(proposalId).Result;

      var travelRateTableRepository = this.provider.GetService<ITravelRateTableRepository>();
      TravelRateTable travelRateTable = travelRateTableRepository.FindByProposalAsync(proposalId).Result;

      var travelRepository = this.provider.GetService<ITravelRepository>();
      Travel travel = travelRepository.FindByAsync(trip.Estimate.Travel).Result;

      double previousCostPerTrip = 0.0;
      double currentCostPerTrip = 0.0;
      // With TimeUnit.None the cost does not depend on dates, so the distribution is skipped.
      if (travelRateTable.Timescale != TimeUnit.None)
      {
        Period currentPeriod =
          new Period(record.CurrentStartDate, record.CurrentEndDate, proposal.DateType);

        var tripEstimateSnapshot = trip.Estimate.GetSnapshot();
        var travelSnapshot = travel.GetSnapshot();
        var proposalTimeUnit = Enum.Parse<TimeUnit>(EnumUtils.GetName(proposal.Timescale));

        // Gives the average cost per trip over the previous distribution. For example, periods
        // with 2 and 3 trips costing 200 and 300 give 500 / 5 = 100. If the trip counts sum to
        // zero, this double division yields NaN or Infinity and does not throw.
        previousCostPerTrip = trip.PreviousDistribution.Select(d =>
        {
          this.calculator.SetTimeFrame(new TimeFrame(d.Key, proposalTimeUnit));

          if (proposal.Timescale == VALNOTEC.BELROTIX.Estimator.Data.Proposal.Timescale.Year &&
              (travelRateTable.Timescale == TimeUnit.Month || travelRateTable.Timescale == TimeUnit.Year))
          {
            // The calculator gets the previous task bounds and the fiscal offset only for a yearly
            // proposal priced with a monthly or yearly rate table.
            this.calculator.SetProposalProperties(record.PreviousStartDate, record.PreviousEndDate,
              proposal.FiscalOffset);
          }

          TravelEstimateCostInfo costInfo =
            this.calculator.GetCostInfo(tripEstimateSnapshot, travelSnapshot, d.Value);
          return costInfo.TotalCost;
        }).ToList().Sum() / trip.PreviousDistribution.Sum(d => d.Value);

        // The current average divides by the estimate's total trips from GetTrips, not by the sum
        // of the current distribution.
        double tripQuantity = this.GetTrips(trip.Estimate);

        IDictionary<DateTime, double> currentPeriodDistribution =
          this.GetDistribution(trip.Estimate, proposal, currentPeriod);

        // This reprices the estimate's spread recomputed for the shifted task period, so the
        // current cost reflects the new dates.
        currentCostPerTrip = currentPeriodDistribution.Select(d =>
        {
          this.calculator.SetTimeFrame(new TimeFrame(d.Key, proposalTimeUnit));

          if (proposal.Timescale == VALNOTEC.BELROTIX.Estimator.Data.Proposal.Timescale.Year &&
              (travelRateTable.Timescale == TimeUnit.Month || travelRateTable.Timescale == TimeUnit.Year))
          {
            this.calculator.SetProposalProperties(record.CurrentStartDate, record.CurrentEndDate,
              proposal.FiscalOffset);
          }

          TravelEstimateCostInfo costInfo =
            this.calculator.GetCostInfo(tripEstimateSnapshot, travelSnapshot, d.Value);
          return costInfo.TotalCost;
        }).ToList().Sum() / tripQuantity;
      }
      else
      {
        // Both costs come from one call, so on this path only the trip amounts can differ between
        // previous and current.
        TravelEstimateCostInfo costInfo = this.calculator.GetCostInfo(trip.Estimate.GetSnapshot(),
          travel.GetSnapshot(), this.GetTrips(trip.Estimate));

        previousCostPerTrip = costInfo.TripCost;
        currentCostPerTrip = costInfo.TripCost;
      }

      record.PreviousHUC.TotalCost += trip.PreviousTotalAmount * previousCostPerTrip;
      // On failure, the previous amount is priced at the current cost per trip.
      record.CurrentHUC.TotalCost += failProcess
        ? trip.PreviousTotalAmount * currentCostPerTrip
        : trip.CurrentTotalAmount * currentCostPerTrip;
    }

    /// <summary>
    /// Maps spread positions to dates inside the estimate's shifted period. Curve-based and Load
    /// estimates are respread with a newly built SpreadResourceService, and other estimates use
    /// their stored discrete values. ToDictionary throws if two positions resolve to the same date.
    /// </summary>
    private IDictionary<DateTime, double> GetDistribution(TravelEstimate estimate, Proposal proposal, Period newProposalPeriod)
    {
      IEnumerable<SpreadValue> spreadValues = Enumerable.Empty<SpreadValue>();
      var taskRepository = this.provider.GetService<ITaskRepository>();
      Task task = taskRepository.FindByAsync(estimate.Task).Result;
      Period estimatePeriod = this.GetEstimatePeriod(estimate, task, newProposalPeriod);

      if (estimate.HasCurve || estimate.Info.Method == SpreadMethod.Load)
      {
        var curveLibraryRepository = this.provider.GetService<ICurveLibraryRepository>();
        CurveLibrary library = curveLibraryRepository.FindByProposalAsync(proposal.Id).Result;
        // This builds its own service from a freshly loaded curve library rather than reusing the
        // spreadService field.
        var spreadResourceService = new SpreadResourceService(new DefaultCurveWeightService(library.GetSnapshot()));

        SpreadCalculationInfo spreadCalculationInfo = new SpreadCalculationInfo(
          new ProposalResourceDecimalPrecision(0), estimate, task.Duration.Offset.Value, proposal.Timescale,
          estimatePeriod, estimatePeriod.DateType);

        spreadValues = spreadResourceService.GetSpreadDistribution(spreadCalculationInfo);
      }
      else
      {
        spreadValues = estimate.GetDiscreteValues();
      }

      return spreadValues.ToDictionary(d => estimatePeriod.GetDate(d.Position, proposal.Timescale.Unit(),
        proposal.FiscalOffset).Value, d => d.Value);
    }

    private Period GetEstimatePeriod(TravelEstimate estimate, Task task, Period newProposalPeriod)
    {
      // Places the task inside the new proposal period and then the estimate inside that interval.
      // For example, a proposal length of 12 and a task offset of 3 give a task interval of 9 at
      // offset 3, bounded by 12. An estimate offset of 2 then gives 7 at offset 2, bounded by 9.
      Duration futureIntervalDuration = new Duration(newProposalPeriod.GetDuration() - task.Duration.Offset,
        task.Duration.Offset, newProposalPeriod.GetDuration().Value);

      Duration estimatedIntervalDuration = new Duration(futureIntervalDuration.Value - estimate.Duration.Offset,
        estimate.Duration.Offset, futureIntervalDuration.Value.Value);

      IDurationConverterService durationConverter = this.provider.GetService<IDurationConverterService>();
      Period futureEstimatePeriod = durationConverter.ConvertFrom(futureIntervalDuration, newProposalPeriod);
      // The estimate duration is converted against the task's converted period, not the
      // proposal's, so both offsets apply.
      return durationConverter.ConvertFrom(estimatedIntervalDuration, futureEstimatePeriod);
    }

    /// <summary>
    /// Loads the curve library, rate table, expense library and travel info for the proposal, then
    /// resolves the calculator from the provider and loads it with their snapshots. It runs once
    /// per builder instance.
    /// </summary>
    private void LoadTripCostCalculator(EntityId proposal)
    {
      if (this.calculator != null)
      {
        return;
      }

      var curveLibraryRepository = this.provider.GetService<ICurveLibraryRepository>();
      CurveLibrary library = curveLibraryRepository.FindByProposalAsync(proposal).Result;
      this.spreadService = new SpreadResourceService(new DefaultCurveWeightService(library.GetSnapshot()));

      var travelRateTableRepository = this.provider.GetService<ITravelRateTableRepository>();
      TravelRateTable rateTable = travelRateTableRepository.FindByProposalAsync(proposal).Result;

      var travelExpenseLibraryRepository = this.provider.GetService<ITravelExpenseLibraryRepository>();
      TravelExpenseLibrary expenseLibrary = travelExpenseLibraryRepository.FindByProposalAsync(proposal).Result;

      var travelInfoRepository = this.provider.GetService<IProposalTravelInfoRepository>();
      ProposalTravelInfo proposalInfo = travelInfoRepository.FindByAsync(proposal).Result;

      this.calculator = this.provider.GetService<TravelEstimateCalculationService>();
      this.calculator.Load(proposal, rateTable.GetSnapshot(), expenseLibrary.GetSnapshot(), proposalInfo.GetSnapshot());
    }

    /// <summary>
    /// Returns the total trip count. A Load method multiplies duration by amount, so a duration of
    /// 6 and an amount of 2 give 12. Any other spread method uses Info.Amount, and None uses
    /// DiscreteAmount.
    /// </summary>
    private double GetTrips(TravelEstimate estimate)
    {
      if (estimate.Method == SpreadMethod.Load)
      {
        return estimate.Duration.Value.Value * estimate.Amount;
      }

      if (estimate.Method != SpreadMethod.None)
      {
        return estimate.Info.Amount;
      }

      return estimate.DiscreteAmount;
    }

    /// <summary>
    /// On failure, current dates fall back to the previous ones. Tasks without their own error show
    /// NoChange, while failing tasks keep their status and reason. Both totals start empty for
    /// ProcessEstimates to fill.
    /// </summary>
    private FlexShiftReportRecord Map(TaskFlexShiftResult task, bool failProcess)
    {
      return new FlexShiftReportRecord
      {
        TaskName =  task.Name,
        PreviousStartDate = task.PreviousPeriod.StartDate,
        PreviousEndDate = task.PreviousPeriod.EndDate,
        CurrentStartDate = failProcess ? task.PreviousPeriod.StartDate : task.Period.StartDate,
        CurrentEndDate = failProcess ? task.PreviousPeriod.EndDate : task.Period.EndDate,
        Status = task.HasError || !failProcess ? task.Status : WhatIfStatus.NoChange,
        Reason = task.Error,
        CurrentHUC = new FlexShiftTaskTotalAmount(),
        PreviousHUC = new FlexShiftTaskTotalAmount()
      };
    }

    private FlexShiftReportParameters Map(FlexShiftParameters parameters)
    {
      return new FlexShiftReportParameters
      {
        Curve = parameters.CurveName?.Value ?? string.Empty,
        StartOffset = parameters.StartDateOffset,
        EndOffset = parameters.EndDateOffset,
        KeepOriginalDistribution = parameters.KeepOriginalDistribution
      };
    }
  }
}
