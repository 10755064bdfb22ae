/*
 * Copies CER tables from a source library into the replicator's target library by supplying the
 * table-specific hooks of LibraryEntityReplicator. Finding an existing target and checking a
 * proposed name both look the name up in the target library's CerTables. Content moves as a DTO
 * exported from the source table; its name and folder id are replaced for the target before the
 * DTO is imported.
 */
using System;

using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Data.Replication;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.Core.Managers;
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model.Replication
{
	internal class CerTableReplicator : LibraryEntityReplicator<Library, CerTable>
	{
		protected override Func<CerTable, bool> GetFilter()
		{
			return Filters.CerTable;
		}

		protected override DuplicateOptionCallback<CerTable> GetDuplicateOptionCallback()
		{
			return DuplicateOptions.CerTable;
		}

		protected override NamePromptCallback<CerTable> GetNamePromptCallback()
		{
			return DuplicateOptions.CerTableNamePrompt;
		}

		protected override ParentFolderOverrideCallback<CerTable> GetParentFolderOverrideCallbackCore()
		{
			return ParentFolderOverride.CerTable;
		}

		protected override IBusinessObjectCollection<CerTable> GetCollection(Library parent)
		{
			return (parent.CerTables);
		}

		protected override BOManager<CerTable> GetManager(LibraryEntityManager container)
		{
			return container.CerTable;
		}

		protected override Library ResolveParent(Library source)
		{
			// Every table is placed in the one library held as Replicator.Target, whichever source
			// library is passed in.
			return Replicator.Target;
		}

		protected override void ImportContent(CerTable source, CerTable target,
			bool withNewName, bool promptForNewName, IBusinessObject newNameOriginator)
		{
			// import data
			var dto = source.ExportContent();
			// Name and folder id are overwritten on the exported DTO, so the target takes neither
			// from the source unchanged. The name can differ from the source's when withNewName is
			// set.
			dto.Name = ResolveName(source, target, withNewName, promptForNewName, newNameOriginator);
			dto.FolderId = Services.ResolveFolderId(target, source, GetParentFolderOverrideCallback());
			target.ImportContent(dto);
		}

		protected override IBusinessObject FindTarget(CerTable source, Library targetParent)
		{
			return (targetParent.CerTables.Find(source.Name));
		}

		protected override bool IsDuplicateName(string name, CerTable source, Library parent)
		{
			return (parent.CerTables.Find(name) != null);
		}

		protected override int GetNameMaxLength(CerTable item)
		{
			return (CerTable.Properties.NameProperty.GetDescriptor().GetMaxLength(item));
		}
	}
}
