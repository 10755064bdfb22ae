/*
 * One task row of a flex-shift report, placing its previous and current dates and HUC totals side
 * by side with a status and a reason.
 */
using System;

namespace VALNOTEC.BELROTIX.Estimator.Domain.WhatIfs.Model
{
  public sealed class FlexShiftReportRecord
  {

#pragma warning disable CS8618
    public string PBSName;
    public string TaskName;
    public DateTime PreviousStartDate;
    public DateTime PreviousEndDate;
    public DateTime CurrentStartDate;
    public DateTime CurrentEndDate;
    public FlexShiftTaskTotalAmount PreviousHUC;
    public FlexShiftTaskTotalAmount CurrentHUC;
    public WhatIfStatus Status;
    public string Reason;
#pragma warning restore CS8618

  }
}
