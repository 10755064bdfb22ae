/*
 * Estimator data reader that passes the structure and group reader store straight to the base
 * reader and adds no behaviour.
 */
using VALNOTEC.BELROTIX.Reports.Data.Runtime;
using VALNOTEC.BELROTIX.Reports.Data.Schema;

namespace VALNOTEC.BELROTIX.Estimator.Reports.Data.Runtime
{
	public class EstimatorDataReader : DataReader
	{
		public EstimatorDataReader(DataSourceStructure structure, IDataGroupReaderStore groupStore)
			: base(structure, groupStore)
		{
		}
	}
}
