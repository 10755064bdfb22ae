/*
 * Internal, covariant list of standard values for a custom field that can resolve a value by
 * entity id.
 */
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model.Core
{
    internal interface ICoreCustomFieldStandardValueList<out TObject> : ICustomFieldStandardValueList<TObject> where TObject : class, ICoreCustomFieldStandardValue
    {
        TObject Resolve(EntityId id);
    }
}
