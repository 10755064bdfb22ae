/*
 * Resource field value rule descriptor that takes its definitions from the
 * ResourceFieldDefinitions of the context's proposal. The override is sealed, so every subclass
 * shares that source.
 */
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model.Core {
    public abstract class PrpResourceFieldValueRulePropertyDescriptor<TObject> :
            ResourceFieldValueRulePropertyDescriptorBase<TObject>
            where TObject : IBOComponent {

        internal PrpResourceFieldValueRulePropertyDescriptor(BOPropertyId id) : base(id) {
        }

        internal sealed override IResourceFieldDefinitionCollection<IResourceFieldDefinition> InternalGetFieldDefinitions(IComponentContext context) {
            return context.Proposal.ResourceFieldDefinitions;
        }

        /// <summary>
        /// Base property id for subclasses, set once from PropertyIds.PrpResourceField.
        /// </summary>
        protected static readonly BOCorePropertyId DefaultBaseId = PropertyIds.PrpResourceField;
    }
}
