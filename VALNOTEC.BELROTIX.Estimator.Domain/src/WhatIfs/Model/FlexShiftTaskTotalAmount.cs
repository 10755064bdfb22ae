/*
 * Hours, units and cost totals for one flex-shift task, stored as doubles.
 */
namespace VALNOTEC.BELROTIX.Estimator.Domain.WhatIfs.Model
{
  public class FlexShiftTaskTotalAmount
  {

    #pragma warning disable CS8618
    public double TotalHours;
    public double TotalUnits;
    public double TotalCost;
    #pragma warning restore CS8618

  }
}
