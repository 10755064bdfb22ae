/*
 * Reads per-feature metadata from attributes on FeatureId fields and falls back to a default when
 * an attribute is absent. It also maps an array of features to a role's permission entries,
 * keeping the same order.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.Authorization.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using System;
using System.Linq;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Authorization.Data
{
	public static class FeatureIdExtension
	{
		public static FeatureCategory GetCategory(this FeatureId feature)
		{
			var attribute = feature.GetAttribute<FeatureCategoryAttribute>();
			// A feature with no FeatureCategoryAttribute defaults to Proposals.
			return attribute?.Value ?? FeatureCategory.Proposals;
		}

		public static PermissionSet GetPermissionMask(this FeatureId feature)
		{
			var attribute = feature.GetAttribute<PermissionMaskAttribute>();
			// A feature with no PermissionMaskAttribute gets PermissionSet.Full.
			return attribute?.Value ?? PermissionSet.Full;
		}

		public static RolePermissionInfo[] GetPermissionInfos(this FeatureId[] features, SecurityRole role)
		{
			RolePermissionInfo[] infos = new RolePermissionInfo[features.Length];
			for (int i = 0; i < features.Length; i++)
			{
				// Single throws unless the role has exactly one entry for the feature, so the
				// result at index i always matches the feature at index i.
				infos[i] = role.PermissionsInfo.Single(p => p.Feature == features[i]);
			}
			return infos;
		}
	}
}
