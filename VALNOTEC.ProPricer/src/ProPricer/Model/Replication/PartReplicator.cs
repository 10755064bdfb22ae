/*
 * Copies parts between material libraries. The class only supplies the part filter, duplicate and
 * name prompt callbacks, the parts collection and the part manager. Everything else is left to the
 * material replication base, with no overwrite, skip or sub-item handling of its own.
 */
using System;

using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model.General;
using VALNOTEC.ProPricer.Model.Replication;

namespace VALNOTEC.ProPricer.Model.Replication
{
  internal class PartReplicator : MaterialReplicator<Part>
  {
    protected override Func<Part, bool> GetFilter()
    {
      return Filters.Part;
    }

    protected override DuplicateOptionCallback<Part> GetDuplicateOptionCallback()
    {
      return DuplicateOptions.Part;
    }

    protected override NamePromptCallback<Part> GetNamePromptCallback()
    {
      return DuplicateOptions.PartNamePrompt;
    }

    protected override IBusinessObjectCollection<Part> GetCollection(MaterialLibrary parent)
    {
      // Parts are read from and written to the Parts collection under each library's Materials.
      return parent.Materials.Parts;
    }

    protected override Model.Core.Managers.BOManager<Part> GetManager(Model.Core.Managers.LibraryEntityManager container)
    {
      return container.MaterialLibrary.Material.Part;
    }
  }
}
