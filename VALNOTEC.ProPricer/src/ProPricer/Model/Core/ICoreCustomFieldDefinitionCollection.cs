/*
 * Internal, covariant collection of custom field definitions. It adds an internal iterator over
 * its items and resolves a definition by entity id.
 */
using VALNOTEC.Core;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Model.General;
using System.Collections.Generic;

namespace VALNOTEC.ProPricer.Model.Core
{
    internal interface ICoreCustomFieldDefinitionCollection<out TObject> : ICustomFieldDefinitionCollection<TObject> where TObject : class, ICoreCustomFieldDefinition
    {
        IEnumerable<TObject> GetInternalIterator();
        TObject Resolve(EntityId id);
    }
}
