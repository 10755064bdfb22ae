/*
 * Adapts library-entity replication to rate bands by supplying the rate-band filter, callbacks,
 * RateBands collection and manager to the base class. Destination is always Replicator.Target.
 * Rate bands are matched and checked for duplicates by name, and each copy is built from an
 * exported DTO whose name is resolved before import.
 */
using System;
using VALNOTEC.ProPricer.Model.Core.Managers;
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model.Replication
{
    internal class RateBandReplicator : LibraryEntityReplicator<Library, RateBand>
    {
        protected override Func<RateBand, bool> GetFilter() => Filters.RateBand;
        protected override DuplicateOptionCallback<RateBand> GetDuplicateOptionCallback() => DuplicateOptions.RateBand;
        protected override NamePromptCallback<RateBand> GetNamePromptCallback() => DuplicateOptions.RateBandNamePrompt;
        protected override IBusinessObjectCollection<RateBand> GetCollection(Library parent) => parent.RateBands;
        protected override BOManager<RateBand> GetManager(LibraryEntityManager container) => container.RateBand;
        /// <summary>
        /// Ignores its argument and returns Replicator.Target for every rate band.
        /// </summary>
        protected override Library ResolveParent(Library source) => Replicator.Target;

        /// <summary>
        /// Only the DTO's Name is replaced, so the target receives every other value exactly as
        /// exported from the source.
        /// </summary>
        protected override void ImportContent(RateBand source, RateBand target, Boolean withNewName, Boolean promptForNewName, IBusinessObject newNameOriginator)
        {
            var dto = source.ExportContent();
            dto.Name = ResolveName(source, target, withNewName, promptForNewName, newNameOriginator);
            target.ImportContent(dto, Data.Core.CoreDataFlags.None);
        }

        protected override IBusinessObject FindTarget(RateBand source, Library targetParent)
        {
            return targetParent.RateBands.Find(source.Name);
        }

        /// <summary>
        /// A name is a duplicate if the library's RateBands already contains it; the source is not
        /// considered.
        /// </summary>
        protected override Boolean IsDuplicateName(String name, RateBand source, Library parent)
        {
            return parent.RateBands.Find(name) != null;
        }

        protected override Int32 GetNameMaxLength(RateBand item) => RateBand.NameProperty.GetDescriptor().GetMaxLength(item);
    }
}
