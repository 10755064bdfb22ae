/*
 * Resource field descriptor whose definition list is the ResourceFieldDefinitions of the proposal
 * in the context it is given. The override is sealed, so subclasses cannot choose another list.
 */
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model.Core {
    public abstract class PrpResourceFieldPropertyDescriptor<TObject> :
            ResourceFieldPropertyDescriptorBase<TObject>
            where TObject : IBOComponent {

        internal PrpResourceFieldPropertyDescriptor(BOPropertyId id) : base(id) {
        }

        internal sealed override IResourceFieldDefinitionCollection<IResourceFieldDefinition> InternalGetFieldDefinitions(IComponentContext context) {
            return context.Proposal.ResourceFieldDefinitions;
        }

        /// <summary>
        /// Base property id for subclasses, assigned once from PropertyIds.PrpResourceField.
        /// </summary>
        protected static readonly BOCorePropertyId DefaultBaseId = PropertyIds.PrpResourceField;
    }
}
