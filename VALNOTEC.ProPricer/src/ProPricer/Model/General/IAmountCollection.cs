/*
 * Enumerable map from TimeFrame to a Double amount, with a nullable indexer, an emptiness test and
 * Clear. It is marked Obsolete, so each use is flagged.
 */
using System;
using System.Collections.Generic;

using VALNOTEC.ProPricer.Data;

namespace VALNOTEC.ProPricer.Model.General
{
    [Obsolete("This interface is marked for removal; it will no longer be used in the future.")]
    public interface IAmountCollection: IEnumerable<KeyValuePair<TimeFrame, Double>>
    {
        Boolean IsEmpty();

        Double? this[TimeFrame period] { get; set; }

        void Clear();
    }
}
