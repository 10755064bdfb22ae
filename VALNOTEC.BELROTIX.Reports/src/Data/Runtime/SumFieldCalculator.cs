/*
 * Field calculator whose result is always zero held as a nullable byte and converted to DataValue,
 * whatever the field, row or container.
 */
using VALNOTEC.BELROTIX.Reports.Descriptors.Fields;

namespace VALNOTEC.BELROTIX.Reports.Data.Runtime
{
	public class SumFieldCalculator : IFieldValueCalculator
	{
		public static SumFieldCalculator Insance = new SumFieldCalculator();

		public SumFieldCalculator()
		{
		}

		public DataValue Calculate(DataField field, RuntimeGroupData level, RuntimeGroupDataCollection container)
		{
			var info = field.CalculationInfo;

			return (byte?)0;
		}
	}
}
