/*
 * Upgrades stored data for the ProposalBreakdownStructureCreated event: the target version mirrors
 * the data class, and the only step, to version 2, adds a PBSName value.
 */
using System.Collections.Generic;
using VALNOTEC.BELROTIX.Estimator.Data.Collaboration;
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.Data;

namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.Repositories {
    [EventType(EventType.ProposalBreakdownStructureCreated)]
    public sealed class ProposalBreakdownStructureCreatedDataUpgrade : IDataUpgradeContainer {
        public int CurrentVersion => ProposalBreakdownStructureCreatedData.CurrentVersion;
        /// <summary>
        /// Each read of Upgrades builds a new list holding one fresh AddPBSName step.
        /// </summary>
        public IEnumerable<IDataUpgrade> Upgrades => new List<IDataUpgrade> { new AddPBSName() };

        public class AddPBSName : IDataUpgrade {
            public int ToVersion => 2;

            public void Upgrade(IDataContainer data) => data.AddValue( "PBSName", "PBS" );
        }
    }
}
