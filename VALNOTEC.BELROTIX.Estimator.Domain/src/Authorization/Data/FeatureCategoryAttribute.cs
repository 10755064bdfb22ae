/*
 * Attribute that holds a FeatureCategory; GetCategory reads it from FeatureId enum fields.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using System;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Authorization.Data
{
	public class FeatureCategoryAttribute : Attribute
	{
		public FeatureCategoryAttribute(FeatureCategory value)
		{
			Value = value;
		}

		public FeatureCategory Value { get; private set; }
	}
}
