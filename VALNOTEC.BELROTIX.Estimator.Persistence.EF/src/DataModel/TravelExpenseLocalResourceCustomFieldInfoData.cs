/*
 * Chooses one value of a local resource custom field for one expense of a travel item; TravelId
 * with TravelExpenseId points to the TravelExpenseData row, and the other two ids name the field
 * and its chosen value.
 */
using System;
namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.DataModel
{
	public class TravelExpenseLocalResourceCustomFieldInfoData
	{
		public Guid TravelId { get; set; }
		public Guid TravelExpenseId { get; set; }
		public Guid LocalResourceCustomFieldId { get; set; }
		public Guid LocalResourceCustomFieldValueId { get; set; }

		public TravelData Travel {get; set;}
		public TravelExpenseData TravelExpense {get; set;}
		public LocalResourceCustomFieldData LocalResourceCustomField { get; set; }
        public LocalResourceCustomFieldValueData LocalResourceCustomFieldValue { get; set; }
	}
}
