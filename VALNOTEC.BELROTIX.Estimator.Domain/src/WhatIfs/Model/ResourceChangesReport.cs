/*
 * Resource-changes what-if report for one proposal, created only through Factory.Create. Unlike
 * the flex-shift report, it starts with Status NoChange and offers only Add, which rejects null.
 * ResourceChangesReportBuilder overwrites that status and adds one record per result item.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

using System;
using System.Collections.Generic;

namespace VALNOTEC.BELROTIX.Estimator.Domain.WhatIfs.Model
{
  public sealed class ResourceChangesReport : WhatIfReport
  {
    public static readonly int CurrentVersion = 1;

    private ResourceChangesReport(EntityId id, EntityId proposal) : base(id, proposal)
    {
      Data = new ResourceChangesReportData()
      {
        Records = new List<ResourceChangesReportRecord>(),
        Status = WhatIfStatus.NoChange
      };
    }

    public void Add(ResourceChangesReportRecord record)
    {
      if (record is null) throw new ArgumentNullException(nameof(record));

      Data.Records.Add(record);
    }

    public override WhatIfType Type => WhatIfType.ResourceChanges;

    protected override int GetCurrentVersion()
    {
      return CurrentVersion;
    }

    public ResourceChangesReportData Data { get; }

    public static class Factory
    {
      public static ResourceChangesReport Create(EntityId id, EntityId proposal)
      {
        return new ResourceChangesReport(id, proposal);
      }
    }

    /// <summary>
    /// Returns the live Data object, so a snapshot shares this record list instead of copying it.
    /// </summary>
    protected override Object GetData()
    {
      return Data;
    }
  }
}
