/*
 * Abstract base for managers of FWPFormInfo items under a business-entity parent, where each item
 * is initialized by handing its parent to the item's Initialize method.
 */
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model.Core.EntityModels;
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model.Core.Managers
{
  internal abstract class FWPFormInfoManager<TParent, TObject> : BOParentContentManager<TParent, TObject, FWPFormInfoData>
    where TParent : BusinessEntity
    where TObject : FWPFormInfo<TParent, TObject>
  {
    protected override void InitializeItem(TObject target, TParent parent)
      => target.Initialize(parent);
  }
}
