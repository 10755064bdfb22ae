/*
 * Chooses one local resource custom field value for a whole travel item rather than one expense;
 * unlike its expense-level counterpart, it has no TravelExpenseId.
 */
using System;
namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.DataModel
{
	public class TravelLocalResourceCustomFieldInfoData
	{
		public Guid TravelId { get; set; }
		public Guid LocalResourceCustomFieldId { get; set; }
		public Guid LocalResourceCustomFieldValueId { get; set; }

		public TravelData Travel {get; set;}
		public LocalResourceCustomFieldData LocalResourceCustomField { get; set; }
        public LocalResourceCustomFieldValueData LocalResourceCustomFieldValue { get; set; }
	}
}
