/*
 * Copies the "other cost" cost sources of a material into the corresponding target material,
 * giving the shared cost source replicator its filter, prompts, collection and manager. Both
 * target lookup and duplicate name checks match on name together with revision.
 */
using System;

using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model.General;
using VALNOTEC.ProPricer.Model.Replication;

namespace VALNOTEC.ProPricer.Model.Replication
{
  internal class OtherCostReplicator : MaterialCostSourceReplicator<OtherCost>
  {
    protected override Func<OtherCost, bool> GetFilter()
    {
      return Filters.OtherCost;
    }

    protected override DuplicateOptionCallback<OtherCost> GetDuplicateOptionCallback()
    {
      return DuplicateOptions.OtherCost;
    }

    protected override NamePromptCallback<OtherCost> GetNamePromptCallback()
    {
      return DuplicateOptions.OtherCostNamePrompt;
    }

    protected override IBusinessObjectCollection<OtherCost> GetCollection(IMaterial parent)
    {
      return parent.CostSources.OtherCosts;
    }

    protected override Model.Core.Managers.BOManager<OtherCost> GetManager(Model.Core.Managers.LibraryEntityManager container)
    {
      return container.MaterialLibrary.Material.CostSource.OtherCost;
    }

    protected override IBusinessObject FindTarget(OtherCost source, IMaterial targetParent)
    {
      // An existing target must share both name and revision. For example, a source "Freight"
      // revision B does not match a target "Freight" revision A.
      return targetParent.CostSources.OtherCosts.Find(source.Name, source.Revision);
    }

    protected override bool IsDuplicateName(string name, OtherCost source, IMaterial parent)
    {
      // A proposed name clashes only with an entry that has that name and the source's revision.
      return parent.CostSources.OtherCosts.Find(name, source.Revision) != null;
    }
  }
}
