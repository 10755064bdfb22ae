/*
 * Copies purchase order cost sources of a material into the corresponding target material, handing
 * the cost source replicator base its filter, duplicate and name prompt callbacks, collection and
 * manager. A purchase order is identified by name plus revision, both when finding an existing
 * target and when testing a proposed name.
 */
using System;

using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model.General;
using VALNOTEC.ProPricer.Model.Replication;

namespace VALNOTEC.ProPricer.Model.Replication
{
  internal class PurchaseOrderReplicator : MaterialCostSourceReplicator<PurchaseOrder>
  {
    protected override Func<PurchaseOrder, bool> GetFilter()
    {
      return Filters.PurchaseOrder;
    }

    protected override DuplicateOptionCallback<PurchaseOrder> GetDuplicateOptionCallback()
    {
      return DuplicateOptions.PurchaseOrder;
    }

    protected override NamePromptCallback<PurchaseOrder> GetNamePromptCallback()
    {
      return DuplicateOptions.PurchaseOrderNamePrompt;
    }

    protected override IBusinessObjectCollection<PurchaseOrder> GetCollection(IMaterial parent)
    {
      return parent.CostSources.PurchaseOrders;
    }

    protected override Model.Core.Managers.BOManager<PurchaseOrder> GetManager(Model.Core.Managers.LibraryEntityManager container)
    {
      return container.MaterialLibrary.Material.CostSource.PurchaseOrder;
    }

    protected override IBusinessObject FindTarget(PurchaseOrder source, IMaterial targetParent)
    {
      // Both fields must agree. For example, "PO-17" revision 2 does not match a target "PO-17"
      // revision 1.
      return targetParent.CostSources.PurchaseOrders.Find(source.Name, source.Revision);
    }

    protected override bool IsDuplicateName(string name, PurchaseOrder source, IMaterial parent)
    {
      // A new name conflicts only with an order having that name and the source's revision.
      return parent.CostSources.PurchaseOrders.Find(name, source.Revision) != null;
    }
  }
}
