using VALNOTEC.BelroTix.Data;
using VALNOTEC.BelroTix.Model.General;

namespace VALNOTEC.BelroTix.Model.Core
{
    /// <summary>
    /// Covariant standard value list. Resolve finds a value by its entity id.
    /// </summary>
    internal interface ICoreCustomFieldStandardValueList<out TObject> : ICustomFieldStandardValueList<TObject> where TObject : class, ICoreCustomFieldStandardValue
    {
        TObject Resolve(EntityId id);
    }
}
