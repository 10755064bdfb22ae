/*
 * Batch domain event typed over SecurityRolePermissionSet that also carries the role it concerns.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Authorization.Model.DomainEvents
{
	public sealed class BatchSecurityRolePermissionSet : BatchDomainEvent<SecurityRolePermissionSet>
	{
		public BatchSecurityRolePermissionSet(SecurityRole role)
		{
			Role = role;
		}

		public SecurityRole Role { get; private set; }
	}
}
