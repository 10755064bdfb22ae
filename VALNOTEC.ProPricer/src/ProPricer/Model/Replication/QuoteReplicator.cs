/*
 * Copies quote cost sources of a material into the corresponding target material, supplying the
 * cost source replicator base with the quote filter, prompts, collection and manager. Quotes are
 * matched, and checked for name clashes, by name together with revision.
 */
using System;

using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model.General;
using VALNOTEC.ProPricer.Model.Replication;

namespace VALNOTEC.ProPricer.Model.Replication
{
  internal class QuoteReplicator : MaterialCostSourceReplicator<Quote>
  {
    protected override Func<Quote, bool> GetFilter()
    {
      return Filters.Quote;
    }

    protected override DuplicateOptionCallback<Quote> GetDuplicateOptionCallback()
    {
      return DuplicateOptions.Quote;
    }

    protected override NamePromptCallback<Quote> GetNamePromptCallback()
    {
      return DuplicateOptions.QuoteNamePrompt;
    }

    protected override IBusinessObjectCollection<Quote> GetCollection(IMaterial parent)
    {
      return parent.CostSources.Quotes;
    }

    protected override Model.Core.Managers.BOManager<Quote> GetManager(Model.Core.Managers.LibraryEntityManager container)
    {
      return container.MaterialLibrary.Material.CostSource.Quote;
    }

    protected override IBusinessObject FindTarget(Quote source, IMaterial targetParent)
    {
      // Name and revision must both match. For example, quote "Q1" revision C does not match "Q1"
      // revision D.
      return targetParent.CostSources.Quotes.Find(source.Name, source.Revision);
    }

    protected override bool IsDuplicateName(string name, Quote source, IMaterial parent)
    {
      // A proposed name clashes only with a quote of that name and the source's revision.
      return parent.CostSources.Quotes.Find(name, source.Revision) != null;
    }
  }
}
