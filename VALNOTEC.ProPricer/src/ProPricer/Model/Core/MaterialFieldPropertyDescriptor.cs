/*
 * Custom field descriptor that draws its field definitions from a library's
 * MaterialFieldDefinitions. TDescriptor must be the concrete descriptor type itself.
 */
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model.Core {
    public abstract class MaterialFieldPropertyDescriptor<TDescriptor, TObject> :
        CustomFieldPropertyDescriptor<TDescriptor, TObject>
        where TDescriptor : MaterialFieldPropertyDescriptor<TDescriptor, TObject>
        where TObject : class, IBusinessObject {

        internal MaterialFieldPropertyDescriptor(BOPropertyId id)
            : base(id) {
        }

        /// <summary>
        /// Sealed, so every subclass reads the same definition list.
        /// </summary>
        internal sealed override ICustomFieldDefinitionCollection<ICustomFieldDefinition> CoreGetFieldDefinitions(Library target) {
            return target.MaterialFieldDefinitions;
        }
    }
}
