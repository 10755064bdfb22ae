/*
 * Copies TM rate tables into the target library, and their elements into the matching target
 * tables. Each imported table stores its source name in OriginalName, so a later run can find a
 * renamed copy through FindAlternative. Whether a table is compatible depends on its base rate
 * table. Elements are matched by resource, mapped through the base rate table, rather than by
 * name.
 */
using System;
using System.Linq;

using VALNOTEC.Core;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Data.Replication;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.Core.Managers;
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model.Replication
{
	internal class TMRateTableReplicator : LibraryEntityReplicator<Library, TMRateTable>
	{
		protected override Func<TMRateTable, bool> GetFilter()
		{
			return Filters.TMRateTable;
		}

		protected override DuplicateOptionCallback<TMRateTable> GetDuplicateOptionCallback()
		{
			return DuplicateOptions.TMRateTable;
		}

		protected override NamePromptCallback<TMRateTable> GetNamePromptCallback()
		{
			return DuplicateOptions.TMRateTableNamePrompt;
		}

		protected override ParentFolderOverrideCallback<TMRateTable> GetParentFolderOverrideCallbackCore()
		{
			return ParentFolderOverride.TMRateTable;
		}

		protected override IBusinessObjectCollection<TMRateTable> GetCollection(Library parent)
		{
			return parent.ResourceRateTables.TMRateTables;
		}

		protected override BOManager<TMRateTable> GetManager(LibraryEntityManager container)
		{
			return container.ResourceRateTable.TMRateTable;
		}

		protected override Library ResolveParent(Library source)
		{
			return Replicator.Target;
		}

		/// <summary>
		/// Looks for a target table whose OriginalName equals the source's current name. For
		/// example, if source "Labor" was imported as "Labor 2", that copy carries OriginalName
		/// "Labor" and is returned here when CanSkip or CanOverwrite accepts it. Candidates are
		/// tried in collection order and the first one accepted wins. If none is accepted,
		/// isCompatible is false and null is returned.
		/// </summary>
		protected override TMRateTable FindAlternative(TMRateTable source, Library targetParent, out bool isCompatible, bool forSkip)
		{
			var sourceOriginalName = source.Name;

			foreach (var cadidate in GetCollection(targetParent).Items())
			{
				var candidateOriginalName = cadidate.DataBuffer.OriginalName;

				if (candidateOriginalName == sourceOriginalName)
				{
					if (forSkip ? CanSkip(source, cadidate, out isCompatible) : CanOverwrite(source, cadidate, out isCompatible))
					{
						return cadidate;
					}
				}
			}

			isCompatible = false;
			return null;
		}

		protected override bool CanOverwrite(TMRateTable source, TMRateTable target, out bool isCompatible)
		{
			// overwriting an unused rate table is OK too...
			return (base.CanOverwrite(source, target, out isCompatible) || !IsUsed(target));
		}

		/// <summary>
		/// Elements are removed when the base tables differ or the target is unused, so the import
		/// starts from an empty table. A compatible target that is in use keeps its elements.
		/// </summary>
		protected override void OnOverwrite(TMRateTable source, TMRateTable target, bool isCompatible)
		{
			// delete rate table elements
			if (!isCompatible || !IsUsed(target))
			{
				target.Elements.DeleteAll();
			}
		}

		protected override void ImportContent(TMRateTable source, TMRateTable target,
			bool withNewName, bool promptForNewName, IBusinessObject newNameOriginator)
		{
			// import data
			var dto = source.ExportContent();
			// This must run before ResolveName can change dto.Name; the value stored here is what
			// FindAlternative compares against.
			dto.OriginalName = dto.Name;
			dto.Name = ResolveName(source, target, withNewName, promptForNewName, newNameOriginator);
			PrepareContent(dto, source, target);
			dto.FolderId = Services.ResolveFolderId(target, source, GetParentFolderOverrideCallback());
			target.ImportContent(dto);
		}

		private void PrepareContent(TMRateTableData dto, TMRateTable source, TMRateTable target)
		{
			dto.BaseRateTableId = Services.ResolveId(source.BaseRateTable);
		}

		protected override IBusinessObject FindTarget(TMRateTable source, Library targetParent)
		{
			// Searches all of ResourceRateTables rather than the TMRateTables subset that
			// GetCollection uses, so a name held by any table there counts as a match or a clash.
			return targetParent.ResourceRateTables.Find(source.Name);
		}

		protected override bool IsDuplicateName(string name, TMRateTable source, Library parent)
		{
			return (parent.ResourceRateTables.Find(name) != null);
		}

		protected override int GetNameMaxLength(TMRateTable item)
		{
			return (TMRateTable.Properties.NameProperty.GetDescriptor().GetMaxLength(item));
		}

		protected override bool IsCompatible(TMRateTable source, TMRateTable target, bool forSkip)
		{
			// Compatible only when the target already uses the table that the source's base rate
			// table resolves to; forSkip makes no difference.
			return (target.BaseRateTable == Services.Resolve(source.BaseRateTable));
		}
	}

	internal class TMRateTableElementReplicator : LibraryEntityReplicator<TMRateTable, TMRateTableElement>
	{
		protected override Func<TMRateTableElement, bool> GetFilter()
		{
			return Filters.TMRateTableElement;
		}

		protected override DuplicateOptionCallback<TMRateTableElement> GetDuplicateOptionCallback()
		{
			return DuplicateOptions.TMRateTableElement;
		}

		protected override IBusinessObjectCollection<TMRateTableElement> GetCollection(TMRateTable parent)
		{
			return parent.Elements;
		}

		protected override BOManager<TMRateTableElement> GetManager(LibraryEntityManager container)
		{
			return container.ResourceRateTable.TMRateTable.Element;
		}

		protected override TMRateTable ResolveParent(TMRateTable source)
		{
			return Services.TMRateTable.Resolve(source);
		}

		protected override string GetItemIdentification(TMRateTableElement item)
		{
			return item.Resource.Name;
		}

		protected override IBusinessObject FindTarget(TMRateTableElement source, TMRateTable targetParent)
		{
			// Follows the source resource to its element in the source's base rate table and
			// resolves that element into the target. The target table's element for the resolved
			// element's resource is the match.
			var sourceResource = source.Resource;
			var baseElement = source.Parent.BaseRateTable.Elements.Find(sourceResource).Value();
			var baseTarget = Services.Resolve(baseElement);
			var resource = baseTarget.Resource;
			return (targetParent.Elements.Find(resource));
		}

		protected override void ImportContent(TMRateTableElement source, TMRateTableElement target,
			bool withNewName, bool promptForNewName, IBusinessObject newNameOriginator)
		{
			// import resource
			var dto = source.ExportContent();

			// Only a new target needs a resource chosen. It comes from the source's base element:
			// a newly created counterpart when withNewName is set, otherwise the existing resolved
			// one.
			if (target.IsNew())
			{
				var resource = source.ParentLibrary.Resources.Find(dto.ResourceId).Value();
				var baseElement = source.Parent.BaseRateTable.Elements.Find(resource).Value();

				if (withNewName)
				{
					dto.ResourceId = Services.ResolveNew(baseElement, promptForNewName, newNameOriginator).Resource.Id;
				}
				else
				{
					dto.ResourceId = Services.Resolve(baseElement).Resource.Id;
				}
			}
			else
			{
				dto.ResourceId = target.DataBuffer.Resource.Id;
			}

			Services.PrepareDto(dto, source);

			// import element
			target.ImportContent(dto);
		}

		protected override bool IsCompatible(TMRateTableElement source, TMRateTableElement target, bool forSkip)
		{
			// The rate type switch is checked in opposite directions: overwrite needs a safe
			// switch from target to source, skip needs one from source to target.
			if (!forSkip)
			{
				return (CanSwitch(target, source));
			}

			return (CanSwitch(source, target));
		}

		private static bool CanSwitch(TMRateTableElement from, TMRateTableElement to)
		{
			return (DataExtensions.CanSafeSwitchTo(from.RateType, to.RateType));
		}
	}
}
