/*
 * Exposes summary field definitions and resolves a standard value by EntityId. The lookup can name
 * a specific field definition or leave the field out.
 */
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Model.General;
namespace VALNOTEC.ProPricer.Model.Core
{
    internal interface ISummaryFieldValueManager
    {
        ISummaryFieldDefinitionList<ISummaryFieldDefinition> Definitions { get; }
        ISummaryFieldStandardValue ResolveStandardValue(ISummaryFieldDefinition field, EntityId id);
        ISummaryFieldStandardValue ResolveStandardValue(EntityId id);
    }
}
