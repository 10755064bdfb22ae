/*
 * Gives the quantity, rates and fee of one expense for one travel estimate, joined by
 * TravelEstimateId and TravelExpenseId. Up to three quantity and rate pairs are held; only the
 * first quantity is required, and every other value may be null.
 */
using System;

namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.DataModel
{
	public class TravelEstimateExpenseData
	{
		public Guid TravelEstimateId { get; set; }
		public Guid TravelExpenseId { get; set; }
		public double Quantity { get; set; }
        public double? Rate { get; set; }
        public double? Quantity2 { get; set; }
        public double? Rate2 { get; set; }
        public double? Quantity3 { get; set; }
        public double? Rate3 { get; set; }
        public double? Fee { get; set; }
        public TravelEstimateData TravelEstimate {get; set;}

        public TravelExpenseDefinitionData TravelExpenseDefinition { get; set; }
	}
}
