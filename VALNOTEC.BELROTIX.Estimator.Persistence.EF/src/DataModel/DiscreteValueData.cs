/*
 * Stores one double value for one integer period of a resource estimate, tied to it by
 * ResourceEstimateDataId.
 */
using System;

namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.DataModel
{
    public class DiscreteValueData
    {
        public Guid ResourceEstimateDataId { get; set; }
        public int Period { get; set; }
        public double Value { get; set; }
        public ResourceEstimateData ResourceEstimateData { get; set; }
    }
}
