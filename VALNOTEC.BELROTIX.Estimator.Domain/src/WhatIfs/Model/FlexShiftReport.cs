/*
 * Flex-shift what-if report for one proposal, created only through Factory.Create because the
 * constructor is private. A new report starts with an empty record list and no parameters, and
 * callers fill it through the two Set overloads and Add, each of which rejects null. GetData hands
 * out the live Data object, so a snapshot taken before later Set or Add calls still shows those
 * changes.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

using System;
using System.Collections.Generic;

namespace VALNOTEC.BELROTIX.Estimator.Domain.WhatIfs.Model
{
  public sealed class FlexShiftReport : WhatIfReport
  {
    /// <summary>
    /// Reaches every snapshot through GetCurrentVersion and the base Version property.
    /// </summary>
    public static readonly int CurrentVersion = 1;

    private FlexShiftReport(EntityId id, EntityId proposal) : base(id, proposal)
    {
      // Status, DateType and HasOnlyRespreadChanges stay at their defaults here, and no method of
      // this class writes them.
      Data = new FlexShiftReportData()
      {
        Records = new List<FlexShiftReportRecord>()
      };
    }

    public void Set(FlexShiftReportParameters parameters)
    {
      if (parameters is null) throw new ArgumentNullException(nameof(parameters));

      Data.Parameters = parameters;
    }

    /// <summary>
    /// Copies only the start and end dates of both periods into Data and keeps no reference to the
    /// Period objects.
    /// </summary>
    public void Set(Period previousProposalPeriod, Period currentProposalPeriod)
    {
      if (previousProposalPeriod is null) throw new ArgumentNullException(nameof(previousProposalPeriod));
      if (currentProposalPeriod is null) throw new ArgumentNullException(nameof(currentProposalPeriod));

      Data.PreviousProposalStartDate = previousProposalPeriod.StartDate;
      Data.PreviousProposalEndDate = previousProposalPeriod.EndDate;

      Data.CurrentProposalStartDate = currentProposalPeriod.StartDate;
      Data.CurrentProposalEndDate = currentProposalPeriod.EndDate;
    }

    public void Add(FlexShiftReportRecord record)
    {
      if (record is null) throw new ArgumentNullException(nameof(record));

      Data.Records.Add(record);
    }

    public override WhatIfType Type => WhatIfType.FlexShift;

    protected override int GetCurrentVersion()
    {
      return CurrentVersion;
    }

    public FlexShiftReportData Data { get; }

    public static class Factory
    {
      public static FlexShiftReport Create(EntityId id, EntityId proposal)
      {
        return new FlexShiftReport(id, proposal);
      }
    }

    protected override Object GetData()
    {
      return Data;
    }
  }
}
