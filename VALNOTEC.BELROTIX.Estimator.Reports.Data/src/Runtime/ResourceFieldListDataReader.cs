/*
 * Reader for the resource field list source; it only forwards the structure and group store to
 * EstimatorDataReader.
 */
using VALNOTEC.BELROTIX.Reports.Data.Runtime;
using VALNOTEC.BELROTIX.Reports.Data.Schema;

namespace VALNOTEC.BELROTIX.Estimator.Reports.Data.Runtime
{
    public class ResourceFieldListDataReader : EstimatorDataReader
    {
        public ResourceFieldListDataReader(DataSourceStructure structure, IDataGroupReaderStore groupStore)
            : base(structure, groupStore)
        { }
    }
}
