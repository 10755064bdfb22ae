/*
 * Shapes of one resource-changes report row and its parts. Settings that may be Any are stored as
 * an IsAny flag plus a string Value, and for a non-Any setting the builder puts the resolved name
 * in Value, which is null when the id was not found. Previous and current totals are rounded
 * before they land here.
 */
using System;
using System.Collections.Generic;

namespace VALNOTEC.BELROTIX.Estimator.Domain.WhatIfs.Model
{
  public class ResourceChangesTotalAmount
  {
    #pragma warning disable CS8618
    public double TotalHours;
    public double TotalUnits;
    public double TotalCost;
    public double TotalInput;
    #pragma warning restore CS8618
  }

  public class ResourceChangesReportResourceFieldInfo
  {
    #pragma warning disable CS8618
    public string Name;
    public ResourceChangesReportItemValue Value;
    #pragma warning restore CS8618
  }

  public sealed class ResourceChangesReportItemValue
  {
    public bool IsAny { get; set; }
    public string Value { get; set; }
  }

  public sealed class ResourceChangesReportRecord
  {

    #pragma warning disable CS8618
    public string ResourceType;
    public ResourceChangesReportItemValue ResourceClass;
    public ResourceChangesReportItemValue BurdenPool;
    public ResourceChangesReportItemValue RateBand;
    public ResourceChangesReportItemValue AccountingCalendar;
    public string Resource;
    public List<ResourceChangesReportResourceFieldInfo> ExternalResourceFields;
    public List<ResourceChangesReportResourceFieldInfo> LocalResourceFields;
    public double Factor;
    /// <summary>
    /// The builder falls back to the run's dates when the item has none, so these stay null only if
    /// the run date is also null.
    /// </summary>
    public DateTime? StartDate;
    public DateTime? EndDate;
    public ResourceChangesTotalAmount PreviousHUC;
    public ResourceChangesTotalAmount CurrentHUC;
    public WhatIfStatus Status;
    public string Reason;
    #pragma warning restore CS8618

  }


}
