/*
 * Proposal reader with a stricter emptiness test. Besides the base check, the source counts as
 * empty when the first record has no children in the structure's last child group. It also counts
 * as empty when that group has a HasData field and no child holds true in it.
 */
using System.Linq;
using VALNOTEC.BELROTIX.Reports.Data.Runtime;
using VALNOTEC.BELROTIX.Reports.Data.Schema;

namespace VALNOTEC.BELROTIX.Estimator.Reports.Data.Runtime
{
    public class ProposalDataReader : EstimatorDataReader
    {
        public ProposalDataReader(DataSourceStructure structure, IDataGroupReaderStore groupStore)
            : base(structure, groupStore)
        { }

        protected override bool IsEmptyDataSource(RuntimeDataSource dataSource)
        {
            var result = base.IsEmptyDataSource(dataSource);
            if (!result)
            {
                var estimateData = dataSource.Data[0];
                var lastChildGroup = dataSource.Structure.GetLastChild();
                var collection = estimateData.GetChildren(lastChildGroup.Name);

                result = (collection == null || collection.Count == 0);
                if(!result)
                {
                    // Without a HasData field, any child at all counts as data.
                    var hasDataFlag = collection.Group.GetField("HasData");
                    result = hasDataFlag != null && !collection.Any(m => m.HasValue(hasDataFlag, true));
                }
            }

            return result;
        }
    }
}
