using VALNOTEC.BelroTix.Data;
using VALNOTEC.BelroTix.Model.General;
using VALNOTEC.BelroTix.Model.Operations;
using System;

namespace VALNOTEC.BelroTix.Data.Core
{
    /// <summary>
    /// Serializable holder for resource field ids. The DataFlags attribute ties this container to
    /// the ResourceFields data part.
    /// </summary>
    [Serializable]
    [DataFlags(CoreDataFlags.ResourceFields)]
    internal struct ResourceFieldDataContainer
    {
        internal DataContainer<EntityId> Data;
    }
}
