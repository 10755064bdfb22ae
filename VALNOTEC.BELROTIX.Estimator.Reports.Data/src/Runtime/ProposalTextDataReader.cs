/*
 * Proposal text reader whose emptiness test extends the base one. The first record's SummaryText
 * children must exist, and if their group has HasData, at least one of them must hold true.
 */
using System.Linq;
using VALNOTEC.BELROTIX.Reports.Data.Runtime;
using VALNOTEC.BELROTIX.Reports.Data.Schema;

namespace VALNOTEC.BELROTIX.Estimator.Reports.Data.Runtime
{
    public class ProposalTextDataReader : EstimatorDataReader
    {
        public ProposalTextDataReader(DataSourceStructure structure, IDataGroupReaderStore groupStore)
            : base(structure, groupStore)
        { }

        protected override bool IsEmptyDataSource(RuntimeDataSource dataSource)
        {
            var result = base.IsEmptyDataSource(dataSource);
            if (!result)
            {
                var estimateData = dataSource.Data[0];
                // This name must match the SummaryText group that ProposalTextDataSourceStructure
                // attaches under the proposal group.
                var collection = estimateData.GetChildren("SummaryText");

                result = (collection == null || collection.Count == 0);
                if (!result)
                {
                    var hasDataFlag = collection.Group.GetField("HasData");
                    result = hasDataFlag != null && !collection.Any(m => m.HasValue(hasDataFlag, true));
                }
            }

            return result;
        }
    }
}
