/*
 * Serializable struct holding a container of entity ids; its attribute tags it with the
 * ResourceFields data flag, not PrpResourceFields.
 */
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Model.General;
using VALNOTEC.ProPricer.Model.Operations;
using System;

namespace VALNOTEC.ProPricer.Data.Core
{
    [Serializable]
    [DataFlags(CoreDataFlags.ResourceFields)]
    internal struct ResourceFieldDataContainer
    {
        internal DataContainer<EntityId> Data;
    }
}
