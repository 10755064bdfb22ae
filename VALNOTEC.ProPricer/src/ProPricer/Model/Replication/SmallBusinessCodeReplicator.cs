/*
 * Adapts library-entity replication to small business codes by supplying the code filter, the
 * duplicate and name-prompt callbacks, the SmallBusinessCodes collection and the manager. Every
 * code is sent to Replicator.Target. Matching and duplicate checks are name lookups, and each copy
 * is imported from an exported DTO carrying the name chosen by ResolveName.
 */
using System;
using VALNOTEC.ProPricer.Model.Core.Managers;
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model.Replication
{
    internal class SmallBusinessCodeReplicator : LibraryEntityReplicator<Library, SmallBusinessCode>
    {
        protected override Func<SmallBusinessCode, bool> GetFilter() => Filters.SmallBusinessCode;
        protected override DuplicateOptionCallback<SmallBusinessCode> GetDuplicateOptionCallback() => DuplicateOptions.SmallBusinessCode;
        protected override NamePromptCallback<SmallBusinessCode> GetNamePromptCallback() => DuplicateOptions.SmallBusinessCodeNamePrompt;
        protected override IBusinessObjectCollection<SmallBusinessCode> GetCollection(Library parent) => parent.SmallBusinessCodes;
        protected override BOManager<SmallBusinessCode> GetManager(LibraryEntityManager container) => container.SmallBusinessCode;
        /// <summary>
        /// The source library is not used; the destination is always the replicator's target
        /// library.
        /// </summary>
        protected override Library ResolveParent(Library source) => Replicator.Target;

        /// <summary>
        /// Only Name is changed on the exported DTO, so a renamed copy keeps all other values of
        /// the source code.
        /// </summary>
        protected override void ImportContent(SmallBusinessCode source, SmallBusinessCode target, Boolean withNewName, Boolean promptForNewName, IBusinessObject newNameOriginator)
        {
            var dto = source.ExportContent();
            dto.Name = ResolveName(source, target, withNewName, promptForNewName, newNameOriginator);
            target.ImportContent(dto, Data.Core.CoreDataFlags.None);
        }

        protected override IBusinessObject FindTarget(SmallBusinessCode source, Library targetParent)
        {
            return targetParent.SmallBusinessCodes.Find(source.Name);
        }

        /// <summary>
        /// A name counts as a duplicate when any code in the given library already has it; the
        /// source argument is not consulted.
        /// </summary>
        protected override Boolean IsDuplicateName(String name, SmallBusinessCode source, Library parent)
        {
            return parent.SmallBusinessCodes.Find(name) != null;
        }

        protected override Int32 GetNameMaxLength(SmallBusinessCode item) => SmallBusinessCode.NameProperty.GetDescriptor().GetMaxLength(item);
    }
}
