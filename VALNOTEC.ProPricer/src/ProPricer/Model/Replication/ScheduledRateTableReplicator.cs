/*
 * Copies scheduled rate tables into the target library and, through a second replicator, the
 * elements inside each table. Tables sit directly under the library and are placed in
 * Replicator.Target, with a folder override applied on import. Elements sit under a table and go
 * into whichever target table Services.ScheduledRateTable.Resolve maps their source table to. Both
 * replicators match existing targets and test name clashes by name within their parent collection.
 * Both import by exporting a DTO, rewriting it and loading it into the target.
 */
using System;

using VALNOTEC.Core;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Data.Replication;
using VALNOTEC.ProPricer.Model.General;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.Core.Managers;

namespace VALNOTEC.ProPricer.Model.Replication
{
	internal class ScheduledRateTableReplicator : LibraryEntityReplicator<Library, ScheduledRateTable>
	{
		protected override Func<ScheduledRateTable, bool> GetFilter()
		{
			return Filters.ScheduledRateTable;
		}

		protected override DuplicateOptionCallback<ScheduledRateTable> GetDuplicateOptionCallback()
		{
			return DuplicateOptions.ScheduledRateTable;
		}

		protected override NamePromptCallback<ScheduledRateTable> GetNamePromptCallback()
		{
			return DuplicateOptions.ScheduledRateTableNamePrompt;
		}

		protected override ParentFolderOverrideCallback<ScheduledRateTable> GetParentFolderOverrideCallbackCore()
		{
			return ParentFolderOverride.ScheduledRateTable;
		}

		protected override IBusinessObjectCollection<ScheduledRateTable> GetCollection(Library parent)
		{
			return parent.ScheduledRateTables;
		}

		protected override BOManager<ScheduledRateTable> GetManager(LibraryEntityManager container)
		{
			return container.ScheduledRateTable;
		}

		protected override Library ResolveParent(Library source)
		{
			// All tables go to the single target library, regardless of the library they came
			// from.
			return Replicator.Target;
		}

		protected override void ImportContent(ScheduledRateTable source, ScheduledRateTable target,
			bool withNewName, bool promptForNewName, IBusinessObject newNameOriginator)
		{
			// import data
			var dto = source.ExportContent();
			dto.Name = ResolveName(source, target, withNewName, promptForNewName, newNameOriginator);
			dto.FolderId = Services.ResolveFolderId(target, source, GetParentFolderOverrideCallback());
			target.ImportContent(dto);
		}

		protected override IBusinessObject FindTarget(ScheduledRateTable source, Library targetParent)
		{
			return targetParent.ScheduledRateTables.Find(source.Name);
		}

		protected override bool IsDuplicateName(string name, ScheduledRateTable source, Library parent)
		{
			return (parent.ScheduledRateTables.Find(name) != null);
		}

		protected override int GetNameMaxLength(ScheduledRateTable item)
		{
			return (ScheduledRateTable.Properties.NameProperty.GetDescriptor().GetMaxLength(item));
		}
	}

	/// <summary>
	/// Replicates the elements of a scheduled rate table into the table that the source table
	/// resolves to, matching elements by name within that table.
	/// </summary>
	internal class ScheduledRateTableElementReplicator : LibraryEntityReplicator<ScheduledRateTable, ScheduledRateTableElement>
	{
		protected override Func<ScheduledRateTableElement, bool> GetFilter()
		{
			return Filters.ScheduledRateTableElement;
		}

		protected override DuplicateOptionCallback<ScheduledRateTableElement> GetDuplicateOptionCallback()
		{
			return DuplicateOptions.ScheduledRateTableElement;
		}

		protected override NamePromptCallback<ScheduledRateTableElement> GetNamePromptCallback()
		{
			return DuplicateOptions.ScheduledRateTableElementNamePrompt;
		}

		protected override IBusinessObjectCollection<ScheduledRateTableElement> GetCollection(ScheduledRateTable parent)
		{
			return parent.Elements;
		}

		protected override BOManager<ScheduledRateTableElement> GetManager(LibraryEntityManager container)
		{
			// The element manager is reached through the scheduled rate table manager rather than
			// directly from the container.
			return container.ScheduledRateTable.Element;
		}

		protected override ScheduledRateTable ResolveParent(ScheduledRateTable source)
		{
			return Services.ScheduledRateTable.Resolve(source);
		}

		protected override int GetNameMaxLength(ScheduledRateTableElement item)
		{
			return (ScheduledRateTableElement.Properties.NameProperty.GetDescriptor().GetMaxLength(item));
		}

		protected override IBusinessObject FindTarget(ScheduledRateTableElement source, ScheduledRateTable targetParent)
		{
			return (targetParent.Elements.Find(source.Name));
		}

		protected override bool IsDuplicateName(string name, ScheduledRateTableElement source, ScheduledRateTable parent)
		{
			// Name clashes are checked only among the elements of the same target table, so equal
			// names in different tables do not collide.
			return (parent.Elements.Find(name) != null);
		}

		protected override void ImportContent(ScheduledRateTableElement source, ScheduledRateTableElement target,
			bool withNewName, bool promptForNewName, IBusinessObject newNameOriginator)
		{
			// import data
			var dto = source.ExportContent();
			// Only the name is rewritten here; unlike the table import, no folder id is resolved
			// for elements.
			dto.Name = ResolveName(source, target, withNewName, promptForNewName, newNameOriginator);
			target.ImportContent(dto);
		}
	}
}
