/*
 * Copies burden rate table elements into the matching burden rate table on the target side,
 * identifying each element by its burden pool. The parent comes from
 * Services.BurdenRateTable.Resolve, and an existing element is found by the source's burden pool
 * mapped to the target. ImportContent only adjusts the burden pool id before importing the
 * exported DTO.
 */
using VALNOTEC.Core;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model.Core.Managers;
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model.Replication
{
  internal class BurdenRateTableElementReplicator : LibraryEntityReplicator<BurdenRateTable, BurdenRateTableElement>
  {
    protected override System.Func<BurdenRateTableElement, bool> GetFilter()
    {
      return Filters.BurdenRateTableElement;
    }

    protected override DuplicateOptionCallback<BurdenRateTableElement> GetDuplicateOptionCallback()
    {
      return DuplicateOptions.BurdenRateTableElement;
    }

    protected override IBusinessObjectCollection<BurdenRateTableElement> GetCollection(BurdenRateTable parent)
    {
      return parent.Elements;
    }

    protected override BOManager<BurdenRateTableElement> GetManager(LibraryEntityManager container)
    {
      return container.BurdenRateTable.Element;
    }

    protected override BurdenRateTable ResolveParent(BurdenRateTable source)
    {
      // The parent is the target-side burden rate table mapped by Services from the source table.
      return Services.BurdenRateTable.Resolve(source);
    }

    protected override IBusinessObject FindTarget(BurdenRateTableElement source, BurdenRateTable targetParent)
    {
      // Matching uses the target-side burden pool, since target elements reference target pools.
      var sourceBurdenPool = Services.BurdenPool.Resolve(source.BurdenPool);
      return targetParent.Elements.Find(sourceBurdenPool);
    }

    protected override string GetItemIdentification(BurdenRateTableElement item)
    {
      // Elements are identified by their burden pool's name.
      return item.BurdenPool.Name;
    }

    protected override void ImportContent(BurdenRateTableElement source, BurdenRateTableElement target, bool withNewName, bool promptForNewName, IBusinessObject newNameOriginator)
    {
      BurdenRateTableElementData dto = source.ExportContent();

      // A new target gets the source pool id mapped to the target, or a new pool id when
      // withNewName is set. An existing target keeps its current burden pool.
      if (target.IsNew())
      {
        if (withNewName)
          dto.BurdenPoolId = Services.BurdenPool.ResolveNewId(dto.BurdenPoolId, promptForNewName, newNameOriginator);
        else
          dto.BurdenPoolId = Services.BurdenPool.ResolveId(dto.BurdenPoolId);
      }
      else
        dto.BurdenPoolId = target.DataBuffer.BurdenPool.Id;

      target.ImportContent(dto);
    }
  }
}
