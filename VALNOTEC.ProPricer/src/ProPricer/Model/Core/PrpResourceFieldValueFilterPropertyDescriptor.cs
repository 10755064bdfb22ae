/*
 * Resource field value filter descriptor that reads its definitions from the
 * ResourceFieldDefinitions of the context's proposal. Sealing keeps every subclass on that list.
 */
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model.Core {
    public abstract class PrpResourceFieldValueFilterPropertyDescriptor<TObject> :
            ResourceFieldValueFilterPropertyDescriptorBase<TObject>
            where TObject : IBOComponent {

        internal PrpResourceFieldValueFilterPropertyDescriptor(BOPropertyId id) : base(id) {
        }

        internal sealed override IResourceFieldDefinitionCollection<IResourceFieldDefinition> InternalGetFieldDefinitions(IComponentContext context) {
            return context.Proposal.ResourceFieldDefinitions;
        }

        /// <summary>
        /// Base property id for subclasses, fixed once to PropertyIds.PrpResourceField.
        /// </summary>
        protected static readonly BOCorePropertyId DefaultBaseId = PropertyIds.PrpResourceField;
    }
}
