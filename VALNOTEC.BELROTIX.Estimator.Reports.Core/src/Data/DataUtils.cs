/*
 * Narrows a general report data context to the estimator context and throws InvalidCastException
 * for any other context type instead of returning null.
 */
using System;
using VALNOTEC.BELROTIX.Estimator.Reports.Data.Runtime;
using VALNOTEC.BELROTIX.Reports.Data;

namespace VALNOTEC.BELROTIX.Estimator.Reports.Data
{
	public static partial class DataUtils
	{
		public static EstimatorDataRuntimeContext ToEstimatorContext(this IDataContext context)
		{
			if (context is EstimatorDataRuntimeContext estimatorContext)
			{
				return estimatorContext;
			}

			throw new InvalidCastException();
		}
	}
}
