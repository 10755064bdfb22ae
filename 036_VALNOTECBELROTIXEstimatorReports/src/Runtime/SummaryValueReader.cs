using VALNOTEC.BELROTIX.Estimator.Reports.Data.Model;
using VALNOTEC.BELROTIX.Reports.Data.Runtime;

namespace VALNOTEC.BELROTIX.Estimator.Reports.Data.Runtime
{
	public class SummaryValueReader
	{
		private SummaryValueReader()
		{
		}

		public static SummaryValueReader Instance = new SummaryValueReader();
	}
}
