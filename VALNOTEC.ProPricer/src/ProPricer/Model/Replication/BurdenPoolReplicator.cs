/*
 * Adapts library-entity replication to burden pools by giving the base class the burden-pool
 * filter, callbacks, collection and manager. Pools are matched and checked for duplicates by exact
 * name lookup in the target library's BurdenPools. Copying goes through an exported DTO whose name
 * is resolved before the target imports it.
 */
using System;
using VALNOTEC.ProPricer.Model.Core.Managers;
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model.Replication
{
    internal class BurdenPoolReplicator : LibraryEntityReplicator<Library, BurdenPool>
    {
        protected override Func<BurdenPool, bool> GetFilter() => Filters.BurdenPool;
        protected override DuplicateOptionCallback<BurdenPool> GetDuplicateOptionCallback() => DuplicateOptions.BurdenPool;
        protected override NamePromptCallback<BurdenPool> GetNamePromptCallback() => DuplicateOptions.BurdenPoolNamePrompt;
        protected override IBusinessObjectCollection<BurdenPool> GetCollection(Library parent) => parent.BurdenPools;
        protected override BOManager<BurdenPool> GetManager(LibraryEntityManager container) => container.BurdenPool;
        /// <summary>
        /// Ignores the passed library and always answers Replicator.Target.
        /// </summary>
        protected override Library ResolveParent(Library source) => Replicator.Target;

        /// <summary>
        /// Only Name is changed on the exported DTO, so a renamed copy keeps every other value of
        /// the source pool.
        /// </summary>
        protected override void ImportContent(BurdenPool source, BurdenPool target, Boolean withNewName, Boolean promptForNewName, IBusinessObject newNameOriginator)
        {
            var dto = source.ExportContent();
            dto.Name = ResolveName(source, target, withNewName, promptForNewName, newNameOriginator);
            target.ImportContent(dto, Data.Core.CoreDataFlags.None);
        }

        protected override IBusinessObject FindTarget(BurdenPool source, Library targetParent)
        {
            return targetParent.BurdenPools.Find(source.Name);
        }

        /// <summary>
        /// A name counts as taken when any pool in the given library already has it; the source
        /// argument is not consulted.
        /// </summary>
        protected override Boolean IsDuplicateName(String name, BurdenPool source, Library parent)
        {
            return parent.BurdenPools.Find(name) != null;
        }

        protected override Int32 GetNameMaxLength(BurdenPool item) => BurdenPool.NameProperty.GetDescriptor().GetMaxLength(item);
    }
}
