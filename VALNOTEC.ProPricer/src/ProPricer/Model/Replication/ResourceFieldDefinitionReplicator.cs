/*
 * Replicates resource field definitions as a whole set rather than by selection. Every definition
 * counts as selected and item processing is always requested. Resolving any one definition first
 * processes the entire source library once, then returns the mapped target. Name clashes are
 * checked against the target library and, depending on the library, against proposal-level fields,
 * and a global target forces a new name when the proposal already has a field of that name.
 * Default values are not copied as raw ids but resolved through the standard-value service after
 * import.
 */
using System;
using System.Linq;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Model.Core.Managers;
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model.Replication
{
    internal class ResourceFieldDefinitionReplicator : LibraryEntityReplicator<Library, ResourceFieldDefinition>
    {
        /// <summary>
        /// Set on the first ProcessItems call so later calls, including those triggered from
        /// ResolveCore, do nothing; it is never reset, so one instance processes items only once.
        /// </summary>
        private Boolean itemsProcessed;

        protected override DuplicateOptionCallback<ResourceFieldDefinition> GetDuplicateOptionCallback() => DuplicateOptions.ResourceFieldDefinition;
        protected override NamePromptCallback<ResourceFieldDefinition> GetNamePromptCallback() => DuplicateOptions.ResourceFieldDefinitionNamePrompt;

        /// <summary>
        /// Resolving a single definition processes all of its parent library's definitions as
        /// user-selected, then looks up the result for this source through GetTarget.
        /// </summary>
        protected override ResourceFieldDefinition ResolveCore(ResourceFieldDefinition source, Library targetParent)
        {
            ProcessItems(source.Parent, targetParent, true);
            return GetTarget(source);
        }

        public override Boolean IsSelected(ResourceFieldDefinition source)
        {
            return true;
        }

        protected override Boolean ShouldProcessItems(Library sourceParent, Library targetParent, Boolean userSelected)
        {
            return true;
        }

        protected override IBusinessObjectCollection<ResourceFieldDefinition> GetCollection(Library parent) => parent.ResourceFieldDefinitions;
        protected override BOManager<ResourceFieldDefinition> GetManager(LibraryEntityManager container) => container.ResourceFieldDefinition;
        protected override Library ResolveParent(Library source) => Replicator.Target;

        protected override IBusinessObject FindTarget(ResourceFieldDefinition source, Library targetParent)
        {
            return targetParent.ResourceFieldDefinitions.Find(source.Name);
        }

        protected override void ImportContent(ResourceFieldDefinition source, ResourceFieldDefinition target,
                                              Boolean withNewName, Boolean promptForNewName, IBusinessObject newNameOriginator)
        {
            var dto = source.ExportContent();

            dto.Name = ResolveName(source, target, withNewName, promptForNewName, newNameOriginator);

            // The default value id is kept aside and cleared so the import does not carry the
            // source's id; after import it is resolved through the standard-value service and set
            // directly on the target's data buffer.
            var standardValueId = dto.DefaultValueId;
            dto.DefaultValueId = null;

            target.ImportContent(dto, Data.Core.CoreDataFlags.None);
            target.DataBuffer.DefaultValue = Services.ResourceFieldStandardValue.Resolve(standardValueId);
        }

        /// <summary>
        /// The direction depends on forSkip: for a skip the source must fit into the existing
        /// target, otherwise the existing target's settings must fit into the incoming source
        /// definition.
        /// </summary>
        protected sealed override Boolean IsCompatible(ResourceFieldDefinition source, ResourceFieldDefinition target, Boolean forSkip)
        {
            if (!forSkip)
            {
                return CanSwitch(target, source);
            }

            return CanSwitch(source, target);
        }

        /// <summary>
        /// Types must match, and text length or number decimals may only stay equal or grow from
        /// 'from' to 'to'. Example: Text with MaxLength 50 to Text with 40 returns false, 40 to 50
        /// returns true; any other data type only needs the type to match.
        /// </summary>
        private static Boolean CanSwitch(ResourceFieldDefinition from, ResourceFieldDefinition to)
        {
            var dataType = from.DataType;

            if (dataType != to.DataType)
            {
                return false;
            }

            if (dataType == ResourceFieldDataType.Text)
            {
                return from.MaxLength <= to.MaxLength;
            }

            if (dataType == ResourceFieldDataType.Number)
            {
                return from.Decimals <= to.Decimals;
            }

            return true;
        }

        /// <summary>
        /// Only a global target library forces a new name, and only when the proposal already holds
        /// a resource field with the source's name.
        /// </summary>
        protected override Boolean RequiresNewName(ResourceFieldDefinition source, Library targetParent)
        {
            return targetParent.IsGlobal && targetParent.DataManager.ProposalResourceFieldExists(source.Name);
        }

        /// <summary>
        /// Taken if the library itself has the name. For the replicator's source library the
        /// proposal's own definitions are also checked, and for any other global library the data
        /// manager's proposal-field check decides.
        /// </summary>
        protected override Boolean IsDuplicateName(String name, ResourceFieldDefinition source, Library parent)
        {
            if (parent.ResourceFieldDefinitions.Find(name) != null)
            {
                return true;
            }

            if (parent == Replicator.Source)
            {
                return Proposal.ResourceFieldDefinitions.Find(name) != null;
            }

            return parent.IsGlobal && parent.DataManager.ProposalResourceFieldExists(name);
        }

        protected override Int32 GetNameMaxLength(ResourceFieldDefinition item) => General.ResourceFieldDefinitionCore.Properties.NameProperty.GetDescriptor().GetMaxLength((IResourceFieldDefinition)item);

        /// <summary>
        /// The flag is set before calling the base, so a re-entrant call during processing returns
        /// at once.
        /// </summary>
        protected override void ProcessItems(Library sourceParent, Library targetParent, Boolean userSelected)
        {
            if (itemsProcessed)
            {
                return;
            }

            itemsProcessed = true;
            base.ProcessItems(sourceParent, targetParent, userSelected);
        }
    }
}
