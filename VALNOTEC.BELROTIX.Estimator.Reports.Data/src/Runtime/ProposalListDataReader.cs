/*
 * Reader for the proposal list source; it only forwards the structure and group store to
 * EstimatorDataReader.
 */
using VALNOTEC.BELROTIX.Reports.Data.Runtime;
using VALNOTEC.BELROTIX.Reports.Data.Schema;

namespace VALNOTEC.BELROTIX.Estimator.Reports.Data.Runtime
{
    public class ProposalListDataReader : EstimatorDataReader
    {
        public ProposalListDataReader(DataSourceStructure structure, IDataGroupReaderStore groupStore)
            : base(structure, groupStore)
        { }
    }
}
