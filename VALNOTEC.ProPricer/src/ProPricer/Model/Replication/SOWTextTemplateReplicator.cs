/*
 * Binds library-entity replication to SOW text templates, handing the base class the SOW filter,
 * duplicate-option and name-prompt callbacks, the SOWTextTemplates collection and the manager. The
 * destination is always Replicator.Target. Targets are found and duplicates detected by name, and
 * content is copied through an exported DTO whose name is resolved before the target imports it.
 */
using System;
using VALNOTEC.ProPricer.Model.Core.Managers;
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model.Replication
{
    internal class SOWTextTemplateReplicator : LibraryEntityReplicator<Library, SOWTextTemplate>
    {
        protected override Func<SOWTextTemplate, bool> GetFilter() => Filters.SOWTextTemplate;
        protected override DuplicateOptionCallback<SOWTextTemplate> GetDuplicateOptionCallback() => DuplicateOptions.SOWTextTemplate;
        protected override NamePromptCallback<SOWTextTemplate> GetNamePromptCallback() => DuplicateOptions.SOWTextTemplateNamePrompt;
        protected override IBusinessObjectCollection<SOWTextTemplate> GetCollection(Library parent) => parent.SOWTextTemplates;
        protected override BOManager<SOWTextTemplate> GetManager(LibraryEntityManager container) => container.SOWTextTemplate;
        /// <summary>
        /// The source library argument is ignored, so every template lands in the replicator's
        /// target library.
        /// </summary>
        protected override Library ResolveParent(Library source) => Replicator.Target;

        /// <summary>
        /// The DTO is exported from the source, its Name is replaced with the resolved name, and
        /// the target imports it with no data flags.
        /// </summary>
        protected override void ImportContent(SOWTextTemplate source, SOWTextTemplate target, Boolean withNewName, Boolean promptForNewName, IBusinessObject newNameOriginator)
        {
            var dto = source.ExportContent();
            dto.Name = ResolveName(source, target, withNewName, promptForNewName, newNameOriginator);
            target.ImportContent(dto, Data.Core.CoreDataFlags.None);
        }

        protected override IBusinessObject FindTarget(SOWTextTemplate source, Library targetParent)
        {
            return targetParent.SOWTextTemplates.Find(source.Name);
        }

        protected override Boolean IsDuplicateName(String name, SOWTextTemplate source, Library parent)
        {
            return parent.SOWTextTemplates.Find(name) != null;
        }

        /// <summary>
        /// The limit comes from the shared TextTemplate name descriptor, which takes the item as
        /// ITextTemplate rather than as a SOW type.
        /// </summary>
        protected override Int32 GetNameMaxLength(SOWTextTemplate item) => General.TextTemplate.Properties.NameProperty.GetDescriptor().GetMaxLength((ITextTemplate)item);
    }
}
