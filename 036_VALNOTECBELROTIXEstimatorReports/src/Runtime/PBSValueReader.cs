using VALNOTEC.BELROTIX.Estimator.Reports.Data.Model;
using VALNOTEC.BELROTIX.Reports.Data.Runtime;

namespace VALNOTEC.BELROTIX.Estimator.Reports.Data.Runtime
{
	public class PBSValueReader
	{
		private PBSValueReader()
		{
		}

		public static PBSValueReader Instance = new PBSValueReader();
	}
}
