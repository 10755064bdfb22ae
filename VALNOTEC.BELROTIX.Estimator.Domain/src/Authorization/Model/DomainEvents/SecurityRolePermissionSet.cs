/*
 * Domain event that pairs a security role with one RolePermissionInfo entry; both values are fixed
 * in the constructor.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Authorization.Model.DomainEvents
{
	public sealed class SecurityRolePermissionSet : DomainEvent
	{
		public SecurityRolePermissionSet(SecurityRole role, RolePermissionInfo info)
		{
			Role = role;
			PermissionInfo = info;
		}

		public SecurityRole Role { get; private set; }
		public RolePermissionInfo PermissionInfo { get; private set; }
	}
}
