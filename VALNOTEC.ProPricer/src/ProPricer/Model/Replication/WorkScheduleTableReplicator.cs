/*
 * Replicates the work schedule tables of a library into the replicator's target library. A target
 * table is found by exact name. Failing that, it is found by OriginalName, which matches copies
 * imported earlier under a new name. A match counts as compatible only when its algorithm equals
 * the source's algorithm as resolved into the target. On import, the original name is recorded,
 * the final name is chosen, and the algorithm and folder ids are remapped before the content is
 * written.
 */
using System;
using VALNOTEC.Core;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model.Core.Managers;
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model.Replication
{
    internal class WorkScheduleTableReplicator :
        LibraryEntityReplicator<Library, WorkScheduleTable>
    {
        protected override bool IsCompatible(WorkScheduleTable source, WorkScheduleTable target, bool forSkip)
        {
            // forSkip is ignored, so skip and overwrite apply the same algorithm test.
            return target.Algorithm == Services.Algorithm.Resolve(source.Algorithm);
        }

        protected override Func<WorkScheduleTable, bool> GetFilter()
        {
            return Filters.WorkScheduleTable;
        }

        protected override DuplicateOptionCallback<WorkScheduleTable> GetDuplicateOptionCallback()
        {
            return DuplicateOptions.WorkScheduleTable;
        }

        protected override NamePromptCallback<WorkScheduleTable> GetNamePromptCallback()
        {
            return DuplicateOptions.WorkScheduleTableNamePrompt;
        }

        protected override ParentFolderOverrideCallback<WorkScheduleTable> GetParentFolderOverrideCallbackCore()
        {
            return ParentFolderOverride.WorkScheduleTable;
        }

        protected override IBusinessObjectCollection<WorkScheduleTable> GetCollection(Library parent)
        {
            return parent.WorkScheduleTables;
        }

        protected override BOManager<WorkScheduleTable> GetManager(LibraryEntityManager container)
        {
            return container.WorkScheduleTable;
        }

        protected override Library ResolveParent(Library source)
        {
            return Replicator.Target;
        }

        /// <summary>
        /// Only tables whose OriginalName equals the source's current name are candidates. The
        /// first one that passes CanSkip or CanOverwrite, depending on forSkip, is returned. If
        /// none passes, the result is null and isCompatible is false.
        /// </summary>
        protected override WorkScheduleTable FindAlternative(WorkScheduleTable source, Library targetParent, out bool isCompatible, bool forSkip)
        {
            string name = source.Name;
            foreach (var item in GetCollection(targetParent).Items(false, false))
            {
                if (item.DataBuffer.OriginalName == name)
                {
                    if(forSkip ? CanSkip(source, item, out isCompatible) : CanOverwrite(source, item, out isCompatible))
                        return item;
                }
            }

            isCompatible = false;
            return null;
        }

        protected override void ImportContent(WorkScheduleTable source, WorkScheduleTable target, bool withNewName, bool promptForNewName, IBusinessObject newNameOriginator)
        {
            var dto = source.ExportContent();
            // The exported name is saved as OriginalName before ResolveName may replace it. This
            // is what lets FindAlternative later match a renamed copy back to its source name.
            dto.OriginalName = dto.Name;
            dto.Name = ResolveName(source, target, withNewName, promptForNewName, newNameOriginator);

            PrepareContent(dto, source, target);

            // The folder id is resolved for the target table, and the parent folder override
            // callback can redirect it.
            dto.FolderId = Services.ResolveFolderId(target, source, this.GetParentFolderOverrideCallback());
            target.ImportContent(dto, CoreDataFlags.None);
        }

        private void PrepareContent(WorkScheduleTableData dto, WorkScheduleTable source, WorkScheduleTable target)
        {
            // The algorithm id is mapped to the target's algorithm. This is the same mapping that
            // IsCompatible compares against.
            dto.AlgorithmId = Services.Algorithm.ResolveId(dto.AlgorithmId);
        }

        protected override IBusinessObject FindTarget(WorkScheduleTable source, Library targetParent)
        {
            return targetParent.WorkScheduleTables.Find(source.Name);
        }

        protected override bool IsDuplicateName(string name, WorkScheduleTable source, Library parent)
        {
            // Any table in the parent that already has this name counts as a duplicate; the source
            // argument plays no part.
            return parent.WorkScheduleTables.Find(name) != null;
        }

        protected override int GetNameMaxLength(WorkScheduleTable item)
        {
            return WorkScheduleTable.Properties.NameProperty.GetDescriptor().GetMaxLength(item);
        }
    }
}
