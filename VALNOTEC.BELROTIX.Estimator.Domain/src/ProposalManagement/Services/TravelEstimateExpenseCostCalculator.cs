/*
 * Works out the cost quantity and rate for one travel estimate expense line. A stored override on
 * the expense is used first, then a rate-table period rate or a quantity formula, then a default.
 * The rate table and proposal travel settings are fixed when the calculator is built. Set replaces
 * the per-expense inputs, so one instance can be reused across expenses. Set must run before
 * GetCostInfo. SetTimeFrame and SetProposalProperties are optional and only affect which period
 * rate is picked. Rental cars take their own path and can split days into daily, weekly and
 * monthly quantities, each priced by a car count derived from people per car.
 */
using System;
using System.Linq;
using VALNOTEC.BELROTIX.Estimator.Data.Proposal;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using VALNOTEC.ProPricer.Data;


namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
  public partial class TravelEstimateExpenseCostCalculator
  {
    /// <summary>
    /// These two are checked for null once in the constructor and never reassigned; the
    /// expense-specific fields below change with each call to Set.
    /// </summary>
    private ProposalTravelInfoSnapshot settings;
    private TravelRateTableSnapshot rateTable;
    private TravelEstimateExpenseSnapshot travelEstimateExpense;
    private TravelExpenseDefinitionSnapshot expenseDefinition;
    private TravelRateTableSnapshot.TravelElementExpenseSnapshot elementExpense;
    private TimePeriod proposalTimePeriod;
    private int fiscalOffset;
    /// <summary>
    /// While this stays Undefined, GetRate never looks up a period rate and falls back to the
    /// default rate.
    /// </summary>
    private TimeFrame timeFrame = TimeFrame.Undefined;

    #region Constructor
    public TravelEstimateExpenseCostCalculator(TravelRateTableSnapshot rateTable, ProposalTravelInfoSnapshot settings)
    {
      this.rateTable = rateTable ?? throw new ArgumentNullException(nameof(rateTable));
      this.settings = settings ?? throw new ArgumentNullException(nameof(settings));
    }
    #endregion

    #region Set current expense info
    /// <summary>
    /// The expense and element may be null, in which case quantities come from formulas and rates
    /// fall back to zero; only the definition is required.
    /// </summary>
    public void Set(TravelEstimateExpenseSnapshot travelEstimateExpense, TravelRateTableSnapshot.TravelElementExpenseSnapshot elementExpense, TravelExpenseDefinitionSnapshot expenseDefinition, short people = 1, double days = 1)
    {
      this.expenseDefinition = expenseDefinition ?? throw new ArgumentNullException(nameof(expenseDefinition));
      this.travelEstimateExpense = travelEstimateExpense;
      this.elementExpense = elementExpense;
      this.People = people;
      this.Days = days;
    }
    #endregion

    #region Set Proposal Period
    public void SetTimeFrame(TimeFrame timeFrame)
    {
      this.timeFrame = timeFrame;
    }

    /// <summary>
    /// Only fiscalOffset is read here, by GetRate when the rate table is yearly.
    /// </summary>
    public void SetProposalProperties(DateTime proposalStart, DateTime proposalEnd, int fiscalOffset)
    {
      this.proposalTimePeriod = new TimePeriod(unit: TimeUnit.Day, start: new TimeFrame(proposalStart), end: new TimeFrame(proposalEnd));
      this.fiscalOffset = fiscalOffset;
    }
    #endregion

    #region Cost Info
    /// <summary>
    /// Builds the result in a fixed order: identity fields from the definition, then either the
    /// rental-car split or a single rate and quantity, then the per-diem day weighting.
    /// </summary>
    public TravelEstimateExpenseCostInfo GetCostInfo()
    {
      Validate();

      var result = new TravelEstimateExpenseCostInfo();
      result.ExpenseDefinitionId = (EntityId)expenseDefinition.Id;
      result.Name = expenseDefinition.Name;
      result.Position = expenseDefinition.Position;
      result.Type = expenseDefinition.Type;

      // Rental cars return straight after their split so the per-diem and single-quantity logic
      // below never touches them.
      if (Type.IsRentalCar())
      {
        CalcRentalCar(result);
        return result;
      }

      result.Rate = GetRate();
      result.CostQuantity = result.Quantity = GetQuantity();

      // A zero quantity, for example mileage with no stored quantity, leaves CostQuantity at zero
      // and skips the per-diem weighting.
      if (result.Quantity == 0)
      {
        return result;
      }

      if (Type.IsPerDiem())
      {
        if (People == 0)
        {
          return result;
        }

        // Quantity is a double, so this divides in floating point. For example, 6 days for 2
        // people gives 3 days per person. With first and last percents of 0.75 this becomes 0.75 +
        // 0.75 + 1 = 2.5, so CostQuantity = 2 × 2.5 = 5.
        var daysPerPerson = Math.Abs(result.Quantity / People);
        var costDays = daysPerPerson <= 1
          ? daysPerPerson * settings.PerDiemSingleDayPercent
          : settings.PerDiemFirstDayPercent
            + Math.Min(daysPerPerson - 1, 1) * settings.PerDiemLastDayPercent
            + Math.Max(daysPerPerson - 2, 0);

        // The weighting runs on the absolute value, and the sign is put back here so credits stay
        // negative.
        if (result.Quantity < 0)
        {
          costDays = -costDays;
        }

        result.CostQuantity = People * costDays;
      }

      return result;
    }

    private void Validate()
    {
      if (expenseDefinition == null)
      {
        throw new ArgumentNullException(nameof(expenseDefinition));
      }
    }
    #endregion

    #region Rental Car
    /// <summary>
    /// Quantity is always the daily part. Weekly and monthly parts and rates are only filled in
    /// when the rate table enables those quantities.
    /// </summary>
    private void CalcRentalCar(TravelEstimateExpenseCostInfo result)
    {
      result.CostQuantity = result.Quantity = GetRentalCarQty();
      result.Rate = GetRentalCarRate();

      if (EnableWeeklyQty)
      {
        result.Quantity2 = GetRentalCarWeeklyQty();
        result.Rate2 = ActualRate2;
      }

      if (EnableMonthlyQty)
      {
        result.Quantity3 = GetRentalCarMonthlyQty();
        result.Rate3 = ActualRate3;
      }
    }

    /// <summary>
    /// A stored weekly quantity wins. With a stored expense but no weekly value, the remainder of
    /// the total after the daily quantity is used. With no expense, whole weeks times cars is used.
    /// </summary>
    private double GetRentalCarWeeklyQty()
    {
      var quantity2 = travelEstimateExpense?.Quantity2;
      if (quantity2.HasValue)
      {
        return quantity2.Value;
      }

      if (travelEstimateExpense != null)
      {
        return CalcRentalCarTotalQty() - travelEstimateExpense.Quantity;
      }

      return CalcRentalCarQty(Weeks);
    }

    private double GetRentalCarMonthlyQty()
    {
      var quantity3 = travelEstimateExpense?.Quantity3;
      if (quantity3.HasValue)
      {
        return quantity3.Value;
      }

      if (travelEstimateExpense != null)
      {
        return CalcRentalCarTotalQty() - travelEstimateExpense.Quantity;
      }

      return CalcRentalCarQty(Months);
    }

    /// <summary>
    /// With nothing stored, the daily part is the days left after whole months and weeks. For
    /// example, 40 days with 30-day months, 7-day weeks, both splits enabled and 2 cars gives 2 ×
    /// (40 − 30 − 7) = 6.
    /// </summary>
    private double GetRentalCarQty()
    {
      var quantity = travelEstimateExpense?.Quantity;

      if (EnableMonthlyQty)
      {
        if (quantity.HasValue)
        {
          return quantity.Value;
        }

        if (travelEstimateExpense?.Quantity3 != null)
        {
          return CalcRentalCarTotalQty() - travelEstimateExpense.Quantity3.Value;
        }

        return CalcRentalCarQty(Days - MonthlyDays - (EnableWeeklyQty ? WeeklyDays : 0));
      }

      if (EnableWeeklyQty)
      {
        if (quantity.HasValue)
        {
          return quantity.Value;
        }

        if (travelEstimateExpense?.Quantity2 != null)
        {
          return CalcRentalCarTotalQty() - travelEstimateExpense.Quantity2.Value;
        }

        return CalcRentalCarQty(Days - WeeklyDays);
      }

      // With no split enabled, stored split quantities are folded back into the single daily
      // quantity.
      if (quantity.HasValue && travelEstimateExpense?.Quantity3 != null)
      {
        return quantity.Value + travelEstimateExpense.Quantity3.Value;
      }

      if (quantity.HasValue && travelEstimateExpense?.Quantity2 != null)
      {
        return quantity.Value + travelEstimateExpense.Quantity2.Value;
      }

      return quantity ?? CalcRentalCarTotalQty();
    }

    /// <summary>
    /// When days span a month or week but that quantity is not split out, the whole daily quantity
    /// is priced at the monthly or weekly rate.
    /// </summary>
    private double GetRentalCarRate()
    {
      if (!EnableMonthlyQty && UseMonthlyRate)
      {
        return ActualRate3;
      }

      if (!EnableWeeklyQty && UseWeeklyRate)
      {
        return ActualRate2;
      }

      return ActualRate;
    }
    #endregion

    #region Quantity and Rate
    private double GetQuantity()
    {
      if (Type.IsRentalCar())
      {
        return GetRentalCarQty();
      }

      // Mileage has no formula fallback, so it is zero unless the expense stores a quantity.
      if (Type.IsMileage())
      {
        return travelEstimateExpense?.Quantity ?? 0;
      }

      return travelEstimateExpense?.Quantity ?? CalcQuantity();
    }

    private double GetRate()
    {
      if (Type.IsRentalCar())
      {
        return GetRentalCarRate();
      }

      return ActualRate;
    }

    /// <summary>
    /// For example, with Days 5 and People 2, PeopleDaysExceptLast gives 4 × 2 = 8, and
    /// FirstAndLastDays with Days 1 gives 1.
    /// </summary>
    private double CalcQuantity()
    {
      switch (GetFormula())
      {
        case TravelExpenseQtyFormula.Zero:
          return 0;
        case TravelExpenseQtyFormula.One:
          return 1;
        case TravelExpenseQtyFormula.People:
          return People;
        case TravelExpenseQtyFormula.Days:
          return Days;
        case TravelExpenseQtyFormula.PeopleDays:
          return People * Days;
        case TravelExpenseQtyFormula.PeopleDaysExceptLast:
          return Math.Max(Days - 1, 0) * People;
        case TravelExpenseQtyFormula.FirstAndLastDays:
          return Math.Min(Days, 2);
        case TravelExpenseQtyFormula.DaysExceptFirstAndLast:
          return Math.Max(Days - 2, 0);
        case TravelExpenseQtyFormula.PeopleFirstAndLastDays:
          return People * Math.Min(Days, 2);
        case TravelExpenseQtyFormula.PeopleDaysExceptFirstAndLast:
          return People * Math.Max(Days - 2, 0);
        default:
          throw new InvalidOperationException();
      }
    }

    /// <summary>
    /// Miscellaneous expenses take the proposal-wide formula; all others use the formula on their
    /// definition.
    /// </summary>
    private TravelExpenseQtyFormula GetFormula()
    {
      if (expenseDefinition.Type.IsMiscellaneous())
      {
        return (TravelExpenseQtyFormula)settings.MiscQtyFormula;
      }

      return expenseDefinition.DefaultQuantityFormula;
    }
    #endregion

    #region Parameter Inputs
    internal TravelExpenseType Type => expenseDefinition.Type;
    internal short People { get; private set; }
    internal double Days { get; private set; }
    #endregion

    #region Calculator Constants
    internal double DaysPerWeek => rateTable.DaysPerWeek;
    internal double DaysPerMonth => rateTable.DaysPerMonth;

    internal bool EnableWeeklyRate => rateTable.EnableWeeklyRentalCarRate;
    internal bool EnableWeeklyQty => rateTable.EnableWeeklyRentalCarQuantity;
    internal bool EnableMonthlyRate => rateTable.EnableMonthlyRentalCarRate;
    internal bool EnableMonthlyQty => rateTable.EnableMonthlyRentalCarQuantity;
    internal byte PeoplePerCar => settings.PeoplePerCar;
    /// <summary>
    /// Rounds up by whole cars, so 5 people at 2 per car gives (4 / 2) + 1 = 3.
    /// </summary>
    private int Cars => ((People - 1) / PeoplePerCar) + 1;
    #endregion

    #region Weeks and Months
    /// <summary>
    /// The comparison is strict, so exactly DaysPerWeek days, for example 7 of 7, counts no weeks.
    /// </summary>
    private bool HasWeeklyDays => Days > DaysPerWeek;

    private double WeeklyDays
    {
      get
      {
        if (!HasWeeklyDays)
        {
          return 0;
        }

        // When the monthly rate or monthly quantity applies, whole months are removed first, so weeks
        // count only the remainder. For example, 40 days leaves 10, which is 1 week, or 7 days.
        return UseMonthlyRate || EnableMonthlyQty
          ? Math.Floor((Days - (Months * DaysPerMonth)) / DaysPerWeek) * DaysPerWeek
          : Math.Floor(Days / DaysPerWeek) * DaysPerWeek;

      }
    }

    /// <summary>
    /// Counts the same weeks that WeeklyDays measures in days, so 40 days with 30-day months gives
    /// 1.
    /// </summary>
    private double Weeks
    {
      get
      {
        if (!HasWeeklyDays)
        {
          return 0;
        }

        return UseMonthlyRate || EnableMonthlyQty
          ? Math.Floor((Days - (Months * DaysPerMonth)) / DaysPerWeek)
          : Math.Floor(Days / DaysPerWeek);
      }
    }

    private bool UseWeeklyRate => EnableWeeklyRate && HasWeeklyDays;

    private bool HasMonthlyDays => Days > DaysPerMonth;

    /// <summary>
    /// For example, 65 days with 30-day months gives 60.
    /// </summary>
    private double MonthlyDays
    {
      get
      {
        if (!HasMonthlyDays)
        {
          return 0;
        }

        return Math.Floor(Days / DaysPerMonth) * DaysPerMonth;
      }
    }

    private double Months
    {
      get
      {
        if (!HasMonthlyDays)
        {
          return 0;
        }

        return Math.Floor(Days / DaysPerMonth);
      }
    }

    private bool UseMonthlyRate => EnableMonthlyRate && HasMonthlyDays;
    #endregion

    #region Actual Rate
    internal enum ExpenseRateType
    {
      None,
      Weekly,
      Monthly
    }
    internal double ActualRate => GetRate(travelEstimateExpense?.Rate, elementExpense?.RateInfo?.DefaultRate
      , elementExpense?.RateInfo?.Rates, ExpenseRateType.None);

    internal double ActualRate2 => GetRate(travelEstimateExpense?.Rate2, ActualWeeklyRate2, elementExpense?.RateInfo2?.Rates, ExpenseRateType.Weekly);

    internal double ActualRate3 => GetRate(travelEstimateExpense?.Rate3, ActualMonthlyRate3, elementExpense?.RateInfo3?.Rates, ExpenseRateType.Monthly);

    internal double ActualWeeklyRate2 => elementExpense?.RateInfo2?.DefaultRate ?? ActualRate;

    /// <summary>
    /// With no monthly default, the monthly rate inherits the weekly rate when weekly rates are
    /// enabled, otherwise the daily rate.
    /// </summary>
    internal double ActualMonthlyRate3 => elementExpense?.RateInfo3?.DefaultRate ?? (EnableWeeklyRate ? ActualWeeklyRate2 : ActualRate);

    /// <summary>
    /// When the rate table has a timescale and a time frame is set, the rate of the table period
    /// holding that frame (fiscal years for a yearly table) replaces the default.
    /// </summary>
    private double GetRate(double? rate, double? defaultRate, System.Collections.Generic.IList<RateSnapshot> rates, ExpenseRateType rateType)
    {
      // A rate stored on the expense always overrides both table period rates and defaults.
      if (rate.HasValue)
      {
        return rate.Value;
      }

      if (rates != null && rateTable.Timescale != TimeUnit.Undefined && timeFrame != TimeFrame.Undefined)
      {
        var month = new TimeFrame(timeFrame.Start, TimeUnit.Month);
        var period = (rateTable.Timescale == TimeUnit.Year ? month + fiscalOffset : month).ConvertTo(rateTable.Timescale);
        // Each stored period is converted to the table's timescale and compared, and the first
        // match wins.
        var periodRate = rates.FirstOrDefault(r => new TimeFrame(r.Period, rateTable.Timescale) == period);

        if (periodRate != null)
        {
          return periodRate.Value;
        }
      }

      // With no period match and no default, the rate is zero.
      return defaultRate ?? 0;
    }
    #endregion

    private double CalcRentalCarTotalQty() => CalcRentalCarQty(Days);

    private double CalcRentalCarQty(double periodCount) => Cars * periodCount;
  }
}
