/*
 * Data buffer for resource assignments: holds assignment info, a scheduled rate reference, an
 * optional discount, a spread and an amount type. Info and Spread are set up against the owner in
 * Initialize and rebound or recreated in InitializeClone. Info is disposed before the base buffer.
 */
using VALNOTEC.Core;
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model.Core.DataBuffers
{
  public class ResourceAssignmentBaseDataBuffer : BODataBuffer
  {
    #region "Fields"
    
    internal ResourceAssignmentInfoBuffer Info;

    ScheduledRateTableElement scheduledRate;

    internal double? Discount;

    internal SpreadBuffer Spread;

    internal Data.ResourceAmountType AmountType;
    
    #endregion

    #region "Internal properties"
    
    internal ScheduledRateTableElement ScheduledRate
    {
      get { return this.scheduledRate; }
      set { SetReferenceField(ref this.scheduledRate, value); }
    }
    
    #endregion

    #region "Constructors"
    
    internal ResourceAssignmentBaseDataBuffer()
    {
    }
    
    #endregion

    #region "Overridden methods"
    
    internal override void Initialize(BusinessObject owner)
    {
      base.Initialize(owner);

      Info.Initialize(this);

      // The owner must implement ISpreadContainer; the cast throws otherwise.
      Spread = new SpreadBuffer((ISpreadContainer)owner);
    }

    protected override void InitializeClone()
    {
      base.InitializeClone();

      Info.InitializeClone(this);
      // The clone gets a spread from Spread.Clone() in place of the one taken over from the
      // source.
      Spread = Spread.Clone();
    }

    internal override void Dispose()
    {
      // Info is released before the base buffer's own disposal runs.
      Info.Dispose();

      base.Dispose();
    }
    
    #endregion
  }
}
