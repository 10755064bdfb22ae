/*
 * Internal contract for custom field definitions. Values are held per owning data buffer: GetValue
 * and SetValue read and write a nullable value for an owner, and ValueBuffer exposes the map from
 * buffers to values. It also exposes the standard value list, checks a data type change through
 * EnsureCanChangeDataType, and gives the minimum length and precision as bytes.
 */
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Model.General;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.Core.Collections;

namespace VALNOTEC.ProPricer.Model.Core
{
    internal interface ICoreCustomFieldDefinition : ICustomFieldDefinition, ICustomFieldDefinitionComponent, ICoreComponent, ITrackableComponent, ISecureComponent, IBusinessObject, ICoreEditableObject, ICoreObject, IBOComponent, IIdProvider, IEditableNameProvider, INameProvider, IPositionProvider
    {
        CustomFieldValue? GetValue(BODataBuffer owner);
        void SetValue(BODataBuffer owner, CustomFieldValue? value);
        ICoreCustomFieldStandardValueList<ICoreCustomFieldStandardValue> ValueList { get; }
        Map<BODataBuffer, CustomFieldValue> ValueBuffer { get; }
        void EnsureCanChangeDataType(CustomFieldDataType value);
        byte GetMinLength();
        byte GetMinPrecision();
    }
}
