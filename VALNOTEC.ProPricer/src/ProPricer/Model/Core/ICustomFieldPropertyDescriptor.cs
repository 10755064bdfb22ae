/*
 * Property descriptor for custom field values that gets the field definitions for a given business
 * object.
 */
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model.Core
{
    internal interface ICustomFieldPropertyDescriptor : IBOValueTypePropertyDescriptor<CustomFieldValue>
    {
        ICustomFieldDefinitionCollection<ICustomFieldDefinition> GetFieldDefinitions(IBusinessObject component);
    }
}
