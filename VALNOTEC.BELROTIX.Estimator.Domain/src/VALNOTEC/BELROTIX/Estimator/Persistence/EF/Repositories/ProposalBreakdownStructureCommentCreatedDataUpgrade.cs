/*
 * Registers stored-data upgrades for the ProposalBreakdownStructureCommentCreated event type, with
 * CurrentVersion taken from the event's data class and a single step that brings stored data to
 * version 2.
 */
using System.Collections.Generic;
using VALNOTEC.BELROTIX.Estimator.Data.Collaboration;
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.Data;

namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.Repositories {
    [EventType(EventType.ProposalBreakdownStructureCommentCreated)]
    public sealed class ProposalBreakdownStructureCommentCreatedDataUpgrade : IDataUpgradeContainer {
        public int CurrentVersion => ProposalBreakdownStructureCommentCreatedData.CurrentVersion;
        public IEnumerable<IDataUpgrade> Upgrades => new List<IDataUpgrade> { new AddPBSName() };

        public class AddPBSName : IDataUpgrade {
            public int ToVersion => 2;

            /// <summary>
            /// Fills PBSName with the fixed text "PBS" for every upgraded entry.
            /// </summary>
            public void Upgrade(IDataContainer data) => data.AddValue( "PBSName", "PBS" );
        }
    }
}
