/*
 * Report-wide status plus the record list; ResourceChangesReport and its builder fill both.
 */
using System.Collections.Generic;

namespace VALNOTEC.BELROTIX.Estimator.Domain.WhatIfs.Model
{
  public sealed class ResourceChangesReportData
  {

    #pragma warning disable CS8618
    public WhatIfStatus Status;
    public List<ResourceChangesReportRecord> Records;
    #pragma warning restore CS8618

  }
}
