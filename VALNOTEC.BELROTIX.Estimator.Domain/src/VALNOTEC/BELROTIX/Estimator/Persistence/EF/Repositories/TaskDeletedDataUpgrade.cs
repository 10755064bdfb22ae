/*
 * Upgrade chain for stored TaskDeleted event data, with the target version taken from
 * TaskDeletedData and a single step to version 2.
 */
using System.Collections.Generic;
using VALNOTEC.BELROTIX.Estimator.Data.Collaboration;
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.Data;

namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.Repositories {
    [EventType(EventType.TaskDeleted)]
    public sealed class TaskDeletedDataUpgrade : IDataUpgradeContainer {
        public int CurrentVersion => TaskDeletedData.CurrentVersion;
        public IEnumerable<IDataUpgrade> Upgrades => new List<IDataUpgrade> { new AddPBSName() };

        public class AddPBSName : IDataUpgrade {
            public int ToVersion => 2;

            /// <summary>
            /// Adds the PBSName key set to "PBS" to the data being upgraded.
            /// </summary>
            public void Upgrade(IDataContainer data) => data.AddValue( "PBSName", "PBS" );
        }
    }
}
