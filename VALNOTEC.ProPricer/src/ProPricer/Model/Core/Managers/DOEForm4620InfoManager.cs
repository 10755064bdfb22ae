/*
 * Abstract base for managers of DOEForm4620Info items under a business-entity parent. Each item is
 * initialized by passing its parent to the item's own Initialize method.
 */
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model.Core.EntityModels;
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model.Core.Managers
{
  internal abstract class DOEForm4620InfoManager<TParent, TObject> : BOParentContentManager<TParent, TObject, DOEForm4620InfoData>
    where TParent : BusinessEntity
    where TObject : DOEForm4620Info<TParent, TObject>
  {
    protected override void InitializeItem(TObject target, TParent parent)
      => target.Initialize(parent);
  }
}
