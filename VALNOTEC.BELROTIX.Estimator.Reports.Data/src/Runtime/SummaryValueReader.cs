using VALNOTEC.BELROTIX.Estimator.Reports.Data.Model;
using VALNOTEC.BELROTIX.Reports.Data.Runtime;

namespace VALNOTEC.BELROTIX.Estimator.Reports.Data.Runtime
{
	public class SummaryValueReader
	{
		private SummaryValueReader()
		{
		}

		/// <summary>
		/// Reads the summary element a row belongs to. A null element reads as Empty; a field name
		/// not listed here reads as Undetermined so callers can try other readers.
		/// </summary>
		public DataValue ReadValue(DataField field, SummaryElementData source)
		{
			if (source == null)
			{
				return DataValue.Empty;
			}
			switch (field.Name)
			{
				case "SummaryType":
					return source.Type;
				case "Summary":
					return source.GroupKey.ToString();
				case "SummaryName":
					return source.Name;
				case "SummaryDescription":
					return source.Description;
				case "SummarySOW":
					return source.SOW ?? DataValue.Empty;
				case "SummaryBOE":
					return source.BOE ?? DataValue.Empty;
			}
			return DataValue.Undetermined;
		}

		public static SummaryValueReader Instance = new SummaryValueReader();
	}
}
