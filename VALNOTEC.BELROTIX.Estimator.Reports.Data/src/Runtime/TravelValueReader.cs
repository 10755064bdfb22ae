/*
 * Singleton reader that maps report field names to a travel item's name, destination name,
 * destination description and destination conflict flag. A null item reads as Empty and any other
 * name as Undetermined, so callers can try other readers.
 */
using VALNOTEC.BELROTIX.Estimator.Reports.Data.Model;
using VALNOTEC.BELROTIX.Reports.Data.Runtime;

namespace VALNOTEC.BELROTIX.Estimator.Reports.Data.Runtime
{
	public class TravelValueReader
	{
		private TravelValueReader()
		{
		}

		public DataValue ReadValue(DataField field, Travel source)
		{
			if (source == null)
			{
				return DataValue.Empty;
			}
			switch (field.Name)
			{
				case "TravelName":
					return source.Name;
				case "TravelDestinationName":
					return source.DestinationName;
				case "TravelDestinationDescription":
					return source.DestinationDescription;
				case "TravelDestinationConflicted":
					return source.IsDestinationConflicted;
			}
			return DataValue.Undetermined;
		}

		public static TravelValueReader Instance = new TravelValueReader();
	}
}
