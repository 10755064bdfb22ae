/*
 * Tracks the objects and collections touched by one cost-info change, then refreshes the
 * collections when the change is committed. Update adds a target to UpdateSet and, unless the
 * change concerns only costs, increments its contentVersion. Commit raises Refresh on each
 * collection in RefreshSet and empties both sets, so the context can be filled again.
 */
using static global::System.FormattableString;

using global::VALNOTEC.Core.Collections;

using global::VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model.Core
{
  internal sealed class CostInfoChangeContext
  {
    #region Protected - Fields

    public readonly CostChangeInfo Info;
    public SetBuffer<CoreObject> UpdateSet = new SetBuffer<CoreObject>();
    public SetBuffer<CoreCollection> RefreshSet = new SetBuffer<CoreCollection>();

    #endregion
    #region Construction

    internal CostInfoChangeContext(CostChangeInfo info)
    {
      this.Info = info;
    }

    #endregion
    #region Implementation - Methods

    internal void Commit()
    {

      foreach(CoreCollection target in this.RefreshSet)
        target.RaiseRefresh();

      this.UpdateSet.Clear();
      this.RefreshSet.Clear();

    }

    internal bool Update<TTarget>(TTarget target)
      where TTarget : CoreObject
    {

      // When Put does not accept the target, the caller gets false and contentVersion is not
      // incremented again for this context.
      if(!this.UpdateSet.Put(target))
        return false;

      // A change of kind Costs leaves contentVersion unchanged. Every other kind increments it.
      if(this.Info != CostChangeInfo.Costs)
        target.contentVersion++;

      return true;

    }

    #endregion

  }
}
