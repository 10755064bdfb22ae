/*
 * Reader for the disclosure cost list source; it only forwards its arguments to
 * EstimatorDataReader.
 */
using VALNOTEC.BELROTIX.Reports.Data.Runtime;
using VALNOTEC.BELROTIX.Reports.Data.Schema;

namespace VALNOTEC.BELROTIX.Estimator.Reports.Data.Runtime
{
    public class DisclosureCostListDataReader : EstimatorDataReader
    {
        public DisclosureCostListDataReader(DataSourceStructure structure, IDataGroupReaderStore groupStore)
            : base(structure, groupStore)
        { }
    }
}
