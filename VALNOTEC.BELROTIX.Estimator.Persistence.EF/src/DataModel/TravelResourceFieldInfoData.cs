/*
 * Chooses one resource field value for a whole travel item; the expense-level form adds
 * TravelExpenseId.
 */
using System;
namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.DataModel
{
	public class TravelResourceFieldInfoData
	{
		public Guid TravelId { get; set; }
		public Guid ResourceFieldId { get; set; }
		public Guid ResourceFieldValueId { get; set; }

		public TravelData Travel { get; set; }
		public ResourceFieldData ResourceField { get; set; }
		public ResourceFieldValueData ResourceFieldValue { get; set; }
	}
}
