/*
 * Exposes a current data version together with the sequence of IDataUpgrade steps that can be
 * applied.
 */
using System.Collections.Generic;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.Data
{
    public interface IDataUpgradeContainer
    {
        int CurrentVersion { get; }

        IEnumerable<IDataUpgrade> Upgrades { get; }
    }
}
