/*
 * Holds a double value for one integer period of one travel estimate.
 */
using System;
namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.DataModel
{
	public class TravelDiscreteValueData 
	{
		public Guid TravelEstimateId {get; set;}
		public int Period { get; set; }
		public double Value { get; set; }
		public TravelEstimateData TravelEstimate {get; set;}
	}
}
