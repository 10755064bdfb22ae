/*
 * Mutable field bag behind a flex-shift report and the object that snapshots carry; with CS8618
 * silenced, Parameters and the strings can be null until they are assigned.
 */
using System;
using System.Collections.Generic;

namespace VALNOTEC.BELROTIX.Estimator.Domain.WhatIfs.Model
{
  public sealed class FlexShiftReportData
  {
#pragma warning disable CS8618
    public WhatIfStatus Status;
    public bool HasOnlyRespreadChanges;
    public DateTime PreviousProposalStartDate;
    public DateTime PreviousProposalEndDate;
    public DateTime CurrentProposalStartDate;
    public DateTime CurrentProposalEndDate;
    public string DateType;
    public FlexShiftReportParameters Parameters;
    public List<FlexShiftReportRecord> Records;
#pragma warning restore CS8618

  }
}
