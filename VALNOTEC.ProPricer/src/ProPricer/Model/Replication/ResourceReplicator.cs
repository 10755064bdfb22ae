/*
 * Replicates resources between libraries, copying each through an exported DTO. Before import, the
 * DTO's name, calendar, resource class, work schedule and default resource fields are remapped for
 * the target. It also adds two guards on type changes between Labor and other types. Overwriting a
 * Labor target with a non-labor source depends on whether that target may switch to non-labor.
 * Skipping a Labor source in favour of a non-labor target is refused while activities limited to
 * labor use that source.
 */
using System;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Model.Core.Managers;
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model.Replication
{
    internal class ResourceReplicator : LibraryEntityReplicator<Library, Resource>
    {
        protected override Func<Resource, bool> GetFilter() => Filters.Resource;
        protected override DuplicateOptionCallback<Resource> GetDuplicateOptionCallback() => DuplicateOptions.Resource;
        protected override NamePromptCallback<Resource> GetNamePromptCallback() => DuplicateOptions.ResourceNamePrompt;
        protected override IBusinessObjectCollection<Resource> GetCollection(Library parent) => parent.Resources;
        protected override BOManager<Resource> GetManager(LibraryEntityManager container) => container.Resource;
        protected override Library ResolveParent(Library source) => Replicator.Target;

        protected override void ImportContent(Resource source, Resource target, Boolean withNewName, Boolean promptForNewName, IBusinessObject newNameOriginator)
        {
            var dto = source.ExportContent();
            dto.Name = ResolveName(source, target, withNewName, promptForNewName, newNameOriginator);
            // The name is resolved first; then the referenced ids are remapped, and only after
            // that does the target import the DTO.
            PrepareContent(dto, source, target);
            target.ImportContent(dto, Data.Core.CoreDataFlags.None);
        }

        /// <summary>
        /// Each referenced id is passed through the matching service to get the id to use in the
        /// target, and the default fields data is passed by reference so the service can replace
        /// it.
        /// </summary>
        private void PrepareContent(Data.Core.DTO.ResourceData dto, Resource source, Resource target)
        {
            dto.CalendarId = Services.AccountingCalendar.ResolveId(dto.CalendarId);
            dto.ResourceClassId = Services.ResourceClass.ResolveId(dto.ResourceClassId);
            dto.WorkScheduleId = Services.WorkSchedule.ResolveId(dto.WorkScheduleId);
            Services.PrepareResourceFieldsDto(ref dto.DefaultFields.Data);
        }

        protected override IBusinessObject FindTarget(Resource source, Library targetParent)
        {
            return targetParent.Resources.Find(source.Name);
        }

        protected override Boolean IsDuplicateName(String name, Resource source, Library parent)
        {
            return parent.Resources.Find(name) != null;
        }

        protected override Int32 GetNameMaxLength(Resource item) => Resource.NameProperty.GetDescriptor().GetMaxLength(item);

        /// <summary>
        /// isCompatible is reported true in every case; the only veto is turning a Labor target
        /// into a non-labor resource when TypeProperty.CanSwitchToNonLabor rejects it.
        /// </summary>
        protected override Boolean CanOverwrite(Resource source, Resource target, out Boolean isCompatible)
        {
            isCompatible = true;

            if (target.Type == ResourceType.Labor && source.Type != ResourceType.Labor && !Resource.TypeProperty.CanSwitchToNonLabor(target))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Walks the activity resources of the proposal's tasks and refuses the skip as soon as one
        /// of them uses the source. The skip is allowed if activities are disabled, if they are not
        /// limited to labor, or if the types do not go from Labor to non-labor.
        /// </summary>
        protected override Boolean CanSkip(Resource source, Resource target, out Boolean isCompatible)
        {
            isCompatible = true;

            if (source.Type == ResourceType.Labor && target.Type != ResourceType.Labor && Proposal.EnableActivities && Proposal.ActivitiesLimitToLabor)
            {
                foreach (var item in Proposal.Tasks.items.ActivityResources(false))
                {
                    if (item.Info.Resource == source)
                    {
                        return false;
                    }
                }
            }

            return true;
        }
    }
}
