/*
 * Replicates work schedule table elements, where each element is keyed by its work schedule. The
 * parent table is resolved through Services, and the target is found by the resolved work
 * schedule. Compatibility is judged from rate modifier positions, and the direction of that test
 * depends on whether the element would be skipped or overwritten. On import, the work schedule id
 * is remapped or kept, and each rate modifier's currency id is resolved into the target.
 */
using System;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model.Core.Managers;
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model.Replication
{
    internal class WorkScheduleTableElementReplicator :
        LibraryEntityReplicator<WorkScheduleTable, WorkScheduleTableElement>
    {
        /// <summary>
        /// Suppose the source has modifiers at positions 1 and 2, and the target has positions 1, 2
        /// and 3. For a skip, every source position exists in the target, so the result is true.
        /// For an overwrite, position 3 is missing from the source, so the result is false.
        /// </summary>
        protected override bool IsCompatible(WorkScheduleTableElement source, WorkScheduleTableElement target, bool forSkip)
        {
            return forSkip ? IsCompatible(source, target) : IsCompatible(target, source);
        }

        /// <summary>
        /// Returns true only if every rate modifier position in from also appears in to. An empty
        /// from always gives true.
        /// </summary>
        private static bool IsCompatible(WorkScheduleTableElement from, WorkScheduleTableElement to)
        {
            // Check for work schedule rates modifiers
            foreach (var rate in from.RateModifiers.items)
            {
                if (to.RateModifiers.FindCore(rate.DataBuffer.AlgoElementPosition,null) == null)
                    return false;
            }
            return true;
        }

        protected override Func<WorkScheduleTableElement, bool> GetFilter()
        {
            return Filters.WorkScheduleTableElement;
        }

        protected override DuplicateOptionCallback<WorkScheduleTableElement> GetDuplicateOptionCallback()
        {
            return DuplicateOptions.WorkScheduleTableElement;
        }

        protected override IBusinessObjectCollection<WorkScheduleTableElement> GetCollection(WorkScheduleTable parent)
        {
            return parent.Elements;
        }

        protected override BOManager<WorkScheduleTableElement> GetManager(LibraryEntityManager container)
        {
            return container.WorkScheduleTable.Element;
        }

        protected override WorkScheduleTable ResolveParent(WorkScheduleTable source)
        {
            // The target table is whatever Services resolves for the source table.
            return Services.WorkScheduleTable.Resolve(source);
        }

        protected override IBusinessObject FindTarget(WorkScheduleTableElement source, WorkScheduleTable targetParent)
        {
            // The source work schedule is resolved into the target, so the lookup compares
            // target-side objects.
            var workSchedule = Services.WorkSchedule.Resolve(source.WorkSchedule);
            return targetParent.Elements.Find(workSchedule);
        }

        protected override string GetItemIdentification(WorkScheduleTableElement item)
        {
            return item.WorkSchedule.Name;
        }

        protected override void ImportContent(WorkScheduleTableElement source, WorkScheduleTableElement target, bool withNewName, bool promptForNewName, IBusinessObject newNameOriginator)
        {
            var dto = source.ExportContent();
            
            // A new target gets the source work schedule mapped into the target, optionally under
            // a new name. An existing target keeps the schedule that FindTarget matched it on.
            if(target.IsNew())
            {
                if (withNewName)
                    dto.WorkScheduleId = Services.WorkSchedule.ResolveNewId(dto.WorkScheduleId, promptForNewName, newNameOriginator);
                else
                    dto.WorkScheduleId = Services.WorkSchedule.ResolveId(dto.WorkScheduleId);
            }
            else
                dto.WorkScheduleId = target.DataBuffer.WorkSchedule.Id;

            // The rate modifiers still carry source currency ids at this point, so they must be
            // remapped before the import.
            PrepareContent(dto, source, target);

            target.ImportContent(dto, CoreDataFlags.None);
        }

        private void PrepareContent(WorkScheduleTableElementData dto, WorkScheduleTableElement source, WorkScheduleTableElement target)
        {
            for (int i = 0; i < dto.RateModifiers.Count; i++)
            {
                var rateModifier = dto.RateModifiers.Items[i];
                rateModifier.CurrencyId = Services.ResolveCurrencyId(rateModifier.CurrencyId, true);
                // The modified entry is written back at index i, so the change made to the local
                // copy persists.
                dto.RateModifiers.Items[i] = rateModifier;
            }
        }
    }
}
