/*
 * Returns the BODataBuffer that an implementer reports as owner for a given custom field
 * definition.
 */
using VALNOTEC.ProPricer.Model.General;
namespace VALNOTEC.ProPricer.Model.Core.DataBuffers
{
    internal interface ICustomFieldBaseValueProvider
    {
        BODataBuffer GetOwner(ICoreCustomFieldDefinition definition);
    }
}
