/*
 * Replicates the elements of an assembly into the matching replicated target assembly. Assemblies
 * whose elements the assembly service refuses are skipped. A target element is matched by its
 * resolved material. On import, a new target takes the resolved id of the source material, while
 * an existing target keeps the material it already references.
 */
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Model.Core.Managers;
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model.Replication
{
	internal sealed class AssemblyElementReplicator:
		LibraryEntityReplicator<Assembly, AssemblyElement>
	{
		protected override void ProcessItems(Assembly sourceParent, Assembly targetParent, bool userSelected)
		{
			// Only when this check passes does the base routine run, so otherwise none of the
			// assembly's elements are replicated.
			if(Services.Assembly.CanProcessElements(sourceParent))
				base.ProcessItems(sourceParent, targetParent, userSelected);
		}

		protected override bool IsParentContent()
		{
			return true;
		}

		protected override IBusinessObjectCollection<AssemblyElement> GetCollection(Assembly parent)
		{
			return parent.Elements;
		}

		protected override BOManager<AssemblyElement> GetManager(LibraryEntityManager container)
		{
			return container.MaterialLibrary.Material.Assembly.Element;
		}

		protected override Assembly ResolveParent(Assembly source)
		{
			// Resolve the replicated assembly (replicated by the Material I/O Service). This will handle locking
			return Services.Assembly.Resolve(source);
		}

		protected override IBusinessObject FindTarget(AssemblyElement source, Assembly targetParent)
		{
			// The lookup key is the target-side counterpart of the source element's material, not
			// a name.
			return targetParent.Elements.Find(Services.Resolve(source.Material));
		}

		protected override void ImportContent(AssemblyElement source, AssemblyElement target, bool withNewName, bool promptForNewName, IBusinessObject newNameOriginator)
		{
			var data = source.ExportContent();

			// Only new elements get a newly resolved material reference; an existing target's
			// material is left unchanged by the import.
			if(target.IsNew())
				data.MaterialId = Services.ResolveId(source.Material);
			else
				data.MaterialId = target.DataBuffer.Material.Id;

			target.ImportContent(data);
		}
	}
}
