using VALNOTEC.BelroTix.Data;
using VALNOTEC.BelroTix.Model.General;
using VALNOTEC.BelroTix.Model.Operations;
using System;

namespace VALNOTEC.BelroTix.Data.Core
{
    /// <summary>
    /// Serializable holder for proposal resource field ids. The DataFlags attribute ties this
    /// container to the PrpResourceFields data part.
    /// </summary>
    [Serializable]
    [DataFlags(CoreDataFlags.PrpResourceFields)]
    internal struct PrpResourceFieldDataContainer
    {
        internal DataContainer<EntityId> Data;
    }
}
