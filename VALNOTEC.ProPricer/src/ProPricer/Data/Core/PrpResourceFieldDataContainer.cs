/*
 * Serializable struct holding a container of entity ids; its attribute tags it with the
 * PrpResourceFields data flag.
 */
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Model.General;
using VALNOTEC.ProPricer.Model.Operations;
using System;

namespace VALNOTEC.ProPricer.Data.Core
{
    [Serializable]
    [DataFlags(CoreDataFlags.PrpResourceFields)]
    internal struct PrpResourceFieldDataContainer
    {
        internal DataContainer<EntityId> Data;
    }
}
