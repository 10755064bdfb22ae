using VALNOTEC.Core;
using VALNOTEC.BelroTix.Data;
using VALNOTEC.BelroTix.Model.General;
using System.Collections.Generic;

namespace VALNOTEC.BelroTix.Model.Core
{
    /// <summary>
    /// Covariant in TObject because of out, so a collection of a derived definition type can be
    /// used as one of the base type.
    /// </summary>
    internal interface ICoreCustomFieldDefinitionCollection<out TObject> : ICustomFieldDefinitionCollection<TObject> where TObject : class, ICoreCustomFieldDefinition
    {
        /// <summary>
        /// Walks the items directly for internal use.
        /// </summary>
        IEnumerable<TObject> GetInternalIterator();
        TObject Resolve(EntityId id);
    }
}
