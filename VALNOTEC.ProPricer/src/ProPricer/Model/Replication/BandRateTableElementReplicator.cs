/*
 * Copies the elements of a band rate table into the matching band rate table on the target side.
 * Elements carry no name of their own, so they are identified and matched by their rate band. The
 * target parent comes from Services.BandRateTable.Resolve, and an existing target element is
 * looked up by the source's rate band mapped to the target. ImportContent chooses the element's
 * rate band id. PrepareContent then remaps the currency and every composite-rate reference before
 * the DTO is imported.
 */
using VALNOTEC.Core;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model.Core.Managers;
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model.Replication
{
  internal class BandRateTableElementReplicator : LibraryEntityReplicator<BandRateTable, BandRateTableElement>
  {
    protected override System.Func<BandRateTableElement, bool> GetFilter()
    {
      return Filters.BandRateTableElement;
    }

    protected override DuplicateOptionCallback<BandRateTableElement> GetDuplicateOptionCallback()
    {
      return DuplicateOptions.BandRateTableElement;
    }

    protected override IBusinessObjectCollection<BandRateTableElement> GetCollection(BandRateTable parent)
    {
      return parent.Elements;
    }

    protected override BOManager<BandRateTableElement> GetManager(LibraryEntityManager container)
    {
      return container.BandRateTable.Element;
    }

    protected override BandRateTable ResolveParent(BandRateTable source)
    {
      // The parent is the target-side counterpart of the source's band rate table, as mapped by
      // Services.
      return Services.BandRateTable.Resolve(source);
    }

    protected override IBusinessObject FindTarget(BandRateTableElement source, BandRateTable targetParent)
    {
      // The source rate band is mapped to its target-side counterpart first, because the target
      // table's elements reference target rate bands.
      var sourceRateBand = Services.RateBand.Resolve(source.RateBand);
      return targetParent.Elements.Find(sourceRateBand);
    }

    protected override string GetItemIdentification(BandRateTableElement item)
    {
      // Used to identify an element, for instance in duplicate prompts, by its rate band name.
      return item.RateBand.Name;
    }

    protected override void ImportContent(BandRateTableElement source, BandRateTableElement target, bool withNewName, bool promptForNewName, IBusinessObject newNameOriginator)
    {
      BandRateTableElementData dto = source.ExportContent();

      // A new target gets a rate band id resolved from the source id, or a newly created one when
      // withNewName is set, possibly after prompting. An existing target keeps its own rate band,
      // so overwriting never moves an element to another band.
      if (target.IsNew())
      {
        if (withNewName)
          dto.RateBandId = Services.RateBand.ResolveNewId(dto.RateBandId, promptForNewName, newNameOriginator);
        else
          dto.RateBandId = Services.RateBand.ResolveId(dto.RateBandId);
      }
      else
        dto.RateBandId = target.DataBuffer.RateBand.Id;

      this.PrepareContent(dto, source, target);

      target.ImportContent(dto);
    }

    private void PrepareContent(BandRateTableElementData dto, BandRateTableElement source, BandRateTableElement target)
    {
      // The currency id is remapped with the source's rate type taken into account.
      dto.CurrencyId = Services.ResolveRateTableElementCurrencyId(source.RateType, dto.CurrencyId);

      // Each composite rate's source rate band id is translated in three steps. The source rate
      // band is recovered, and the source table's element for that band is located. That element
      // is then resolved through this replicator, and the result's rate band id is used in the
      // copy.
      Services.PrepareDto(ref dto.CompositeRates, sourceRateBandId =>
      {
        var sourceRateBand = Services.RateBand.GetSource(sourceRateBandId);
        var sourceElement = source.Parent.Elements.Find(sourceRateBand).Value();

        return this.Resolve(sourceElement).RateBand.Id;
      });
    }

    
    protected override bool IsCompatible(BandRateTableElement source, BandRateTableElement target, bool forSkip)
    {
      // An existing element is compatible only when Type, RateType and RateCurrency all match;
      // forSkip plays no part.
      return ((target.Type == source.Type) && (target.RateType == source.RateType) && (target.RateCurrency == source.RateCurrency));
    }
  }
}
