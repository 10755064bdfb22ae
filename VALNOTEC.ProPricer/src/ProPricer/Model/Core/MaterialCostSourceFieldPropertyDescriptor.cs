/*
 * Custom field descriptor that takes its field definitions from a library's
 * MaterialCostSourceFieldDefinitions. The self-referencing TDescriptor constraint ties the base
 * type to the concrete descriptor.
 */
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model.Core {
    public abstract class MaterialCostSourceFieldPropertyDescriptor<TDescriptor, TObject> :
        CustomFieldPropertyDescriptor<TDescriptor, TObject>
        where TDescriptor : MaterialCostSourceFieldPropertyDescriptor<TDescriptor, TObject>
        where TObject : class, IBusinessObject {

        internal MaterialCostSourceFieldPropertyDescriptor(BOPropertyId id)
            : base(id) {
        }

        /// <summary>
        /// Sealed, so no subclass can point the descriptor at a different definition list.
        /// </summary>
        internal sealed override ICustomFieldDefinitionCollection<ICustomFieldDefinition> CoreGetFieldDefinitions(Library target) {
            return target.MaterialCostSourceFieldDefinitions;
        }
    }
}
