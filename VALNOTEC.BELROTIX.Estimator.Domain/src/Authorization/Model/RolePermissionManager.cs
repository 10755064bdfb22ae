using System;
using System.Collections.Generic;
using System.Linq;
using VALNOTEC.BELROTIX.Estimator.Domain.Authorization.Data;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Authorization.Model
{
	/// <summary>
	/// Holds one permission entry for every feature; a feature never set has the empty set, so a
	/// lookup by feature always finds an entry.
	/// </summary>
	public class RolePermissionManager
	{
		private readonly IDictionary<FeatureId, RolePermissionInfo> permissions;

		public RolePermissionManager()
		{
			permissions = new Dictionary<FeatureId, RolePermissionInfo>();
			foreach (FeatureId feature in Enum.GetValues(typeof(FeatureId)))
			{
				permissions[feature] = new RolePermissionInfo(feature, PermissionSet.Empty);
			}
		}

		/// <summary>
		/// Sets each given entry over the empty defaults; a feature listed twice keeps the last.
		/// </summary>
		public void Initialize(IEnumerable<RolePermissionInfo> permissionsInfo)
		{
			if (permissionsInfo == null)
			{
				throw new ArgumentNullException(nameof(permissionsInfo));
			}
			foreach (var info in permissionsInfo)
			{
				Set(info);
			}
		}

		public void Set(RolePermissionInfo info)
		{
			if (info == null)
			{
				throw new ArgumentNullException(nameof(info));
			}
			permissions[info.Feature] = info;
		}

		public RolePermissionInfo GetInfo(FeatureId feature) => permissions[feature];

		/// <summary>
		/// Every feature, in the order of the FeatureId values.
		/// </summary>
		public IEnumerable<RolePermissionInfo> GetInfoList() => permissions.OrderBy(p => p.Key).Select(p => p.Value).ToList();
	}
}
