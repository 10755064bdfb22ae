/*
 * Copies title tables into the target library and their titles into the matching target tables,
 * treating each table as one decision. Skipping a table calls Services.Title.SkipTable, which
 * records the table in the title replicator's skippedTables. From then on that table's titles are
 * not processed and any title duplicate gets Skip, while titles of other tables get Overwrite.
 * Table compatibility compares the whole title hierarchy by name. Cleanup empties the skipped set
 * before the base cleanup runs.
 */
using System;
using System.Linq;

using VALNOTEC.Core;
using VALNOTEC.Core.Collections;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Data.Replication;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.Core.Managers;
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model.Replication
{
	internal class TitleTableReplicator : LibraryEntityReplicator<Library, TitleTable>
	{
		protected override Func<TitleTable, bool> GetFilter()
		{
			return Filters.TitleTable;
		}

		protected override DuplicateOptionCallback<TitleTable> GetDuplicateOptionCallback()
		{
			return DuplicateOptions.TitleTable;
		}

		protected override NamePromptCallback<TitleTable> GetNamePromptCallback()
		{
			return DuplicateOptions.TitleTableNamePrompt;
		}

		protected override ParentFolderOverrideCallback<TitleTable> GetParentFolderOverrideCallbackCore()
		{
			return ParentFolderOverride.TitleTable;
		}

		protected override IBusinessObjectCollection<TitleTable> GetCollection(Library parent)
		{
			return parent.TitleTables;
		}

		protected override BOManager<TitleTable> GetManager(LibraryEntityManager container)
		{
			return container.TitleTable;
		}

		protected override Library ResolveParent(Library source)
		{
			return Replicator.Target;
		}

		protected override void ImportContent(TitleTable source, TitleTable target,
			bool withNewName, bool promptForNewName, IBusinessObject newNameOriginator)
		{
			// import data
			var dto = source.ExportContent();
			dto.Name = ResolveName(source, target, withNewName, promptForNewName, newNameOriginator);
			dto.FolderId = Services.ResolveFolderId(target, source, GetParentFolderOverrideCallback());
			target.ImportContent(dto);
		}

		protected override IBusinessObject FindTarget(TitleTable source, Library targetParent)
		{
			return targetParent.TitleTables.Find(source.Name);
		}

		protected override bool IsDuplicateName(string name, TitleTable source, Library parent)
		{
			return (parent.TitleTables.Find(name) != null);
		}

		protected override int GetNameMaxLength(TitleTable item)
		{
			return (TitleTable.NameProperty.GetDescriptor().GetMaxLength(item));
		}

		protected override void OnSkip(TitleTable source, TitleTable target, bool isCompatible)
		{
			// make sure all descendant titles are also skipped...
			Services.Title.SkipTable(source);
		}

		protected override void OnOverwrite(TitleTable source, TitleTable target, bool isCompatible)
		{
			if (!isCompatible)
			{
				// Titles are cleared only when the hierarchies differ. A compatible target keeps
				// its titles, and the title replicator then overwrites them one by one.
				target.Elements.DeleteAll();
			}
		}

		protected override bool CanSkip(TitleTable source, TitleTable target, out bool isCompatible)
		{
			// Skip is also allowed when the source table is unused, whereas the overwrite check
			// below looks at whether the target is unused.
			return (base.CanSkip(source, target, out isCompatible) || !IsUsed(source));
		}

		protected override bool CanOverwrite(TitleTable source, TitleTable target, out bool isCompatible)
		{
			return (base.CanOverwrite(source, target, out isCompatible) || !IsUsed(target));
		}

		/// <summary>
		/// Tables match when both hold the same number of titles, every source title name exists in
		/// the target, and each title has a parent of the same name on both sides, or no parent on
		/// either. For example, source A plus B under A against target A plus B under C passes the
		/// count and name checks but fails on B's parent.
		/// </summary>
		protected override bool IsCompatible(TitleTable source, TitleTable target, bool forSkip)
		{
			// make sure records are loaded...
			Replicator.OpenTarget(target);

			// make sure all titles in current folder are defined in replicator...
			if (source.Elements.Count != target.Elements.Count)
			{
				return (false);
			}

			foreach (var sourceTitle in source.Elements.items)
			{
				var targetTitle = target.Elements.Find(sourceTitle.Name);

				if (targetTitle == null)
				{
					return (false);
				}

				// make sure both have parent titles or both don't
				if ((sourceTitle.ParentTitle != null) != (targetTitle.ParentTitle != null))
				{
					return (false);
				}

				// make sure titles are children of matching parents
				if ((sourceTitle.ParentTitle != null) && (sourceTitle.ParentTitle.Name != targetTitle.ParentTitle.Name))
				{
					return (false);
				}
			}

			return (true);
		}
	}

	internal class TitleReplicator : LibraryEntityReplicator<TitleTable, Title>
	{
		/// <summary>
		/// Holds the source tables whose titles must be left alone; SkipTable fills it and Cleanup
		/// empties it.
		/// </summary>
		private SetBuffer<TitleTable> skippedTables = new SetBuffer<TitleTable>(0);

		protected override IBusinessObjectCollection<Title> GetCollection(TitleTable parent)
		{
			return (parent.Elements);
		}

		protected override BOManager<Title> GetManager(LibraryEntityManager container)
		{
			return container.TitleTable.Element;
		}

		protected override TitleTable ResolveParent(TitleTable source)
		{
			return Services.TitleTable.Resolve(source);
		}

		protected override int GetNameMaxLength(Title item)
		{
			return (Title.NameProperty.GetDescriptor().GetMaxLength(item));
		}

		protected override IBusinessObject FindTarget(Title source, TitleTable targetParent)
		{
			return (targetParent.Elements.Find(source.Name));
		}

		protected override bool IsDuplicateName(string name, Title source, TitleTable parent)
		{
			return (parent.Elements.Find(name) != null);
		}

		protected override void ImportContent(Title source, Title target, bool withNewName, bool promptForNewName, IBusinessObject newNameOriginator)
		{
			// import data
			var dto = source.ExportContent();
			dto.Name = ResolveName(source, target, withNewName, promptForNewName, newNameOriginator);
			PrepareContent(dto, source, target);
			target.ImportContent(dto);
		}

		private void PrepareContent(TitleData dto, Title source, Title target)
		{
			// The parent title id points into the source table, so it is swapped for the id of its
			// target counterpart.
			dto.ParentTitleId = ResolveId(dto.ParentTitleId);
		}

		protected override DuplicateOption GetDuplicateOption(Title source, Title target, IBusinessObject duplicate)
		{
			// replicating a title is a whole table decision, make sure the parent was skipped...
			if (skippedTables.Contains(source.Parent))
			{
				// The decision follows the table alone: the target and the duplicate are not
				// consulted, and no single title gets its own prompt.
				return (DuplicateOption.Skip);
			}

			return (DuplicateOption.Overwrite);
		}

		protected override bool IsParentContent()
		{
			return (true);
		}

		protected override bool ShouldProcessItems(TitleTable sourceParent, TitleTable targetParent, bool userSelected)
		{
			// if the table is skipped, skip items
			return (!skippedTables.Contains(sourceParent));
		}

		/// <summary>
		/// Takes effect only for tables whose items have not been processed yet, because
		/// ShouldProcessItems and GetDuplicateOption read the set when they run.
		/// </summary>
		internal void SkipTable(TitleTable sourceTable)
		{
			// remember skipped tables
			skippedTables.Add(sourceTable);
		}

		public override void Cleanup()
		{
			// dispose of skipped tables...
			skippedTables.TrimToZero();

			base.Cleanup();
		}
	}
}
