/*
 * Singleton reader that maps report field names to a travel expense's values. A null expense reads
 * as Empty and an unlisted name as Undetermined, so callers can fall through to other readers.
 */
using System;
using VALNOTEC.BELROTIX.Estimator.Reports.Data.Model;
using VALNOTEC.BELROTIX.Reports.Data.Runtime;

namespace VALNOTEC.BELROTIX.Estimator.Reports.Data.Runtime
{
	public class TravelExpenseValueReader
    {
		private TravelExpenseValueReader()
        {
        }

		public DataValue ReadValue(DataField field, TravelExpense source)
        {
            if (source == null)
            {
				return DataValue.Empty;
            }
            switch (field.Name)
            {
				case "TravelExpenseName":
					return source.Name;
				case "TravelExpenseType":
					return source.Type;
				case "TravelExpensePosition":
					return source.Position;
				case "TravelExpenseQty":
					return source.Quantity;
				case "TravelExpenseQty2":
					// The optional second and third quantities and rates read as 0 when absent,
					// while the first quantity and rate are read as stored.
					return source.Quantity2 ?? 0d;
				case "TravelExpenseQty3":
					return source.Quantity3 ?? 0d;
				case "TravelExpenseRate":
					return source.Rate;
				case "TravelExpenseRate2":
					return source.Rate2 ?? 0d;
				case "TravelExpenseRate3":
					return source.Rate3 ?? 0d;
				case "TravelExpenseCost":
					return source.Cost;
			}
            return DataValue.Undetermined;
        }
        
		public static TravelExpenseValueReader Instance = new TravelExpenseValueReader();
    }
}
