/*
 * Domain event holding the role that was copied from as Source and the new role as Role, both set
 * once.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Authorization.Model.DomainEvents
{
	public sealed class SecurityRoleCopied : DomainEvent
	{
		public SecurityRoleCopied(SecurityRole source, SecurityRole role)
		{
			Source = source;
			Role = role;
		}

		public SecurityRole Source { get; private set; }

		public SecurityRole Role { get; private set; }
	}
}
