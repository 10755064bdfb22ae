/*
 * Chooses one resource field value for one expense of a travel item, matched to TravelExpenseData
 * by the TravelId and TravelExpenseId pair.
 */
using System;
namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.DataModel
{
	public class TravelExpenseResourceFieldInfoData
	{
		public Guid TravelId { get; set; }
		public Guid TravelExpenseId { get; set; }
		public Guid ResourceFieldId { get; set; }
		public Guid ResourceFieldValueId { get; set; }

		public TravelData Travel {get; set;}
		public TravelExpenseData TravelExpense {get; set;}
		public ResourceFieldData ResourceField { get; set; }
		public ResourceFieldValueData ResourceFieldValue { get; set; }
	}
}
