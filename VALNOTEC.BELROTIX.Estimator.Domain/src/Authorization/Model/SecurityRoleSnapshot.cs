using System;
using VALNOTEC.BELROTIX.Estimator.Domain.Authorization.Data;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Authorization.Model
{
	/// <summary>
	/// Stored state of a security role; only features with a non-empty set are listed.
	/// </summary>
	public sealed class SecurityRoleSnapshot
	{
		//--- Full state.
		public Guid Id;

		public string Name;

		public string Description;

		public PermissionInfoSnapshot[] PermissionsInfo;

		public struct PermissionInfoSnapshot
		{
			public FeatureId Feature;

			public PermissionSet PermissionSet;
		}
	}
}
