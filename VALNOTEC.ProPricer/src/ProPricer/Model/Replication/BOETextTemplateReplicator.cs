/*
 * Binds the generic library-entity replication to BOE text templates. The overrides hand the base
 * class the BOE filter, the duplicate-option and name-prompt callbacks, the library collection and
 * the manager, and they resolve every destination to Replicator.Target. Matching in the target and
 * the duplicate check are both name lookups in BOETextTemplates. Content is copied through an
 * exported DTO whose name is replaced before import.
 */
using System;
using VALNOTEC.ProPricer.Model.Core.Managers;
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model.Replication
{
    internal class BOETextTemplateReplicator : LibraryEntityReplicator<Library, BOETextTemplate>
    {
        protected override Func<BOETextTemplate, bool> GetFilter() => Filters.BOETextTemplate;
        protected override DuplicateOptionCallback<BOETextTemplate> GetDuplicateOptionCallback() => DuplicateOptions.BOETextTemplate;
        protected override NamePromptCallback<BOETextTemplate> GetNamePromptCallback() => DuplicateOptions.BOETextTemplateNamePrompt;
        protected override IBusinessObjectCollection<BOETextTemplate> GetCollection(Library parent) => parent.BOETextTemplates;
        protected override BOManager<BOETextTemplate> GetManager(LibraryEntityManager container) => container.BOETextTemplate;
        /// <summary>
        /// The source library argument is ignored, so every template lands in the replicator's
        /// target library.
        /// </summary>
        protected override Library ResolveParent(Library source) => Replicator.Target;

        /// <summary>
        /// Exports the source, swaps in the name chosen by ResolveName (the original or a new one,
        /// possibly prompted) and imports the DTO into the target with no data flags.
        /// </summary>
        protected override void ImportContent(BOETextTemplate source, BOETextTemplate target, Boolean withNewName, Boolean promptForNewName, IBusinessObject newNameOriginator)
        {
            var dto = source.ExportContent();
            dto.Name = ResolveName(source, target, withNewName, promptForNewName, newNameOriginator);
            target.ImportContent(dto, Data.Core.CoreDataFlags.None);
        }

        protected override IBusinessObject FindTarget(BOETextTemplate source, Library targetParent)
        {
            return targetParent.BOETextTemplates.Find(source.Name);
        }

        protected override Boolean IsDuplicateName(String name, BOETextTemplate source, Library parent)
        {
            return parent.BOETextTemplates.Find(name) != null;
        }

        /// <summary>
        /// The limit comes from the shared TextTemplate name descriptor, which takes the item as
        /// ITextTemplate rather than as a BOE type.
        /// </summary>
        protected override Int32 GetNameMaxLength(BOETextTemplate item) => General.TextTemplate.Properties.NameProperty.GetDescriptor().GetMaxLength((ITextTemplate)item);
    }
}
