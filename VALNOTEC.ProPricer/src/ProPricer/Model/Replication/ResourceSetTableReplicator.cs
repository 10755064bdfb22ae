/*
 * Copies resource set tables into the replicator's target library through the
 * LibraryEntityReplicator hooks. The filter, the duplicate and name-prompt callbacks and the
 * folder override all come from the shared ResourceSetTable entries. An existing target, or a
 * clash with a proposed name, is found by name in the target library's ResourceSetTables. Import
 * exports the source to a DTO, puts in the resolved name and target folder id, and loads the DTO
 * into the target.
 */
using System;

using VALNOTEC.Core;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Data.Replication;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.Core.Managers;
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model.Replication
{
	internal class ResourceSetTableReplicator : LibraryEntityReplicator<Library, ResourceSetTable>
	{
		protected override Func<ResourceSetTable, bool> GetFilter()
		{
			return Filters.ResourceSetTable;
		}

		protected override DuplicateOptionCallback<ResourceSetTable> GetDuplicateOptionCallback()
		{
			return DuplicateOptions.ResourceSetTable;
		}

		protected override NamePromptCallback<ResourceSetTable> GetNamePromptCallback()
		{
			return DuplicateOptions.ResourceSetTableNamePrompt;
		}

		protected override ParentFolderOverrideCallback<ResourceSetTable> GetParentFolderOverrideCallbackCore()
		{
			return ParentFolderOverride.ResourceSetTable;
		}

		protected override IBusinessObjectCollection<ResourceSetTable> GetCollection(Library parent)
		{
			return (parent.ResourceSetTables);
		}

		protected override BOManager<ResourceSetTable> GetManager(LibraryEntityManager container)
		{
			return container.ResourceSetTable;
		}

		protected override Library ResolveParent(Library source)
		{
			// The parent is always the replicator's target library; the source library argument
			// plays no part.
			return Replicator.Target;
		}

		protected override void ImportContent(ResourceSetTable source, ResourceSetTable target,
			bool withNewName, bool promptForNewName, IBusinessObject newNameOriginator)
		{
			// *** import data ***
			var dto = source.ExportContent();
			// The exported DTO carries the source's own name and folder, so both are replaced
			// before ImportContent writes it into the target.
			dto.Name = ResolveName(source, target, withNewName, promptForNewName, newNameOriginator);
			dto.FolderId = Services.ResolveFolderId(target, source, GetParentFolderOverrideCallback());
			target.ImportContent(dto);
		}

		protected override IBusinessObject FindTarget(ResourceSetTable source, Library targetParent)
		{
			return (targetParent.ResourceSetTables.Find(source.Name));
		}

		protected override bool IsDuplicateName(string name, ResourceSetTable source, Library parent)
		{
			return (parent.ResourceSetTables.Find(name) != null);
		}

		protected override int GetNameMaxLength(ResourceSetTable item)
		{
			return (ResourceSetTable.Properties.NameProperty.GetDescriptor().GetMaxLength(item));
		}
	}
}
