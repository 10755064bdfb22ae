/*
 * Abstract base for what-if reports, plus the flat snapshot they export. GetSnapshot turns the ids
 * into Guids and the report type into a byte, then asks the subclass for its data object and
 * version number; the data object is passed by reference, not copied.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

using System;

namespace VALNOTEC.BELROTIX.Estimator.Domain.WhatIfs.Model
{
  public sealed class WhatIfReportSnapshot
  {
    public Guid Id;
    public Guid Proposal;
    public Byte Type;
    public Object Data;
    public int Version;
  }

  public abstract class WhatIfReport : AggregateRoot
  {
    protected WhatIfReport(EntityId id, EntityId proposal) : base(id)
    {
      // A null proposal id is refused here, so every report has one.
      Proposal = proposal ?? throw new ArgumentNullException(nameof(proposal));
    }

    public EntityId Proposal { get; }

    public abstract WhatIfType Type { get; }

    protected abstract Object GetData();

    protected abstract int GetCurrentVersion();

    public int Version => GetCurrentVersion();

    public WhatIfReportSnapshot GetSnapshot()
    {
      return new WhatIfReportSnapshot()
      {
        Id = (Guid)id,
        Proposal = (Guid)Proposal,
        Type = (Byte)Type,
        Data = GetData(),
        Version = Version
      };
    }

  }

}
