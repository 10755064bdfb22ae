/*
 * Extension method that returns the single runtime row of the report's top group. It returns null
 * when the data source or its data is missing, when the data holds anything other than exactly one
 * row, or when the data belongs to another group.
 */
using VALNOTEC.BELROTIX.Reports.Data;
using VALNOTEC.BELROTIX.Reports.Data.Runtime;

namespace VALNOTEC.BELROTIX.Estimator.Reports.Data.Runtime.DataGroupReaders
{
	public static class DataUtils
	{
		public static RuntimeGroupData GetTopGroupFirstRunTimeData(this EstimatorDataRuntimeContext context)
		{
			RuntimeDataSource dataSource = context.GetDataSource();
			if (dataSource != null && dataSource.Data != null && dataSource.Data.Count == 1 && StringUtils.IsMatch(dataSource.Data.Group.Name, dataSource.Structure.TopGroup.Name))
			{
				return dataSource.Data[0];
			}
			return null;
		}
	}
}
