/*
 * Lazily yields every FeatureId whose category equals the given one, so features with no category
 * attribute count as Proposals.
 */
using System;
using System.Collections.Generic;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Authorization.Data
{
	public static class FeatureHelper
	{
		public static IEnumerable<FeatureId> GetFeaturesBy(FeatureCategory category)
		{
			foreach (FeatureId feature in Enum.GetValues(typeof(FeatureId)))
			{
				if (feature.GetCategory() == category)
					yield return feature;
			}
		}
	}
}
