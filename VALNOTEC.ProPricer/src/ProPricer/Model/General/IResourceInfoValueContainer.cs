/*
 * Reads values by mapped field, and accepts a resource or standard values per field.
 */
using VALNOTEC.ProPricer.Data;

namespace VALNOTEC.ProPricer.Model.General {
    public interface IResourceInfoValueContainer {
        object GetValue(ResourceInfoMapField field);

        void SetResource(IBaseResource value);

        void SetField(IResourceFieldDefinition field, IResourceFieldStandardValue value);
    }
}
